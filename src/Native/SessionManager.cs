using System.Runtime.InteropServices;

/// <summary>
/// The engine's manager of database sessions, 84 bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 84)]
public struct CA2MSessionManager
{
}

/// <summary>
/// One session of the manager, 16 bytes as the archive writes it.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 16)]
public struct CA2MSessionInfo
{
}

/// <summary>
/// The session manager's error: its message.
/// </summary>
public struct CA2MSessionManagerException
{
    public ATL.CString m_strMessage;
}

internal static unsafe partial class NativeMethods
{
    /// <summary>
    /// Builds an empty session manager in the block given and returns it.
    /// </summary>
    public static CA2MSessionManager* ConstructSessionManager(CA2MSessionManager* pManager)
    {
        *pManager = default(CA2MSessionManager);
        return pManager;
    }
}
