/*
 * Tests the option pages that sit on a tree of CILTreeElement nodes over a native database
 * structure. They cover reading database options, cutting object names to each engine's length
 * limit, walking a page's enumerator, refreshing tree text, and the field, table and configuration
 * pages. Settings points both structures at one database and adds connection infos of the chosen
 * engines. That way only the destination engine decides which limits and capabilities a page sees.
 * Two small subclasses expose protected members for the asserts.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Interlayer.Connections;
using Interlayer.DatabaseConfig;
using Interlayer.Options;
using Interlayer.Settings;
using Xunit;

namespace Interlayer.Tests
{
    public unsafe class TreeTests
    {
        /// <summary>
        /// This name is 37 characters, over Oracle's 30, so cut results are checked against its
        /// first 30 characters.
        /// </summary>
        private const string LongName = "customer_orders_with_a_very_long_name";

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets a fresh structure and may
        /// cut names freely.
        /// </summary>
        private readonly CFDDatabaseInfo* database;
        private readonly CFDTableInfo* orders;
        private readonly CFDTableInfo* customers;

        /// <summary>
        /// An Oracle database of two tables with fields, an index, a foreign key and a query.
        /// </summary>
        public TreeTests()
        {
            database = CFDObjectInfo.New<CFDDatabaseInfo>("shop", DBTypes.dbtOracle);
            orders = CFDObjectInfo.New<CFDTableInfo>(LongName, DBTypes.dbtOracle);
            orders->m_Fields.AddTail(Native.Field("id", DataTypes.fdNumeric, DBTypes.dbtOracle));
            orders->m_Fields.AddTail(Native.Field(LongName + "_id", DataTypes.fdNumeric, DBTypes.dbtOracle));
            orders->m_Indexes.AddTail(CFDObjectInfo.New<CFDIndexInfo>("pk_orders", DBTypes.dbtOracle));
            orders->m_ForignKeys.AddTail(CFDObjectInfo.New<CFDForeignKeyInfo>("fk_" + LongName, DBTypes.dbtOracle));
            customers = CFDObjectInfo.New<CFDTableInfo>("customers", DBTypes.dbtOracle);
            customers->m_Fields.AddTail(Native.Field("id", DataTypes.fdNumeric, DBTypes.dbtOracle));
            database->m_Tables.AddTail(orders);
            database->m_Tables.AddTail(customers);
            database->m_Queries.AddTail(CFDObjectInfo.New<CFDQueryInfo>("query_" + LongName, DBTypes.dbtOracle));
        }

        private static string Name(void* pObject) => ((CFDObjectInfo*)pObject)->m_strName.ToString();

        /// <summary>
        /// Source and destination are the same database, so a cut made through either one shows in
        /// the fields above. The connection infos carry only a name and an engine type.
        /// </summary>
        private InterlayerSettings Settings(DBTypes source, DBTypes destination)
        {
            InterlayerConnections connections = new InterlayerConnections(IntPtr.Zero);
            return new InterlayerSettings
            {
                m_pStructureSrc = database,
                m_pStructureDest = database,
                m_InterLayerSourceConnectInfo = connections.CreateInterlayerConnectionInfo("src", source),
                m_InterLayerDestConnectInfo = connections.CreateInterlayerConnectionInfo("dst", destination),
            };
        }

        [Fact]
        public void DatabaseOptionsReadTheLoadedStructure()
        {
            // A nonzero bulk flag reads as true. m_nMaxQuant and m_nCaseState come back as set,
            // while GetQuant reads false with these values.
            database->m_bBulkInsert = 1;
            database->m_nMaxQuant = 500;
            database->m_nCaseState = 2;
            InterlayerDBOptions options = new InterlayerDBOptions();

            options.Load(new CILTreeElement("shop", database), Settings(DBTypes.DATABASE_MYSQL, DBTypes.DATABASE_POSTGRES));

            Assert.True(options.GetBulk());
            Assert.False(options.GetQuant());
            Assert.Equal(500, options.GetMaxQuant());
            Assert.Equal(2, options.GetCaseState());
            // MySQL to Postgres supports triggers and dual sync.
            Assert.True(options.IsSchemaHaveTriggers());
            Assert.True(options.IsSchemaHaveDualSync());

            // Changing only the destination to Access turns triggers off, so this check follows
            // the destination engine.
            options.Load(new CILTreeElement("shop", database), Settings(DBTypes.DATABASE_MYSQL, DBTypes.DATABASE_ACCESS));
            Assert.False(options.IsSchemaHaveTriggers());
        }

        [Fact]
        public void CutAllNameShortensEveryObjectForOracle()
        {
            InterlayerDBOptions options = new InterlayerDBOptions();
            options.Load(new CILTreeElement("shop", database), Settings(DBTypes.DATABASE_MYSQL, DBTypes.DATABASE_ORACLE));

            // Cuts every object: the table and its long field drop to 30 characters, id stays as
            // it is, and the prefixed foreign key (40 characters) and query (43 characters) both
            // end at 30.
            options.CutAllName();

            Assert.Equal(LongName.Substring(0, 30), Name(orders));
            // The tail field is LongName plus _id; cut to 30 it equals the cut table name, because
            // the first 30 characters all fall within LongName.
            Assert.Equal(LongName.Substring(0, 30), Name(orders->m_Fields.m_pTail->m_pData.m_pValue));
            Assert.Equal("id", Name(orders->m_Fields.m_pNextPosition->m_pData.m_pValue));
            Assert.Equal(30, Name(orders->m_ForignKeys.m_pNextPosition->m_pData.m_pValue).Length);
            Assert.Equal(30, Name(database->m_Queries.m_pNextPosition->m_pData.m_pValue).Length);
        }

        [Theory]
        [InlineData(DBTypes.dbtMyODBC, 64)]
        [InlineData(DBTypes.dbtPostgre, 63)]
        [InlineData(DBTypes.dbtMSSQL, 128)]
        [InlineData(DBTypes.dbtFirebird, 31)]
        [InlineData(DBTypes.dbtMySQLDump, 64)]
        [InlineData(DBTypes.dbtPostgreSQLDump, 63)]
        [InlineData(DBTypes.dbtSQLServerDump, 128)]
        [InlineData(DBTypes.dbtDB2Dump, 128)]
        [InlineData(DBTypes.dbtOracleDump, 30)]
        [InlineData(DBTypes.dbtFirebirdDump, 31)]
        [InlineData(DBTypes.dbtAccess, 64)]
        [InlineData(DBTypes.dbtSQLite, 200)]
        public void EachEngineKeepsItsLongestName(DBTypes dbType, int limit)
        {
            // A 200-character name is cut to each engine's limit, for example 63 for Postgres;
            // SQLite leaves all 200 characters.
            CFDTableInfo* table = CFDObjectInfo.New<CFDTableInfo>(new string('n', 200), dbType);

            new InterlayerDBOptions().CutNames((CFDObjectInfo*)table);

            Assert.Equal(limit, Name(table).Length);
        }

        [Fact]
        public void PagesCutTheNamesOfTheirElements()
        {
            // The group element holds no object and is passed over, and the walk goes on to the
            // query after it.
            CILTreeElement tables = new CILTreeElement("tables", null);
            tables.Nodes.Add(new CILTreeElement("orders", orders));
            tables.Nodes.Add(new CILTreeElement("group", null));
            tables.Nodes.Add(new CILTreeElement("query", database->m_Queries.m_pNextPosition->m_pData.m_pValue));
            // The page cuts names by walking the enumerator assigned here, one element at a time.
            InterlayerQuerysOptions queries = new InterlayerQuerysOptions { _queryiEnumerator = tables.Nodes.GetEnumerator() };

            queries.CutQuerysNames();

            // The table is cut too, because the page cuts whatever object each element holds.
            Assert.Equal(30, Name(orders).Length);
            Assert.Equal(30, Name(database->m_Queries.m_pNextPosition->m_pData.m_pValue).Length);

            CILTreeElement fields = new CILTreeElement("fields", null);
            fields.Nodes.Add(new CILTreeElement("id", orders->m_Fields.m_pTail->m_pData.m_pValue));
            new InterlayerFieldsOptions { _fieldsiEnumerator = fields.Nodes.GetEnumerator() }.CutFieldsNames();
            Assert.Equal(30, Name(orders->m_Fields.m_pTail->m_pData.m_pValue).Length);
        }

        [Fact]
        public void ANullElementEndsAWalk()
        {
            // A null element stops the walk at once, so the foreign key after it keeps its full
            // 40-character name.
            List<CILTreeElement> elements = new List<CILTreeElement> { null, new CILTreeElement("fk", orders->m_ForignKeys.m_pNextPosition->m_pData.m_pValue) };

            new InterlayerForeignKeysOptions { _foreignKeysiEnumerator = elements.GetEnumerator() }.CutForeignKeysNames();

            Assert.Equal("fk_" + LongName, Name(orders->m_ForignKeys.m_pNextPosition->m_pData.m_pValue));
        }

        [Fact]
        public void TablesPageCutsTheDestinationTables()
        {
            InterlayerTablesOptions options = new InterlayerTablesOptions();
            // Loading on an element with a database object sets DatabaseInfo; CutTablesNames then
            // cuts that database's tables to the Oracle limit.
            options.Load(new CILTreeElement("tables", database), Settings(DBTypes.DATABASE_MYSQL, DBTypes.DATABASE_ORACLE));

            Assert.True(options.DatabaseInfo);
            options.CutTablesNames();

            Assert.Equal(LongName.Substring(0, 30), Name(orders));
        }

        [Fact]
        public void UpdateShowsTheCutNames()
        {
            TreeView view = new TreeView();
            CILTreeElement source = new CILTreeElement("source", null);
            CILTreeElement destination = new CILTreeElement("shop", database);
            CILTreeElement table = new CILTreeElement(LongName, orders);
            destination.Nodes.Add(table);
            view.Nodes.Add(source);
            view.Nodes.Add(destination);
            InterlayerDBOptions options = new InterlayerDBOptions();
            options.Load(table, Settings(DBTypes.DATABASE_MYSQL, DBTypes.DATABASE_ORACLE));
            // The native name is cut directly, so the element's text still shows the long name
            // until Update runs.
            NativeMethods.CutObjectName((CFDObjectInfo*)orders);

            // Update copies the cut name into the destination tree's element, while the source
            // root keeps its text.
            options.Update();

            Assert.Equal(LongName.Substring(0, 30), table.Text);
            Assert.Equal("source", source.Text);
        }

        /// <summary>
        /// Exposes the protected raise methods so the test can fire the page's events.
        /// </summary>
        private class FieldOptions : InterlayerFieldOptions
        {
            public bool RaiseMessageShow() => raise_MessageShow();
            public void RaiseRestoreOldType(string type) => raise_RestoreOldType(type);
        }

        [Fact]
        public void FieldOptionsReadTheFieldAndItsTypeMap()
        {
            // The source length and both destination lengths are equal, which is the case
            // CheckFieldTypeMapLength accepts.
            _FIELDTYPESMAP map = new _FIELDTYPESMAP { m_nLengthSrc = 50, m_nLengthDest_Min = 50, m_nLengthDest_Best = 50 };
            FieldOptions options = new FieldOptions { m_pStructureSrcPrev = database, m_pStructureDestPrev = database };
            CILTreeElement field = new CILTreeElement("id", orders->m_Fields.m_pNextPosition->m_pData.m_pValue);

            // Load succeeds with no settings; the page then takes its structures from the Prev
            // fields set above.
            Assert.True(options.Load(field, null));
            options.LoadCurrentFieldInfo();

            Assert.True(options.m_pStructureSrc == database);
            Assert.Equal("id", Name(options.m_pCurrentFieldInfo));
            // Before a type map is set, the default-length check and the map check both return
            // false.
            Assert.False(options.CheckLengthDefault());
            Assert.False(options.CheckFieldTypeMapLength());
            options.m_pCurrentFieldTypeMap = &map;
            Assert.Equal(50, options.GetLengthDefault());
            Assert.True(options.CheckFieldTypeMapLength());
            // A best destination length different from the source length makes the map check fail.
            map.m_nLengthDest_Best = 60;
            Assert.False(options.CheckFieldTypeMapLength());
            // A source length of -1 makes the default-length check pass.
            map.m_nLengthSrc = -1;
            Assert.True(options.CheckLengthDefault());

            string restored = null;
            // With no subscriber, MessageShow raises false; once subscribed, the subscriber's
            // answer is returned.
            Assert.False(options.RaiseMessageShow());
            options.MessageShow += () => true;
            options.RestoreOldType += type => restored = type;
            Assert.True(options.RaiseMessageShow());
            options.RaiseRestoreOldType("NUMBER");
            Assert.Equal("NUMBER", restored);
        }

        [Fact]
        public void TableOptionsCountIndexesAndForeignKeys()
        {
            // The counts are read from the current table's lists, so swapping the pointer changes
            // them at once.
            InterlayerTableOptions options = new InterlayerTableOptions { m_pCurrentTableInfo = orders };

            Assert.Equal(1, options.IndexesCount);
            Assert.Equal(1, options.ForeignKeysCount);
            options.m_pCurrentTableInfo = customers;
            Assert.Equal(0, options.ForeignKeysCount);
        }

        /// <summary>
        /// Exposes the configuration page's protected source pointer and changed flag for the
        /// asserts.
        /// </summary>
        private class Configuration : ILConfiguration
        {
            public CFDDatabaseInfo* Source => m_pStructureSrc;
            public bool Changed => m_bFlagChanged;
        }

        [Fact]
        public void ConfigurationPageLoadsTheStructures()
        {
            Configuration page = new Configuration();

            // The source element's object becomes m_pStructureSrc. A destination with no object
            // and null arguments still load, and the page starts unchanged and valid.
            page.Load(null, new CILTreeElement("src", database), new CILTreeElement("dst", null), null);

            Assert.True(page.Source == database);
            Assert.False(page.Changed);
            Assert.True(page.Validate(true));
            // Store is called only to show that it completes on this state without throwing.
            page.Store();
        }
    }
}
