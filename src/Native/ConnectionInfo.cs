using System.Runtime.InteropServices;

/// <summary>
/// The engine's description of a database connection, with the engines it can copy to (databases)
/// and run queries for.
/// </summary>
public unsafe struct CFDDatabaseConnectionInfo
{
    public DBTypes m_nDBType;
    public int m_nPort;
    public ATL.CString m_strHost;
    public ATL.CString m_strDatabase;
    public ATL.CString m_strUser;
    public ATL.CString m_strPassword;
    public ATL.CString m_strSchema;
    public ATL.CString m_strCharSet;
    public ATL.CString m_strDumpFile;
    public ConnectionType m_nConnectionType;
    public CursorLocation m_nCursorLocation;
    public AuthType m_nAuthentication;
    public bool m_bTLS_1_2_Protocol;
    public bool m_bAzureEncrypted;
    public CPtrList m_DatabaseCompatibility;
    public CPtrList m_QueryCompatibility;

    /// <summary>
    /// Engines by code: whether it is a dump (a destination only), and whether it can hold sync
    /// triggers and sync both ways. A code not listed is neither a source nor a destination.
    /// </summary>
    private static readonly (DBTypes code, bool dump, bool sync)[] s_engines =
    {
        (DBTypes.dbtMyODBC, false, true), (DBTypes.dbtAccess, false, false), (DBTypes.dbtMySQLDump, true, false),
        (DBTypes.dbtPostgre, false, true), (DBTypes.dbtPostgreSQLDump, true, false), (DBTypes.dbtMSSQL, false, true),
        (DBTypes.dbtSQLServerDump, true, false), (DBTypes.dbtFoxpro, false, false), (DBTypes.dbtFox9DPDump, true, false),
        (DBTypes.dbtSQLite, false, true), (DBTypes.dbtFirebird, false, true), (DBTypes.dbtFirebirdDump, true, false),
        (DBTypes.dbtOracle, false, true), (DBTypes.dbtOracleDump, true, false), (DBTypes.dbtDB2, false, true),
        (DBTypes.dbtDB2Dump, true, false), (DBTypes.dbtAzure, false, true), (DBTypes.dbtInterbase, false, true),
    };

    public static bool CanSync(DBTypes dbType)
    {
        foreach (var engine in s_engines)
        {
            if (engine.code == dbType)
            {
                return engine.sync;
            }
        }
        return false;
    }

    /// <summary>
    /// Sets the engine and lists what it is compatible with: a dump lists nothing; any other listed
    /// engine copies to every listed engine and runs the queries of those that are not dumps.
    /// </summary>
    public void SetDBType(DBTypes dbType)
    {
        m_nDBType = dbType;
        m_DatabaseCompatibility.RemoveAll();
        m_QueryCompatibility.RemoveAll();
        foreach (var source in s_engines)
        {
            if (source.code != dbType || source.dump)
            {
                continue;
            }
            foreach (var engine in s_engines)
            {
                m_DatabaseCompatibility.AddTail((void*)(nint)engine.code);
                if (!engine.dump)
                {
                    m_QueryCompatibility.AddTail((void*)(nint)engine.code);
                }
            }
        }
    }

    public static void Release(CFDDatabaseConnectionInfo* pInfo)
    {
        pInfo->m_strHost.Empty();
        pInfo->m_strDatabase.Empty();
        pInfo->m_strUser.Empty();
        pInfo->m_strPassword.Empty();
        pInfo->m_strSchema.Empty();
        pInfo->m_strCharSet.Empty();
        pInfo->m_strDumpFile.Empty();
        pInfo->m_DatabaseCompatibility.RemoveAll();
        pInfo->m_QueryCompatibility.RemoveAll();
        NativeMethods.Delete(pInfo);
    }
}

/// <summary>
/// An SSH tunnel's settings.
/// </summary>
public struct CFDSSHTunnelInfo
{
    public ProtocolsEnum m_nProtocol;
    public AuthenticationsEnum m_nAuthentication;
}

/// <summary>
/// An SSL channel's settings: whether the client authenticates itself.
/// </summary>
public struct CFDSSLInfo
{
    public byte m_bUseAuthentication;
}

internal partial class Module1
{
    /// <summary>
    /// The engine's shared abort flag.
    /// </summary>
    unsafe internal static readonly int* AbortFlag = (int*)NativeMethods.New(4);

    unsafe internal static CPtrList* ConnectionInfoGetDatabaseCompatibility(CFDDatabaseConnectionInfo* pInfo) => &pInfo->m_DatabaseCompatibility;

    unsafe internal static CPtrList* ConnectionInfoGetQueryCompatibility(CFDDatabaseConnectionInfo* pInfo) => &pInfo->m_QueryCompatibility;

    unsafe internal static bool ConnectionInfoIsDatabaseCompatible(CFDDatabaseConnectionInfo* pInfo, DBTypes dbType) => Contains(ConnectionInfoGetDatabaseCompatibility(pInfo), dbType);

    unsafe internal static bool ConnectionInfoIsQueryCompatible(CFDDatabaseConnectionInfo* pInfo, DBTypes dbType) => Contains(ConnectionInfoGetQueryCompatibility(pInfo), dbType);

    unsafe private static bool Contains(CPtrList* list, DBTypes dbType)
    {
        for (__POSITION* node = list->m_pNextPosition; node != null; node = node->m_pNextPosition)
        {
            if ((DBTypes)(int)(nint)node->m_pData.m_pValue == dbType)
            {
                return true;
            }
        }
        return false;
    }
}

internal static unsafe partial class NativeMethods
{
    public static ProtocolsEnum GetTunnelProtocol(CFDSSHTunnelInfo* pInfo) => pInfo->m_nProtocol;

    public static AuthenticationsEnum GetTunnelAuthentication(CFDSSHTunnelInfo* pInfo) => pInfo->m_nAuthentication;

    public static byte GetSslUseAuthentication(CFDSSLInfo* pInfo) => pInfo->m_bUseAuthentication;

    public static void SetSslUseAuthentication(CFDSSLInfo* pInfo, byte value) => pInfo->m_bUseAuthentication = value;
}
