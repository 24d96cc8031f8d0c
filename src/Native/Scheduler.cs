using System.Runtime.InteropServices;

/// <summary>
/// The scheduler service: the open service's handle at byte 28.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 32)]
public struct CSchedulerService
{
    [FieldOffset(28)]
    public int m_hService;
}

/// <summary>
/// A scheduled task's settings, as the task set keeps them.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 28)]
internal struct CSchedulerTaskInfo
{
}

/// <summary>
/// A task's trigger settings.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 56)]
internal struct CSchedulerTriggerInfo
{
}

/// <summary>
/// The scheduler's application entry.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct CSchedulerApplication
{
}

/// <summary>
/// The scheduler's set of tasks.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 28)]
internal struct CSchedulerTaskSet
{
}

/// <summary>
/// A task's attached trigger: the trigger interface at byte 0.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct CSchedulerTrigger
{
}

internal static unsafe partial class NativeMethods
{
    public static void CopySchedulerAccountInfo(CSchedulerAccountInfo* target, CSchedulerAccountInfo* source)
    {
        target->m_strAccountName.SetString(source->m_strAccountName.ToString());
    }

    public static void DestroySchedulerAccountInfo(CSchedulerAccountInfo* target)
    {
        target->m_strAccountName.Empty();
    }

    public static void CopySchedulerApplicationInfo(CSchedulerApplicationInfo* target, CSchedulerApplicationInfo* source)
    {
        target->m_strPath.SetString(source->m_strPath.ToString());
        target->m_strFilePath.SetString(source->m_strFilePath.ToString());
    }

    public static void DestroySchedulerApplicationInfo(CSchedulerApplicationInfo* target)
    {
        target->m_strPath.Empty();
        target->m_strFilePath.Empty();
    }

    public static void CopySchedulerTask(CSchedulerTask* target, CSchedulerTask* source)
    {
        target->m_strName.SetString(source->m_strName.ToString());
        CopySchedulerApplicationInfo(&target->m_ApplicationInfo, &source->m_ApplicationInfo);
        CopySchedulerAccountInfo(&target->m_AccountInfo, &source->m_AccountInfo);
        target->m_Trigger = source->m_Trigger;
    }

    public static void DestroySchedulerTask(CSchedulerTask* target)
    {
        target->m_strName.Empty();
        DestroySchedulerApplicationInfo(&target->m_ApplicationInfo);
        DestroySchedulerAccountInfo(&target->m_AccountInfo);
    }
}
