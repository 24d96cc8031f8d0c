/// <summary>
/// A migration pair's native configuration: what the pair does, and whether it was asked to stop.
/// </summary>
public struct CFDConfigInfo
{
    public ProcessType m_nProcessType;
    public int m_bStop;
}

/// <summary>
/// The tables whose records a synchronization takes from the history table (CFDTableInfo*).
/// </summary>
public struct HistoryTablesList
{
    public CPtrList m_Tables;
}

internal static unsafe partial class NativeMethods
{
    public static void SetProcessType(CFDConfigInfo* pConfig, ProcessType processType)
    {
        pConfig->m_nProcessType = processType;
    }
}
