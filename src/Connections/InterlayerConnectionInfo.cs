/*
 * Holds the settings for one database connection and links them to native code. Connection,
 * credential, Azure, TLS and dump options sit in plain fields behind properties, while each
 * instance also carries a native connection-info pointer and a natively built session manager. The
 * IntPtr constructor fills defaults and builds the session manager. Engine subclasses override
 * LoadConnectionInfo to set _ProductType before the base version runs, and several properties
 * route through virtual hooks those subclasses override. Compatibility queries map the product
 * with GetDBType and call into Module1 with the native pointer. Disposal, explicit or by
 * finalizer, ends in Dispose(bool) and ReleaseNativeInfo.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Resources;
using System.Windows.Forms;

namespace Interlayer.Connections
{
    [Serializable]
    public unsafe partial class InterlayerConnectionInfo : IDisposable
    {
        /// <summary>
        /// Marked NonSerialized, so after binary deserialization this field and the other marked
        /// fields come back as type defaults (0, null, false), not the values the constructor sets.
        /// </summary>
        [NonSerialized]
        protected int _port;
        [NonSerialized]
        protected string _host;
        [NonSerialized]
        protected string _dbName;
        [NonSerialized]
        protected string _userName;
        [NonSerialized]
        protected string _schemaName;
        [NonSerialized]
        protected string _userPassword;
        [NonSerialized]
        protected string _charSet;
        [NonSerialized]
        protected bool _useWorkGroupsFlag;
        [NonSerialized]
        protected bool _useLinkedTablesFlag;
        [NonSerialized]
        protected string _systemDatabaseName;
        [NonSerialized]
        protected string _systemUserName;
        [NonSerialized]
        protected string _systemUserPass;
        /// <summary>
        /// Only this field and the next five (the two names, product type, connection type, cursor
        /// location and authentication type) lack NonSerialized, so together they are the whole
        /// serialized state.
        /// </summary>
        protected string _connectionName;
        protected string _connectionNameOld;
        protected ProductDatabase _ProductType;
        protected ConnectionType _connectionType;
        protected CursorLocation _cursorLocation;
        protected AuthType _authecationType;
        [NonSerialized]
        protected List<InterlayerConnectionInfo> _databasesList;
        /// <summary>
        /// Raw native pointer. The IntPtr constructor starts it at null, and the compatibility
        /// methods below pass it straight to Module1.
        /// </summary>
        [NonSerialized]
        protected CFDDatabaseConnectionInfo* _pDBConnectionInfo;
        [NonSerialized]
        protected bool _verification;
        [NonSerialized]
        protected IntPtr m_WindowHandle;
        [NonSerialized]
        protected uint _connectAs;
        [NonSerialized]
        protected bool _isAzureEncrypted;
        [NonSerialized]
        protected bool _TLS_1_2_Protocol;
        [NonSerialized]
        protected bool _isConnectionAborted;
        [NonSerialized]
        protected bool _isAzure;
        /// <summary>
        /// Set in the IntPtr constructor from ConstructSessionManager's result, or null when the
        /// native allocation returned null.
        /// </summary>
        [NonSerialized]
        protected CA2MSessionManager* m_SessionManager;
        [NonSerialized]
        protected string _dumpFilePath;
        [NonSerialized]
        protected bool _dumpInsertComments;
        [NonSerialized]
        protected string _dumpLineFeedChars;
        [NonSerialized]
        protected bool _mySqlDumpVersionNew;
        #region Properties
        public int Port
        {
            get { return _port; }
            set { _port = value; }
        }

        public string Host
        {
            get { return _host; }
            set { _host = value; }
        }

        public string DBName
        {
            get { return _dbName; }
            set { _dbName = value; }
        }

        public string UserName
        {
            get { return _userName; }
            set { _userName = value; }
        }

        public string ConnectionName
        {
            get { return _connectionName; }
            set { _connectionName = value; }
        }
        
        public string SchemaName
        {
            get { return _schemaName; }
            set { _schemaName = value; }
        }

        public string UserPassword
        {
            get { return _userPassword; }
            set { _userPassword = value; }
        }

        public string CharSet
        {
            get { return _charSet; }
            set { _charSet = value; }
        }

        public ProductDatabase ProductType
        {
            get { return _ProductType; }
            set { _ProductType = value; }
        }

        /// <summary>
        /// Routed through GetStringConnectionType and SetConnectionType rather than a field, so the
        /// value depends on which subclass the object is.
        /// </summary>
        public string ConnectType
        {
            get
            {
                return GetStringConnectionType();
            }
            set { SetConnectionType(value); }
        }

        public string CurLocation
        {
            get
            {
                return GetStringCursorLocation();
            }
            set
            {
                SetCursorLocation(value);
            }
        }

        /// <summary>
        /// The bool here is not tied to the AuthType field _authecationType. It comes only from
        /// GetAuthentication and goes only to SetAuthentication.
        /// </summary>
        public bool AuthecationType
        {
            // U1 marshals the bool as a single byte for native callers, like the other bool
            // members of this class.
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return GetAuthentication();
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set { SetAuthentication(value); }
        }

        public bool IsHeroku
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return GetIsHeroku();
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set { SetIsHeroku(value); }
        }

        public bool IsConnectionAborted
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return _isConnectionAborted; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { _isConnectionAborted = value; }
        }

        /// <summary>
        /// Reads the field directly, independently of the virtual GetTLS_1_2_Protocol, which
        /// returns false in this class.
        /// </summary>
        public bool IsTLS_1_2_Protocol
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return _TLS_1_2_Protocol; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { _TLS_1_2_Protocol = value; }
        }

        public bool IsAzure
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return _isAzure; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { _isAzure = value; }
        }

        public bool AzureEncryptFlag
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return _isAzureEncrypted; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { _isAzureEncrypted = value; }
        }

        public bool UseWorkGroupsFlag
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return _useWorkGroupsFlag; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { _useWorkGroupsFlag = value; }
        }

        public bool UseLinkedTablesFlag
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return _useLinkedTablesFlag; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { _useLinkedTablesFlag = value; }
        }

        public string SystemDatabaseName
        {
            get { return _systemDatabaseName; }
            set { _systemDatabaseName = value; }
        }

        public string SystemUserName
        {
            get { return _systemUserName; }
            set { _systemUserName = value; }
        }

        public string SystemUserPass
        {
            get { return _systemUserPass; }
            set { _systemUserPass = value; }
        }

        public uint ConnectAs
        {
            get { return _connectAs; }
            set { _connectAs = value; }
        }

        public string DumpFilePath
        {
            get { return _dumpFilePath; }
            set { _dumpFilePath = value; }
        }

        public bool DumpInsertComments
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return _dumpInsertComments; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { _dumpInsertComments = value; }
        }

        public string MySQLDumpLineFeedChars
        {
            get { return _dumpLineFeedChars; }
            set { _dumpLineFeedChars = value; }
        }

        public bool MySqlDumpVersionNew
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return _mySqlDumpVersionNew; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { _mySqlDumpVersionNew = value; }
        }

        public CFDDatabaseConnectionInfo* PDBConnectionInfo
        {
            get { return _pDBConnectionInfo; }
            set { _pDBConnectionInfo = value; }
        }

        /// <summary>
        /// Read-only reference to the list created in the IntPtr constructor. Callers can still
        /// change its contents, and it is null after deserialization because the field is
        /// NonSerialized.
        /// </summary>
        public List<InterlayerConnectionInfo> DatabasesList
        {
            get { return _databasesList; }
        }

        public IntPtr WindowHandle
        {
            get { return m_WindowHandle; }
            set { m_WindowHandle = value; }
        }

        public bool Verification
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return _verification; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { _verification = value; }
        }

        public string ConnectionNameOld
        {
            get { return _connectionNameOld; }
            set { _connectionNameOld = value; }
        }
        #endregion
        #region Constructors
        /// <summary>
        /// The plain class: its native connection info is loaded here, as each engine's class loads
        /// its own.
        /// </summary>
        public InterlayerConnectionInfo()
            : this(new IntPtr(0))
        {
            // Chaining runs the IntPtr constructor first, so LoadConnectionInfo sees every default
            // set there.
            LoadConnectionInfo();
        }

        public unsafe InterlayerConnectionInfo(IntPtr _handle)
        {
            // Every instance starts as ProductDatabase.none until an engine class's
            // LoadConnectionInfo overwrites it.
            _ProductType = ProductDatabase.none;
            _connectionName = _connectionNameOld = "";
            _pDBConnectionInfo = null;
            m_WindowHandle = _handle;
            _databasesList = new List<InterlayerConnectionInfo>();
            _verification = false;
            // The text fields share one empty string so none of them starts null. However, _dbName
            // and _charSet are not assigned here and stay null.
            string sDef = "";
            _host = sDef;
            _schemaName = sDef;
            _userName = sDef;
            _userPassword = sDef;
            _port = 0;
            _connectAs = 0;
            _useWorkGroupsFlag = false;
            _useLinkedTablesFlag = false;
            _systemDatabaseName = sDef;
            _systemUserName = sDef;
            _systemUserPass = sDef;
            _isAzure = false;
            // Azure encryption defaults to on, while the Azure and TLS 1.2 flags default to off.
            _isAzureEncrypted = true;

            _TLS_1_2_Protocol = false;

            _dumpFilePath = sDef;
            _dumpInsertComments = true;
            // Dump defaults: insert comments on, a carriage-return/line-feed pair as line ending,
            // and MySqlDumpVersionNew true.
            _dumpLineFeedChars = "\r\n";
            _mySqlDumpVersionNew = true;

            // The session manager is allocated natively and then handed to ConstructSessionManager; if that
            // call throws, the raw allocation is deleted here and the exception rethrown, so no
            // native block leaks from a failed constructor.
            CA2MSessionManager* c2M = null;
            c2M = (CA2MSessionManager*)NativeMethods.New(0x54U);
            try
            {
                // A null allocation is not treated as an error: m_SessionManager stays null and
                // construction still succeeds.
                if (c2M != null)
                {
                    // The pointer returned by ConstructSessionManager is kept, not c2M itself.
                    m_SessionManager = NativeMethods.ConstructSessionManager(c2M);
                }
                else
                    m_SessionManager = null;
            }catch
            {
                if (c2M != null)
                    NativeMethods.Delete(c2M);
                throw;
            }
        }
        #endregion
        #region Virtual Methods
        /// <summary>
        /// Base versions of the option hooks: each getter returns "" or false and each setter does
        /// nothing. A property such as CurLocation or IsHeroku only keeps a value in a subclass
        /// that overrides both its getter and setter, as DB2 does for the cursor location.
        /// </summary>
        public virtual string GetStringConnectionType()
        {
            return "";
        }

        public virtual string GetStringCursorLocation()
        {
            return "";
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool GetAuthentication()
        {
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool GetTLS_1_2_Protocol()
        {
            return false;
        }

        public virtual void SetConnectionType(string conectionType)
        {
        }

        public virtual void SetCursorLocation(string cursorLocation)
        {
        }

        public virtual void SetAuthentication([MarshalAs(UnmanagedType.U1)] bool bAuthecationType)
        {
        }

        public virtual void SetTLS_1_2_Protocol([MarshalAs(UnmanagedType.U1)] bool bTLS_1_2_Protocol)
        {
        }

        /// <summary>
        /// Defaults to true, so a subclass that does not override it reports success.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool CheckTable()
        {
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool GetIsHeroku()
        {
            return false;
        }

        public virtual void SetIsHeroku([MarshalAs(UnmanagedType.U1)] bool value)
        {

        }
        #endregion
        #region Members
        /// <summary>
        /// Writes 1 through Module1.AbortFlag, a static pointer shared by every instance rather
        /// than tied to this one. It then records the abort locally for IsConnectionAborted.
        /// </summary>
        public unsafe void AbortConection()
        {
            *Module1.AbortFlag = 1;
            _isConnectionAborted = true;
        }

        /// <summary>
        /// Two infos are equal when port, user name, password and host all match; product type,
        /// database name and schema are ignored. string.Equals is ordinal and case-sensitive, so
        /// hosts "Local" and "local" differ. A null connectInfo throws. Once the ports match, a
        /// null user name, password or host on this side throws, while a null on the other side
        /// only yields false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool CompareConnectionInfo(InterlayerConnectionInfo connectInfo)
        {
            if (_port == connectInfo._port)
            {
                string OUserName = connectInfo._userName;
                string OUserPass = connectInfo._userPassword;
                string OHost = connectInfo._host;
                if(this._userName.Equals(OUserName))
                    if (this._userPassword.Equals(OUserPass))
                        if(this._host.Equals(OHost))
                        {
                            return true;
                        }
            }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool IsCompatibilityWithDatabase(ProductDatabase product)
        {
            // The product is mapped with GetDBType first, so an unmapped product such as none
            // reaches Module1 as default(DBTypes).
            DBTypes dbType = GetDBType(product);
            return Module1.ConnectionInfoIsDatabaseCompatible(_pDBConnectionInfo, dbType);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool IsCompatibilityWithQuery(ProductDatabase product)
        {
            // Same mapping step as IsCompatibilityWithDatabase, checked against query
            // compatibility instead.
            DBTypes dbType = GetDBType(product);
            return Module1.ConnectionInfoIsQueryCompatible(_pDBConnectionInfo, dbType);
        }

        public unsafe List<ProductDatabase> GetCompatibilityDatabaseList()
        {
            ProductDatabase productType;
            __POSITION* nextPosition;
            List<ProductDatabase> objList = new List<ProductDatabase>();
            // The pointer to the first node is read at byte offset 4 of the object Module1
            // returns. A null there means no entries, and an empty list is returned.
            nextPosition = *(__POSITION**)((byte*)Module1.ConnectionInfoGetDatabaseCompatibility(_pDBConnectionInfo) + 4);
            if (nextPosition != null)
            {
                do
                {
                    __POSITION* position = nextPosition;
                    // Each node begins with the pointer to the next node, so this read advances
                    // the walk before the current node is decoded. The loop stops when that
                    // pointer is null.
                    nextPosition = *(__POSITION**)position;

                    productType = ProductDatabase.none;

                    // The int at byte offset 8 of the node, minus 1, selects the product: a stored
                    // 1 gives case 0 and mysql, a stored 14 gives case 13 and firebird. Stored
                    // values 4, 7 and 12, and any value outside 1 to 21, hit default and leave
                    // ProductDatabase.none.
                    switch (*(int*)((byte*)position + 8) - 1)
                    {
                        case 0:
                            productType = ProductDatabase.mysql;
                            break;
                        case 1:
                            productType = ProductDatabase.access;
                            break;
                        case 2:
                            productType = ProductDatabase.mySQLDump;
                            break;
                        case 4:
                            productType = ProductDatabase.postgre;
                            break;
                        case 5:
                            productType = ProductDatabase.postgreSQLDump;
                            break;
                        case 7:
                            productType = ProductDatabase.mssql;
                            break;
                        case 8:
                            productType = ProductDatabase.mssqlDump;
                            break;
                        case 9:
                            productType = ProductDatabase.foxpro;
                            break;
                        case 10:
                            productType = ProductDatabase.foxProDump;
                            break;
                        case 12:
                            productType = ProductDatabase.sqlite;
                            break;
                        case 13:
                            productType = ProductDatabase.firebird;
                            break;
                        case 14:
                            productType = ProductDatabase.firebirdDump;
                            break;
                        case 15:
                            productType = ProductDatabase.oracle;
                            break;
                        case 16:
                            productType = ProductDatabase.oracleDump;
                            break;
                        case 17:
                            productType = ProductDatabase.db2;
                            break;
                        case 18:
                            productType = ProductDatabase.db2Dump;
                            break;
                        case 19:
                            productType = ProductDatabase.azure;
                            break;
                        case 20:
                            productType = ProductDatabase.interbase;
                            break;
                        default:
                            break;
                    }
                    // Added for every node, mapped or not, so the list length equals the node
                    // count. Nothing removes none entries or duplicates.
                    objList.Add(productType);
                } while (nextPosition != null);
            }
            return objList;
        }

        public unsafe List<ProductDatabase> GetCompatibilityQueryList()
        {
            ProductDatabase productType;
            __POSITION* nextPosition;
            List<ProductDatabase> objList = new List<ProductDatabase>();
            // Same walk and mapping table as GetCompatibilityDatabaseList, but over the chain from
            // ConnectionInfoGetQueryCompatibility. A change to the mapping has to be made in both
            // methods.
            nextPosition = *(__POSITION**)((byte*)Module1.ConnectionInfoGetQueryCompatibility(_pDBConnectionInfo) + 4);
            if (nextPosition != null)
            {
                do
                {
                    __POSITION* position = nextPosition;
                    nextPosition = *(__POSITION**)position;

                    productType = ProductDatabase.none;

                    switch (*(int*)((byte*)position + 8) - 1)
                    {
                        case 0:
                            productType = ProductDatabase.mysql;
                            break;
                        case 1:
                            productType = ProductDatabase.access;
                            break;
                        case 2:
                            productType = ProductDatabase.mySQLDump;
                            break;
                        case 4:
                            productType = ProductDatabase.postgre;
                            break;
                        case 5:
                            productType = ProductDatabase.postgreSQLDump;
                            break;
                        case 7:
                            productType = ProductDatabase.mssql;
                            break;
                        case 8:
                            productType = ProductDatabase.mssqlDump;
                            break;
                        case 9:
                            productType = ProductDatabase.foxpro;
                            break;
                        case 10:
                            productType = ProductDatabase.foxProDump;
                            break;
                        case 12:
                            productType = ProductDatabase.sqlite;
                            break;
                        case 13:
                            productType = ProductDatabase.firebird;
                            break;
                        case 14:
                            productType = ProductDatabase.firebirdDump;
                            break;
                        case 15:
                            productType = ProductDatabase.oracle;
                            break;
                        case 16:
                            productType = ProductDatabase.oracleDump;
                            break;
                        case 17:
                            productType = ProductDatabase.db2;
                            break;
                        case 18:
                            productType = ProductDatabase.db2Dump;
                            break;
                        case 19:
                            productType = ProductDatabase.azure;
                            break;
                        case 20:
                            productType = ProductDatabase.interbase;
                            break;
                        default:
                            break;
                    }
                    objList.Add(productType);
                } while (nextPosition != null);
            }
            return objList;
        }

        /// <summary>
        /// Only dbtMSSQL and dbtAzure call CoInitialize(null), and the unnamed value 12 calls
        /// CoInitializeEx with a null reserved pointer and flags 0. Every other type, listed or
        /// not, does nothing. COM needs each initialization balanced by CoUninitialize on the same
        /// thread, so pair this call with UninitializeSupportLibraries for the same type.
        /// </summary>
        public unsafe void InitializeSupportLibraries(DBTypes dbType)
        {
            switch (dbType)
            {
                case DBTypes.dbtPostgre:
                    break;
                case DBTypes.dbtPostgreSQLDump:
                    break;                
                case DBTypes.dbtMSSQL:
                    Module1.CoInitialize(null);
                    break;
                case DBTypes.dbtSQLite:
                    break;
                case DBTypes.dbtSQLServerDump:
                    break;
                case DBTypes.dbtFoxpro:
                    break;
                case DBTypes.dbtFox9DPDump:
                    break;
                case (DBTypes)12:
                    Module1.CoInitializeEx(null, 0);
                    break;
                case DBTypes.dbtMyODBC:
                case DBTypes.dbtMySQLDump:
                    break;
                case DBTypes.dbtFirebird:
                case DBTypes.dbtFirebirdDump:
                    break;
                case DBTypes.dbtOracle:
                case DBTypes.dbtOracleDump:
                    break;
                case DBTypes.dbtDB2:
                    break;
                case DBTypes.dbtDB2Dump:
                    break;
                case DBTypes.dbtAzure:
                    Module1.CoInitialize(null);
                    break;
            }
        }

        /// <summary>
        /// Calls CoUninitialize for exactly the three types that InitializeSupportLibraries
        /// initializes, so the two switches must be kept in step.
        /// </summary>
        public void UninitializeSupportLibraries(DBTypes dbType)
        {
            switch (dbType)
            {
                case DBTypes.dbtPostgre:
                    break;
                case DBTypes.dbtPostgreSQLDump:
                    break;
                case DBTypes.dbtMSSQL:
                case (DBTypes)12:
                case DBTypes.dbtAzure:
                    Module1.CoUninitialize();
                    break;
                case DBTypes.dbtSQLite:
                    break;
                case DBTypes.dbtSQLServerDump:
                case DBTypes.dbtFoxpro:
                case DBTypes.dbtFox9DPDump:
                case DBTypes.dbtDB2Dump:
                    break;
                case DBTypes.dbtMyODBC:
                case DBTypes.dbtMySQLDump:
                    break;
                case DBTypes.dbtFirebird:
                case DBTypes.dbtFirebirdDump:
                    break;
                case DBTypes.dbtOracle:
                case DBTypes.dbtOracleDump:
                    break;
                case DBTypes.dbtDB2:
                    break;
            }
        }

        /// <summary>
        /// Full map from product to DBTypes, covering eighteen products including the seven dump
        /// kinds; none and unlisted values give default(DBTypes). Each listed product comes back
        /// unchanged through GetDBCoreType, e.g. mssqlDump to dbtSQLServerDump and back to
        /// mssqlDump.
        /// </summary>
        public DBTypes GetDBType(ProductDatabase dbtype)
        {
            DBTypes dbType = default(DBTypes);
            switch (dbtype)
            {
                case ProductDatabase.mysql:
                    dbType = DBTypes.dbtMyODBC;
                    break;
                case ProductDatabase.access:
                    dbType = DBTypes.dbtAccess;
                    break;
                case ProductDatabase.mySQLDump:
                    dbType = DBTypes.dbtMySQLDump;
                    break;
                case ProductDatabase.postgre:
                    dbType = DBTypes.dbtPostgre;
                    break;
                case ProductDatabase.postgreSQLDump:
                    dbType = DBTypes.dbtPostgreSQLDump;
                    break;
                case ProductDatabase.mssql:
                    dbType = DBTypes.dbtMSSQL;
                    break;
                case ProductDatabase.mssqlDump:
                    dbType = DBTypes.dbtSQLServerDump;
                    break;
                case ProductDatabase.foxpro:
                    dbType = DBTypes.dbtFoxpro;
                    break;
                case ProductDatabase.foxProDump:
                    dbType = DBTypes.dbtFox9DPDump;
                    break;
                case ProductDatabase.sqlite:
                    dbType = DBTypes.dbtSQLite;
                    break;
                case ProductDatabase.firebird:
                    dbType = DBTypes.dbtFirebird;
                    break;
                case ProductDatabase.firebirdDump:
                    dbType = DBTypes.dbtFirebirdDump;
                    break;
                case ProductDatabase.oracle:
                    dbType = DBTypes.dbtOracle;
                    break;
                case ProductDatabase.oracleDump:
                    dbType = DBTypes.dbtOracleDump;
                    break;
                case ProductDatabase.db2:
                    dbType = DBTypes.dbtDB2;
                    break;
                case ProductDatabase.db2Dump:
                    dbType = DBTypes.dbtDB2Dump;
                    break;
                case ProductDatabase.azure:
                    dbType = DBTypes.dbtAzure;
                    break;
                case ProductDatabase.interbase:
                    dbType = DBTypes.dbtInterbase;
                    break;
            }
            return dbType;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsDumpProductDatabase(ProductDatabase dbtype)
        {
            // True for the seven dump kinds only; every other value, none included, returns false.
            if ((dbtype == ProductDatabase.mySQLDump) ||
                (dbtype == ProductDatabase.postgreSQLDump) ||
                (dbtype == ProductDatabase.mssqlDump) ||
                (dbtype == ProductDatabase.foxProDump) ||
                (dbtype == ProductDatabase.firebirdDump) ||
                (dbtype == ProductDatabase.oracleDump) ||
                (dbtype == ProductDatabase.db2Dump))
                return true;
            return false;
        }

        /// <summary>
        /// Inverse of GetDBType. DBTypes values it does not list, such as the unnamed 12, give
        /// ProductDatabase.none rather than an error.
        /// </summary>
        public ProductDatabase GetDBCoreType(DBTypes dbtype)
        {
            ProductDatabase productType = ProductDatabase.none;
            switch (dbtype)
            {
                case DBTypes.dbtMyODBC:
                    productType = ProductDatabase.mysql;
                    break;
                case DBTypes.dbtAccess:
                    productType = ProductDatabase.access;
                    break;
                case DBTypes.dbtMySQLDump:
                    productType = ProductDatabase.mySQLDump;
                    break;
                case DBTypes.dbtPostgre:
                    productType = ProductDatabase.postgre;
                    break;
                case DBTypes.dbtPostgreSQLDump:
                    productType = ProductDatabase.postgreSQLDump;
                    break;
                case DBTypes.dbtMSSQL:
                    productType = ProductDatabase.mssql;
                    break;
                case DBTypes.dbtSQLServerDump:
                    productType = ProductDatabase.mssqlDump;
                    break;
                case DBTypes.dbtFoxpro:
                    productType = ProductDatabase.foxpro;
                    break;
                case DBTypes.dbtFox9DPDump:
                    productType = ProductDatabase.foxProDump;
                    break;
                case DBTypes.dbtSQLite:
                    productType = ProductDatabase.sqlite;
                    break;
                case DBTypes.dbtFirebird:
                    productType = ProductDatabase.firebird;
                    break;
                case DBTypes.dbtFirebirdDump:
                    productType = ProductDatabase.firebirdDump;
                    break;
                case DBTypes.dbtOracle:
                    productType = ProductDatabase.oracle;
                    break;
                case DBTypes.dbtOracleDump:
                    productType = ProductDatabase.oracleDump;
                    break;
                case DBTypes.dbtDB2:
                    productType = ProductDatabase.db2;
                    break;
                case DBTypes.dbtDB2Dump:
                    productType = ProductDatabase.db2Dump;
                    break;
                case DBTypes.dbtAzure:
                    productType = ProductDatabase.azure;
                    break;
                case DBTypes.dbtInterbase:
                    productType = ProductDatabase.interbase;
                    break;
            }

            return productType;
        }

        public virtual InterlayerConnectionInfo Clone()
        {
            // The copy is built from this instance and then LoadConnectionInfo is called on it.
            // The engine classes' copy constructors do this step themselves.
            InterlayerConnectionInfo clone = new InterlayerConnectionInfo(this);
            clone.LoadConnectionInfo();
            return clone;
        }
        
        #endregion
        #region IDisposable Members

        /// <summary>
        /// Reached only if Dispose was never called. Virtual dispatch runs the most derived
        /// Dispose(bool) with false, and each engine class's version ends in this class's one.
        /// </summary>
        ~InterlayerConnectionInfo()
        {
            Dispose(false);
        }

        /// <summary>
        /// Releases the native connection info and the session manager, on both paths.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // The engine classes' constructors also reach this through base.Dispose(true) when
            // their LoadConnectionInfo throws.
            ReleaseNativeInfo();
        }


        public void Dispose()
        {
            Dispose(true);
            // Keeps the finalizer from running Dispose(false) after the explicit release.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
