/*
 * Mirrors native scheduler records as sequential structs with fixed byte sizes, so they can be
 * reached by pointer in native memory. Each struct's Assign and Destroy hand the copy and the
 * teardown to native routines instead of a managed field copy; each record holds ATL CString
 * members. A task record embeds an application record, an account record and a trigger inline.
 */
using System.Runtime.InteropServices;
using Interlayer.Settings;

[StructLayout(LayoutKind.Sequential, Size = 8)]
internal unsafe struct CSchedulerAccountInfo
{
    public ATL.CString m_strAccountName;

    // Methods
    public static void Assign(CSchedulerAccountInfo* target, CSchedulerAccountInfo* source)
    {
        NativeMethods.CopySchedulerAccountInfo(target, source);
    }

    public static void Destroy(CSchedulerAccountInfo* target)
    {
        NativeMethods.DestroySchedulerAccountInfo(target);
    }
}

[StructLayout(LayoutKind.Sequential, Size = 20)]
internal unsafe struct CSchedulerApplicationInfo
{
    public ATL.CString m_strPath;
    public ATL.CString m_strFilePath;

    // Methods
    public static void Assign(CSchedulerApplicationInfo* target, CSchedulerApplicationInfo* source)
    {
        NativeMethods.CopySchedulerApplicationInfo(target, source);
    }

    public static void Destroy(CSchedulerApplicationInfo* target)
    {
        NativeMethods.DestroySchedulerApplicationInfo(target);
    }
}

/// <summary>
/// Size 120 has to cover the name, the embedded 20-byte application record, the 8-byte account
/// record and the trigger.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 120)]
internal unsafe struct CSchedulerTask
{
    public ATL.CString m_strName;
    public CSchedulerApplicationInfo m_ApplicationInfo;
    public CSchedulerAccountInfo m_AccountInfo;
    public _TASK_TRIGGER m_Trigger;

    // Methods
    public static void Assign(CSchedulerTask* target, CSchedulerTask* source)
    {
        NativeMethods.CopySchedulerTask(target, source);
    }

    public static void Destroy(CSchedulerTask* target)
    {
        NativeMethods.DestroySchedulerTask(target);
    }
}
