// The types of Module1's own list, plex, encryption, random, resource, session and scheduler
// helpers. Nothing in the library calls those helpers; these let them compile.

public struct CStringList { public struct CNode { } }
public struct CNodeList { public struct CNode { } }
public struct CFieldInfoList { public struct CNode { } }
public struct CIndexInfoList { public struct CNode { } }
public struct CSchedulerTaskList { public struct CNode { } }
public struct CRand { }
public struct IXOR256 { }
public struct CXOR256_1 { }
public struct CResourceManager { }

namespace Interlayer.Options
{
    /// <summary>
    /// The filter editor's error: its message.
    /// </summary>
    public struct InterlayerFilterException
    {
        public ATL.CString m_strMessage;
    }
}

internal partial class Module1
{
    unsafe internal static void SchedulerTaskDestroy(CSchedulerTask* pTask) => CSchedulerTask.Destroy(pTask);

    unsafe internal static CStringList* SessionsGetFirstList(int pSessions) => throw new System.PlatformNotSupportedException("A 32-bit session list address can't be used here.");

    unsafe internal static CStringList* SessionsGetSecondList(int pSessions) => throw new System.PlatformNotSupportedException("A 32-bit session list address can't be used here.");

    internal static void SessionsReset(int pSessions) => throw new System.PlatformNotSupportedException("A 32-bit session list address can't be used here.");
}
