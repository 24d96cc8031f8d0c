// The engine's enums, as the native half declares them. Enums that the managed code casts from an
// IL* enum keep that enum's numeric values.

/// <summary>
/// Engine codes of the database kinds; a second spelling of a code is an alias of it.
/// </summary>
public enum DBTypes
{
    dbtUnknown = 0,
    dbtMyODBC = 1, DATABASE_MYSQL = 1, DBTYPE_MYSQL = 1,
    dbtAccess = 2, DATABASE_ACCESS = 2, DBTYPE_ACCESS = 2,
    dbtMySQLDump = 3, DATABASE_MYSQLDUMP = 3, DBTYPE_MYSQLDUMP = 3,
    DATABASE_MSACCESS = 4,
    dbtPostgre = 5, DATABASE_POSTGRES = 5, DBTYPE_POSTGRESQL = 5,
    dbtPostgreSQLDump = 6, DATABASE_POSTGRESDUMP = 6, DBTYPE_POSTGRESQLDUMP = 6,
    Sybase = 7,
    dbtMSSQL = 8, MSSQL = 8, DATABASE_MSSQL = 8, DBTYPE_MSSQL = 8,
    dbtSQLServerDump = 9, DBTYPE_MSSQLDUMP = 9,
    dbtFoxpro = 10, DATABASE_FOXPRO = 10, DBTYPE_FOXPRO = 10,
    dbtFox9DPDump = 11, DBTYPE_FOXPRODUMP = 11,
    DATABASE_EXCEL = 12,
    dbtSQLite = 13, DATABASE_SQLITE = 13, DBTYPE_SQLITE = 13,
    dbtFirebird = 14, DATABASE_FIREBIRD = 14, DBTYPE_FIREBIRD = 14,
    dbtFirebirdDump = 15, DBTYPE_FIREBIRDDUMP = 15,
    dbtOracle = 16, DATABASE_ORACLE = 16, DBTYPE_ORACLE = 16,
    dbtOracleDump = 17, DBTYPE_ORACLEDUMP = 17,
    dbtDB2 = 18, DATABASE_DB2 = 18, DBTYPE_DB2 = 18,
    dbtDB2Dump = 19, DBTYPE_DB2DUMP = 19,
    dbtAzure = 20, DATABASE_AZURE = 20, DBTYPE_AZURE = 20,
    dbtInterbase = 21, DATABASE_INTERBASE = 21, DBTYPE_INTERBASE = 21,
    DATABASE_GOOGLESHEETS = 22,
    DATABASE_ORACLEX = 23,
    DATABASE_INFORMIX = 24
}

/// <summary>
/// Field data types; the values are IlDataTypes'.
/// </summary>
public enum DataTypes
{
    fdUnknown = -1,
    fdNull = 0,
    fdBinary = 1,
    fdText = 2,
    fdNumeric = 3,
    fdBoolean = 4,
    fdDateTime = 5
}

/// <summary>
/// Field data type categories; the values are IlDataTypesCategories'.
/// </summary>
public enum DataTypesCategories
{
    fdUnknownCategories = -1,
    fdBinaryCategories = 1,
    fdTextCategories = 2,
    fdNumericWholeCategories = 3,
    fdBooleanCategories = 4,
    fdDateCategories = 5,
    fdTimeCategories = 6,
    fdNumericRealCategories = 7,
    fdAutoCategories = 8,
    fdDateTimeCategories = 9
}

/// <summary>
/// Filter conditions; the values are ILFilterCondition's.
/// </summary>
public enum FilterCondition
{
    fdEqualTo = 0,
    fdNotEqualTo = 1,
    fdLessThan = 2,
    fdLessOrEqualTo = 3,
    fdGreaterThan = 4,
    fdGreaterOrEqualTo = 5
}

/// <summary>
/// Links between filter conditions; the values are ILFilterConditionAdd's.
/// </summary>
public enum FilterConditionAdd
{
    fdAnd = 0,
    fdOR = 1
}

/// <summary>
/// Where the engine keeps its cursor; Client and Server are aliases.
/// </summary>
public enum CursorLocation
{
    clUnknown = 0,
    clWithCursorOnServer = 2, Server = 2,
    clWithCursorOnClient = 3, Client = 3
}

/// <summary>
/// Network protocols of a server connection.
/// </summary>
public enum ConnectionType
{
    UnknownProtocol = 0,
    TCPIPProtocol = 1,
    PipesProtocol = 2,
    SpxProtocol = 3
}

/// <summary>
/// Authentication kinds of a server connection.
/// </summary>
public enum AuthType
{
    WindowsAuthentication = 0,
    SQLServerAuthentication = 1
}

/// <summary>
/// What a migration pair does.
/// </summary>
public enum ProcessType
{
    None = 0,
    Convertation = 1,
    Synchronization = 2
}

/// <summary>
/// Kinds of engine messages.
/// </summary>
public enum MessageType
{
    Error = 0,
    Question = 1,
    Warning = 2,
    Information = 3
}

/// <summary>
/// Answers to engine messages; 0 is no answer.
/// </summary>
public enum MessageResult
{
    None = 0,
    Cancel = 1,
    OK = 2,
    Yes = 3,
    No = 4
}

/// <summary>
/// SSH protocol versions of a tunnel.
/// </summary>
public enum ProtocolsEnum
{
    Protocol1 = 1,
    Protocol2 = 2
}

/// <summary>
/// SSH authentication methods of a tunnel.
/// </summary>
public enum AuthenticationsEnum
{
    Password = 1,
    Publickey = 2,
    Both = 3
}
