/*
 * Tests for the connection layer. InterlayerConnections acts as a factory that turns a DBTypes
 * value into an engine-specific InterlayerConnectionInfo subclass carrying a ProductDatabase. Each
 * description owns a native CFDDatabaseConnectionInfo that LoadConnectionInfo fills and Dispose
 * frees. The tests also cover cloning, engine options stored as text, the product and engine maps,
 * compatibility lists, the shared abort flag, per-thread COM setup, and the SSH and SSL helpers.
 * Most tests build their description through Create, so each starts from a fresh object named "s".
 */
using System;
using System.IO;
using System.Threading;
using Interlayer.Connections;
using Interlayer.Options;
using Xunit;

namespace Interlayer.Tests
{
    public unsafe class ConnectionsTests
    {
        /// <summary>
        /// Builds a description through the factory with a zero handle and the connection name "s".
        /// The tests later expect that name back as ConnectionName.
        /// </summary>
        private static InterlayerConnectionInfo Create(DBTypes dbType)
        {
            return new InterlayerConnections(IntPtr.Zero).CreateInterlayerConnectionInfo("s", dbType);
        }

        /// <summary>
        /// Exists only to read the protected m_SessionManager pointer, so the dispose test can see
        /// that it was released. It is built through the parameterless constructor, not the handle
        /// one.
        /// </summary>
        private class DetachedConnections : InterlayerConnections
        {
            public CA2MSessionManager* SessionManager => m_SessionManager;
        }

        [Fact]
        public void CreatesTheDescriptionOfTheDatabaseType()
        {
            InterlayerConnectionInfo info = Create(DBTypes.DATABASE_MSSQL);

            // IsType requires the exact class, so a subclass of the MSSQL description would fail
            // here.
            Assert.IsType<MSSQLInterlayerConnectionInfo>(info);
            Assert.Equal("s", info.ConnectionName);
            Assert.Equal(ProductDatabase.mssql, info.ProductType);
        }

        /// <summary>
        /// Each row pairs a factory input with the exact class and product it must produce. Excel
        /// has no class of its own and falls back to the base description with
        /// ProductDatabase.none.
        /// </summary>
        [Theory]
        [InlineData(DBTypes.DATABASE_MYSQL, typeof(MySQLInterlayerConnectionInfo), ProductDatabase.mysql)]
        [InlineData(DBTypes.DATABASE_ACCESS, typeof(AccessInterlayerConnectionInfo), ProductDatabase.access)]
        [InlineData(DBTypes.DATABASE_MYSQLDUMP, typeof(MySQLDumpInterlayerConnectionInfo), ProductDatabase.mySQLDump)]
        [InlineData(DBTypes.DATABASE_POSTGRES, typeof(PostgreSQLInterlayerConnectionInfo), ProductDatabase.postgre)]
        [InlineData(DBTypes.DATABASE_POSTGRESDUMP, typeof(InterlayerPostgresDumpConnectionInfo), ProductDatabase.postgreSQLDump)]
        [InlineData(DBTypes.DATABASE_FOXPRO, typeof(FoxProInterlayerConnectionInfo), ProductDatabase.foxpro)]
        [InlineData(DBTypes.DATABASE_SQLITE, typeof(SQLiteInterlayerConnectionInfo), ProductDatabase.sqlite)]
        [InlineData(DBTypes.DATABASE_FIREBIRD, typeof(FirebirdInterlayerConnectionInfo), ProductDatabase.firebird)]
        [InlineData(DBTypes.DATABASE_INTERBASE, typeof(InterbaseInterlayerConnectionInfo), ProductDatabase.interbase)]
        [InlineData(DBTypes.DATABASE_ORACLE, typeof(OracleInterlayerConnectionInfo), ProductDatabase.oracle)]
        [InlineData(DBTypes.DATABASE_DB2, typeof(DB2InterlayerConnectionInfo), ProductDatabase.db2)]
        [InlineData(DBTypes.DATABASE_AZURE, typeof(MSSQLAzureInterlayerConnectionInfo), ProductDatabase.azure)]
        [InlineData(DBTypes.DATABASE_EXCEL, typeof(InterlayerConnectionInfo), ProductDatabase.none)]
        public void EachDatabaseTypeGetsItsClassAndProduct(DBTypes dbType, Type expected, ProductDatabase product)
        {
            InterlayerConnectionInfo info = Create(dbType);

            Assert.IsType(expected, info);
            Assert.Equal(product, info.ProductType);
        }

        [Fact]
        public void ADatabaseTypeWithNoCaseCreatesNothing()
        {
            // Sybase has no creation case, and the test pins that asking for it ends in a
            // NullReferenceException rather than a returned object.
            Assert.Throws<NullReferenceException>(() => Create(DBTypes.Sybase));
        }

        [Fact]
        public void ParameterlessConstructorsLoadTheObjectItself()
        {
            // The parameterless constructors must leave the object usable: the connections list is
            // already allocated, and each description reports its product without going through
            // the factory.
            Assert.NotNull(new InterlayerConnections().ConnectionsList);
            Assert.Equal(ProductDatabase.sqlite, new SQLiteInterlayerConnectionInfo().ProductType);
            Assert.Equal(ProductDatabase.access, new AccessInterlayerConnectionInfo().ProductType);
            Assert.Equal(ProductDatabase.firebird, new FirebirdInterlayerConnectionInfo().ProductType);
            Assert.Equal(ProductDatabase.interbase, new InterbaseInterlayerConnectionInfo().ProductType);
        }

        [Fact]
        public void CloneGivesAnEqualDescriptionOfTheSameClass()
        {
            InterlayerConnectionInfo info = Create(DBTypes.DATABASE_MYSQL);
            info.Host = "localhost";
            info.Port = 3306;
            info.UserName = "root";
            info.UserPassword = "secret";
            info.DBName = "shop";
            info.DumpFilePath = "/tmp/d.sql";

            // Clone keeps the runtime class, so the cast from the returned base type is checked
            // rather than assumed.
            MySQLInterlayerConnectionInfo clone = Assert.IsType<MySQLInterlayerConnectionInfo>(info.Clone());

            Assert.True(clone.CompareConnectionInfo(info));
            Assert.Equal("s", clone.ConnectionName);
            Assert.Equal("shop", clone.DBName);
            Assert.Equal("/tmp/d.sql", clone.DumpFilePath);
            // The SSH helper is shared by reference between original and clone, while the native
            // connection info is a separate allocation. A tunnel setting changed through one is
            // therefore seen by both.
            Assert.Same(((MySQLInterlayerConnectionInfo)info)._interlayerSSH, clone._interlayerSSH);
            Assert.True(clone.PDBConnectionInfo != info.PDBConnectionInfo);
            // Moving the original's port from 3306 to 3307 must break CompareConnectionInfo, which
            // shows the clone holds its own copy of the port.
            info.Port = 3307;
            Assert.False(clone.CompareConnectionInfo(info));
        }

        [Fact]
        public void LoadConnectionInfoFillsTheNativeInfo()
        {
            InterlayerConnectionInfo info = Create(DBTypes.DATABASE_POSTGRES);
            info.Host = "db";
            info.Port = 5432;
            info.UserName = "u";

            // The asserts below read the native structure directly. This call is what copies host,
            // port and user into it from the managed properties set above.
            info.LoadConnectionInfo();

            CFDDatabaseConnectionInfo* native = info.PDBConnectionInfo;
            // DATABASE_POSTGRES on the managed side appears as dbtPostgre in the native type
            // field.
            Assert.Equal(DBTypes.dbtPostgre, native->m_nDBType);
            Assert.Equal(5432, native->m_nPort);
            Assert.Equal("db", native->m_strHost.ToString());
            Assert.Equal("u", native->m_strUser.ToString());
        }

        [Fact]
        public void EngineSettingsRoundTripTheirTexts()
        {
            foreach (DBTypes dbType in new[] { DBTypes.DATABASE_MSSQL, DBTypes.DATABASE_AZURE })
            {
                InterlayerConnectionInfo info = Create(dbType);
                // The three protocol texts each round-trip exactly, and MSSQL and Azure share this
                // handling.
                foreach (string protocol in new[] { "TCP/IP", "PIPE", "IPX/SPX" })
                {
                    info.ConnectType = protocol;
                    Assert.Equal(protocol, info.ConnectType);
                }
                // The protocol text is matched case-sensitively: lowercase "tcp/ip" matches none
                // of the three and reads back as IPX/SPX.
                info.ConnectType = "tcp/ip";
                Assert.Equal("IPX/SPX", info.ConnectType);
                info.AuthecationType = true;
                Assert.True(info.AuthecationType);
                info.AuthecationType = false;
                Assert.False(info.AuthecationType);
                // TLS 1.2 is set and read through a method pair rather than a property.
                info.SetTLS_1_2_Protocol(true);
                Assert.True(info.GetTLS_1_2_Protocol());
            }
            foreach (DBTypes dbType in new[] { DBTypes.DATABASE_MSSQL, DBTypes.DATABASE_DB2 })
            {
                InterlayerConnectionInfo info = Create(dbType);
                // CurLocation reads as an empty string until set, then returns "Client" or
                // "Server"; MSSQL and DB2 both store it.
                Assert.Equal("", info.CurLocation);
                info.CurLocation = "Client";
                Assert.Equal("Client", info.CurLocation);
                info.CurLocation = "Server";
                Assert.Equal("Server", info.CurLocation);
            }
            InterlayerConnectionInfo postgre = Create(DBTypes.DATABASE_POSTGRES);
            postgre.IsHeroku = true;
            Assert.True(postgre.IsHeroku);
            // IsHeroku is kept by the PostgreSQL description, while a MySQL one reports false.
            Assert.False(Create(DBTypes.DATABASE_MYSQL).IsHeroku);
        }

        [Fact]
        public void ProductAndEngineMapsAreInverse()
        {
            // The maps are methods of the base class, so a plain description with no factory call
            // or native state is enough.
            InterlayerConnectionInfo info = new InterlayerConnectionInfo();
            foreach (ProductDatabase product in Enum.GetValues(typeof(ProductDatabase)))
            {
                // Excel and accessDAO have no engine value and map to default(DBTypes). The round
                // trip cannot hold for them, so they are checked separately.
                if (product == ProductDatabase.excel || product == ProductDatabase.accessDAO)
                {
                    Assert.Equal(default(DBTypes), info.GetDBType(product));
                    continue;
                }
                // For every other product, product to engine and back to product must return the
                // start value.
                Assert.Equal(product, info.GetDBCoreType(info.GetDBType(product)));
            }
            // InterlayerJobs carries its own GetDBCoreType, which must agree on the MSSQL mapping.
            Assert.Equal(ProductDatabase.mssql, new Interlayer.Settings.InterlayerJobs().GetDBCoreType(DBTypes.DBTYPE_MSSQL));
            Assert.True(info.IsDumpProductDatabase(ProductDatabase.db2Dump));
            Assert.False(info.IsDumpProductDatabase(ProductDatabase.sqlite));
        }

        [Fact]
        public void CompatibilityListsFollowTheEngineRule()
        {
            InterlayerConnectionInfo mysql = Create(DBTypes.DATABASE_MYSQL);

            var databases = mysql.GetCompatibilityDatabaseList();
            var queries = mysql.GetCompatibilityQueryList();

            // For a MySQL source the database list holds 18 products, including dump targets such
            // as oracleDump but never none. The query list holds 11, and the predicate overload of
            // DoesNotContain checks IsDumpProductDatabase on each of them, so none is a dump.
            Assert.Equal(18, databases.Count);
            Assert.DoesNotContain(ProductDatabase.none, databases);
            Assert.Contains(ProductDatabase.oracleDump, databases);
            Assert.Equal(11, queries.Count);
            Assert.DoesNotContain(queries, mysql.IsDumpProductDatabase);
            // A MySQL dump is a valid destination for a database transfer but not for a query
            // transfer, while InterBase is accepted for queries.
            Assert.True(mysql.IsCompatibilityWithDatabase(ProductDatabase.mySQLDump));
            Assert.False(mysql.IsCompatibilityWithQuery(ProductDatabase.mySQLDump));
            Assert.True(mysql.IsCompatibilityWithQuery(ProductDatabase.interbase));
        }

        [Fact]
        public void ADumpConnectionIsADestinationOnly()
        {
            InterlayerConnectionInfo dump = Create(DBTypes.DATABASE_MYSQLDUMP);
            InterlayerConnectionInfo live = Create(DBTypes.DATABASE_SQLITE);

            // A dump description offers no compatible products at all. It can only appear as the
            // destination of a live one such as SQLite.
            Assert.Empty(dump.GetCompatibilityDatabaseList());
            Assert.Empty(dump.GetCompatibilityQueryList());
            Assert.False(dump.IsCompatibilityWithDatabase(ProductDatabase.sqlite));
            Assert.True(live.IsCompatibilityWithDatabase(ProductDatabase.mySQLDump));
        }

        [Fact]
        public void APlainConnectionIsCompatibleWithNothing()
        {
            // An Informix description matches no product in either list, and its clone keeps that
            // empty behavior.
            InterlayerConnectionInfo info = Create(DBTypes.DATABASE_INFORMIX);
            InterlayerConnectionInfo clone = info.Clone();

            Assert.Empty(info.GetCompatibilityDatabaseList());
            Assert.Empty(info.GetCompatibilityQueryList());
            Assert.False(info.IsCompatibilityWithDatabase(ProductDatabase.mysql));
            Assert.False(info.IsCompatibilityWithQuery(ProductDatabase.mysql));
            Assert.Empty(clone.GetCompatibilityDatabaseList());
        }

        [Fact]
        public void CloneKeepsTheFlagsOfItsClass()
        {
            PostgreSQLInterlayerConnectionInfo postgre = (PostgreSQLInterlayerConnectionInfo)Create(DBTypes.DATABASE_POSTGRES);
            // The chained assignment sets all three flags to true in one statement. The clones
            // must copy these subclass fields, not just the base ones.
            postgre._isHeroku = postgre._bUseSSL = postgre._bUseSSH = true;
            MySQLInterlayerConnectionInfo mysql = (MySQLInterlayerConnectionInfo)Create(DBTypes.DATABASE_MYSQL);
            mysql._bUseSSL = mysql._bUseSSH = true;

            PostgreSQLInterlayerConnectionInfo postgreClone = (PostgreSQLInterlayerConnectionInfo)postgre.Clone();
            MySQLInterlayerConnectionInfo mysqlClone = (MySQLInterlayerConnectionInfo)mysql.Clone();

            Assert.True(postgreClone._isHeroku && postgreClone._bUseSSL && postgreClone._bUseSSH);
            Assert.True(mysqlClone._bUseSSL && mysqlClone._bUseSSH);
        }

        [Fact]
        public void AbortSetsTheEnginesSharedFlag()
        {
            // The shared flag is reset first, so reading 1 afterwards proves AbortConection wrote
            // it and not an earlier test.
            InterlayerConnectionInfo info = Create(DBTypes.DATABASE_ORACLE);
            *Module1.AbortFlag = 0;

            info.AbortConection();

            // AbortConection updates both the description's own IsConnectionAborted and the
            // process-wide flag.
            Assert.True(info.IsConnectionAborted);
            Assert.Equal(1, *Module1.AbortFlag);
        }

        [Fact]
        public void SupportLibrariesInitializeComOncePerThread()
        {
            int answer = -1;
            // COM state is per thread, so the work runs on a fresh thread whose COM state starts
            // uninitialized.
            Thread thread = new Thread(() =>
            {
                InterlayerConnectionInfo info = new InterlayerConnectionInfo();
                info.InitializeSupportLibraries(DBTypes.dbtMSSQL);
                // A second CoInitialize returns S_FALSE (1) when COM is already initialized on the
                // thread, which proves InitializeSupportLibraries did it. The matching
                // CoUninitialize balances that extra call before the library's own uninitialize.
                answer = Module1.CoInitialize(null);
                Module1.CoUninitialize();
                info.UninitializeSupportLibraries(DBTypes.dbtMSSQL);
            });
            thread.Start();
            thread.Join();

            Assert.Equal(1, answer);
            // On the test thread CoInitialize returns S_OK (0), showing the worker's
            // initialization did not carry over. The next line releases this call.
            Assert.Equal(0, Module1.CoInitialize(null));
            Module1.CoUninitialize();
        }

        [Fact]
        public void DisposeReleasesTheNativeParts()
        {
            InterlayerConnectionInfo info = Create(DBTypes.DATABASE_SQLITE);
            Assert.True(info.PDBConnectionInfo != null);
            DetachedConnections connections = new DetachedConnections();
            // The filter and the preview get native buffers by hand, so their Dispose calls have
            // something to free.
            InterlayerFilter filter = new InterlayerFilter { m_pFilterInfo = (CFDFilterInfo*)NativeMethods.New((uint)sizeof(CFDFilterInfo)) };
            InterlayerFilterPreview preview = new InterlayerFilterPreview { m_pRecordset = Native.Numbers(1) };

            info.Dispose();
            // Dispose is called a second time on purpose, and it must not fail on the already
            // released description.
            info.Dispose();
            connections.Dispose();
            filter.Dispose();
            preview.Dispose();

            // Every owner resets its pointer to null after freeing it, not only the connection
            // description.
            Assert.True(info.PDBConnectionInfo == null);
            Assert.True(connections.SessionManager == null);
            Assert.True(filter.m_pFilterInfo == null);
            Assert.True(preview.m_pRecordset == null);
        }

        [Fact]
        public void OnlyLiveEnginesOtherThanAccessAndFoxProSync()
        {
            // Triggers and bidirectional sync are reported for live MySQL and SQLite, but not for
            // Access, FoxPro or a PostgreSQL dump.
            Assert.True(Create(DBTypes.DATABASE_MYSQL).GetHaveTriggers());
            Assert.True(Create(DBTypes.DATABASE_SQLITE).GetHaveBidirectional());
            Assert.False(Create(DBTypes.DATABASE_ACCESS).GetHaveTriggers());
            Assert.False(Create(DBTypes.DATABASE_FOXPRO).GetHaveBidirectional());
            Assert.False(Create(DBTypes.DATABASE_POSTGRESDUMP).GetHaveTriggers());
        }

        [Fact]
        public void SshTunnelReadsItsProtocolAndAuthentication()
        {
            IntelayerSSH ssh = ((PostgreSQLInterlayerConnectionInfo)Create(DBTypes.DATABASE_POSTGRES))._interlayerSSH;

            // The helper reads the native tunnel info directly, so writing its fields changes the
            // returned texts without any setter.
            ssh.m_TunnelInfo->m_nProtocol = ProtocolsEnum.Protocol1;
            Assert.Equal("SSH1", ssh.GetProtocol());
            ssh.m_TunnelInfo->m_nProtocol = ProtocolsEnum.Protocol2;
            Assert.Equal("SSH2", ssh.GetProtocol());
            ssh.m_TunnelInfo->m_nAuthentication = AuthenticationsEnum.Password;
            Assert.Equal("Password", ssh.GetAuthentication());
            ssh.m_TunnelInfo->m_nAuthentication = AuthenticationsEnum.Publickey;
            // Publickey reads as the two-word text "Public key", not as the enum name.
            Assert.Equal("Public key", ssh.GetAuthentication());
            ssh.m_TunnelInfo->m_nAuthentication = AuthenticationsEnum.Both;
            Assert.Equal("Both", ssh.GetAuthentication());
        }

        [Fact]
        public void SslChecksTheClientFilesOnlyWithAuthentication()
        {
            InterlayerSSL ssl = ((MySQLInterlayerConnectionInfo)Create(DBTypes.DATABASE_MYSQL))._interlayerSSL;
            // GetTempFileName creates an empty file, so this path exists, and an empty existing
            // file is accepted below.
            string file = Path.GetTempFileName();

            // With no CA certificate set, VerifyValid throws an ILException whose message names
            // it.
            ILException missing = Assert.Throws<ILException>(() => ssl.VerifyValid());
            Assert.Contains("CA certificate", missing.Message);

            ssl.m_EditCACertificate = file;
            ssl.VerifyValid();

            // The client certificate and key are required only once authentication is on. The
            // certificate is reported first.
            ssl.SetUseAuthentication(true);
            Assert.True(ssl.GetUseAuthentication());
            Assert.Contains("client certificate", Assert.Throws<ILException>(() => ssl.VerifyValid()).Message);
            ssl.m_EditClientCertificate = file;
            // A key path with no file behind it is rejected, so setting a path is not enough.
            ssl.m_EditClientKey = file + ".missing";
            Assert.Contains("client key", Assert.Throws<ILException>(() => ssl.VerifyValid()).Message);
            ssl.m_EditClientKey = file;
            ssl.VerifyValid();
        }
    }
}
