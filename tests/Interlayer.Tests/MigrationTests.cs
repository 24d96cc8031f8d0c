/*
 * Tests the migration job: a list of settings pairs, each joining a source and a destination
 * database structure, which the job processes on a background worker until it raises
 * CompleteHandleEvent. Database builds an in-memory structure, Pair wraps two structures with a
 * direction and a config block, and Names walks a native list from its first node. RunToCompletion
 * starts a job and blocks until it completes, so results are read only after the worker ends. The
 * tests cover conversion and synchronization copying, skipping queries, restarting after a stop,
 * history kept across runs, passing names and options down to pairs, and disposal.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;
using Interlayer.Settings;
using Xunit;

namespace Interlayer.Tests
{
    public unsafe class MigrationTests
    {
        /// <summary>
        /// Each table gets one numeric field, named after the table plus _id, with the database's
        /// engine type. An empty tables list gives the empty structure that destinations start
        /// from.
        /// </summary>
        private static CFDDatabaseInfo* Database(DBTypes dbType, params string[] tables)
        {
            CFDDatabaseInfo* database = CFDObjectInfo.New<CFDDatabaseInfo>("db", dbType);
            foreach (string name in tables)
            {
                CFDTableInfo* table = CFDObjectInfo.New<CFDTableInfo>(name, dbType);
                table->m_Fields.AddTail(Native.Field(name + "_id", DataTypes.fdNumeric, dbType));
                database->m_Tables.AddTail(table);
            }
            return database;
        }

        private static InterlayerSettings Pair(MigrationDirectionType direction, CFDDatabaseInfo* source, CFDDatabaseInfo* destination)
        {
            // The config block is raw native memory of the struct's size; the job writes
            // m_nProcessType into it, as the first test checks.
            return new InterlayerSettings
            {
                m_directType = direction,
                m_pStructureSrc = source,
                m_pStructureDest = destination,
                m_pStructureConfig = (CFDConfigInfo*)NativeMethods.New((uint)sizeof(CFDConfigInfo)),
            };
        }

        private static string[] Names(CPtrList* list)
        {
            var names = new System.Collections.Generic.List<string>();
            // A null next pointer ends the walk, so an empty list yields an empty array. Each
            // node's data is read as the common object header to get its name.
            for (__POSITION* node = list->m_pNextPosition; node != null; node = node->m_pNextPosition)
            {
                names.Add(((CFDObjectInfo*)node->m_pData.m_pValue)->m_strName.ToString());
            }
            return names.ToArray();
        }

        private static void RunToCompletion(InterlayerMigrationJob job)
        {
            ManualResetEvent complete = new ManualResetEvent(false);
            object sender = null;
            // The handler is attached before the start so a fast run cannot complete unobserved.
            // The sender is captured to check that the job raises the event with itself as sender.
            job.CompleteHandleEvent += (s, args) => { sender = s; complete.Set(); };
            job.OperationStart(true);
            // WaitOne returns false after ten seconds, which fails the test instead of letting it
            // hang.
            Assert.True(complete.WaitOne(10000));
            Assert.Same(job, sender);
        }

        /// <summary>
        /// The names of the tables in the job's history list, read through IL since Mono's
        /// reflection can't unbox a pointer field.
        /// </summary>
        private static string[] History(InterlayerMigrationJob job)
        {
            // The final true skips visibility checks so the IL may load the private field. The
            // pointer comes back as IntPtr because Invoke returns an object.
            DynamicMethod read = new DynamicMethod("history", typeof(IntPtr), new[] { typeof(InterlayerMigrationJob) }, typeof(MigrationTests).Module, true);
            ILGenerator il = read.GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldfld, typeof(InterlayerMigrationJob).GetField("m_historyTablesList", BindingFlags.NonPublic | BindingFlags.Instance));
            il.Emit(OpCodes.Ret);
            HistoryTablesList* list = (HistoryTablesList*)(IntPtr)read.Invoke(null, new object[] { job });
            // A job with no history list yet reads as having no tables.
            return list == null ? new string[0] : Names(&list->m_Tables);
        }

        [Fact]
        public void RunsAJobOfTwoPairsToItsEnd()
        {
            // The conversion destination starts empty, while the sync destination already holds
            // orders, so the sync run has to add items alongside it.
            CFDDatabaseInfo* convertDest = Database(DBTypes.dbtOracle);
            CFDDatabaseInfo* syncDest = Database(DBTypes.dbtPostgre, "orders");
            InterlayerSettings convert = Pair(MigrationDirectionType.Convertation, Database(DBTypes.dbtMyODBC, "orders", "customers"), convertDest);
            InterlayerSettings sync = Pair(MigrationDirectionType.Synchronization, Database(DBTypes.dbtMyODBC, "orders", "items"), syncDest);
            int historyEvents = 0;
            // The count uses Interlocked because the event is raised on the worker thread.
            sync.AddRecordsFromHistoryTableHandleEvent += table => Interlocked.Increment(ref historyEvents);
            InterlayerMigrationJob job = new InterlayerMigrationJob();
            job.SettingsList.Add(convert);
            job.SettingsList.Add(sync);

            RunToCompletion(job);

            Assert.True(convert.m_bComplite && sync.m_bComplite);
            Assert.Equal(ProcessType.Convertation, convert.m_pStructureConfig->m_nProcessType);
            Assert.Equal(ProcessType.Synchronization, sync.m_pStructureConfig->m_nProcessType);
            // Copied tables arrive in source order.
            Assert.Equal(new[] { "orders", "customers" }, Names(&convertDest->m_Tables));
            CFDTableInfo* copied = convertDest->m_Tables.m_pNextPosition->m_pData;
            // The copied table takes the destination's engine type and brings its field along.
            Assert.Equal(DBTypes.dbtOracle, copied->m_Object.m_nDBType);
            Assert.Equal(new[] { "orders_id" }, Names(&copied->m_Fields));
            // The existing orders table stays single and items is appended after it.
            Assert.Equal(new[] { "orders", "items" }, Names(&syncDest->m_Tables));
            // Only the sync pair has a handler, so this counts its two source tables. The job's
            // history also holds two, so the conversion pair added none.
            Assert.Equal(2, historyEvents);
            Assert.Equal(2, History(job).Length);
        }

        [Fact]
        public void QueriesAreCopiedUnlessSkipped()
        {
            CFDDatabaseInfo* source = Database(DBTypes.dbtMyODBC);
            source->m_Queries.AddTail(CFDObjectInfo.New<CFDQueryInfo>("report", DBTypes.dbtMyODBC));
            CFDDatabaseInfo* skipped = Database(DBTypes.dbtMSSQL);
            CFDDatabaseInfo* copied = Database(DBTypes.dbtMSSQL);
            // The same source feeds both jobs; only IsSkipQueriesViews differs between them.
            InterlayerMigrationJob job = new InterlayerMigrationJob();
            job.SettingsList.Add(Pair(MigrationDirectionType.Convertation, source, skipped));
            // The option is set after the pair is added, so the job must pass it on to pairs
            // already in its list.
            job.IsSkipQueriesViews = true;
            RunToCompletion(job);

            InterlayerMigrationJob second = new InterlayerMigrationJob();
            second.SettingsList.Add(Pair(MigrationDirectionType.Convertation, source, copied));
            second.IsSkipQueriesViews = false;
            RunToCompletion(second);

            Assert.Empty(Names(&skipped->m_Queries));
            Assert.Equal(new[] { "report" }, Names(&copied->m_Queries));
        }

        [Fact]
        public void AStoppedJobStartedAgainCopiesEveryTable()
        {
            // A large table count gives the stop, issued right after the start, a run to
            // interrupt. The restart must still leave exactly all of them in the destination.
            string[] names = new string[3000];
            for (int i = 0; i < names.Length; i++)
            {
                names[i] = "t" + i;
            }
            CFDDatabaseInfo* destination = Database(DBTypes.dbtOracle);
            InterlayerMigrationJob job = new InterlayerMigrationJob();
            job.SettingsList.Add(Pair(MigrationDirectionType.Convertation, Database(DBTypes.dbtMyODBC, names), destination));
            ManualResetEvent stopped = new ManualResetEvent(false);
            // This handler stays attached and fires on the second run too, where it only sets an
            // event nobody waits on.
            job.CompleteHandleEvent += (s, args) => stopped.Set();
            job.OperationStart(true);
            // A stop still raises CompleteHandleEvent, which the wait below relies on.
            job.OperationStop();
            Assert.True(stopped.WaitOne(10000));

            RunToCompletion(job);

            // A count of exactly 3000 shows that tables copied before the stop were not added a
            // second time.
            Assert.Equal(3000, destination->m_Tables.m_nCount);
        }

        [Fact]
        public void AJobRunTwiceRecordsEachTableOnceARun()
        {
            InterlayerMigrationJob job = new InterlayerMigrationJob();
            job.SettingsList.Add(Pair(MigrationDirectionType.Synchronization, Database(DBTypes.dbtMyODBC, "readings", "devices"), Database(DBTypes.dbtPostgre)));

            // Both runs append to one history list rather than starting fresh, so each run adds
            // each table once, in source order.
            RunToCompletion(job);
            RunToCompletion(job);

            Assert.Equal(new[] { "readings", "devices", "readings", "devices" }, History(job));
        }

        [Fact]
        public void JobsAndTheViewerTellTheirNames()
        {
            InterlayerJobs jobs = new InterlayerJobs();
            InterlayerMigrationJob job = new InterlayerMigrationJob();
            InterlayerSettings pair = new InterlayerSettings();
            job.SettingsList.Add(pair);
            jobs.JobsList.Add(job);
            InterlayerViewerSettings viewer = new InterlayerViewerSettings();

            // Renaming the job collection reaches every job and every pair inside it.
            jobs.UpdateSessionName("quarterly");

            Assert.Equal("quarterly", job.NameJob);
            Assert.Equal("quarterly", pair.m_settingName);
            // With no view database set, the viewer returns an empty name.
            Assert.Equal("", viewer.GetDBName(DatabaseOnSettingsRole.dbroleNone));
            viewer.m_pViewDatabase = CFDObjectInfo.New<CFDDatabaseInfo>("ledger", DBTypes.dbtPostgre);
            Assert.Equal("ledger", viewer.GetDBName(DatabaseOnSettingsRole.dbroleNone));
        }

        [Fact]
        public void NamesAndOptionsReachEveryPair()
        {
            InterlayerMigrationJob job = new InterlayerMigrationJob();
            InterlayerSettings pair = new InterlayerSettings();
            job.SettingsList.Add(pair);
            bool status = false;
            // ChangeProcessStatus is the delegate that SetProcessStatus invokes.
            job.ChangeProcessStatus = value => status = value;

            // Each of these setters copies its value into every pair already in SettingsList.
            job.UpdateSessionName("nightly");
            job.IsLoadDestinationStructure = false;
            job.IsSkipQueriesViews = false;
            job.IsUpdateSyncTriggers = true;
            job.SetProcessStatus(true);

            Assert.Equal("nightly", pair.m_settingName);
            Assert.False(pair.m_bLoadDestinationStructure);
            Assert.False(pair.m_bSkipQueriesViews);
            Assert.True(pair.m_bUpdateSyncTriggers);
            Assert.True(status);
        }

        [Fact]
        public void DisposeReleasesTheJobsAndWhatTheyHold()
        {
            InterlayerJobs jobs = new InterlayerJobs();
            InterlayerMigrationJob job = new InterlayerMigrationJob();
            job.SettingsList.Add(Pair(MigrationDirectionType.Synchronization, Database(DBTypes.dbtMyODBC, "orders"), Database(DBTypes.dbtPostgre)));
            jobs.JobsList.Add(job);
            RunToCompletion(job);
            Assert.Single(History(job));

            // Dispose empties the job list and, through each job, clears its worker, its settings
            // and its history.
            jobs.Dispose();

            Assert.Empty(jobs.JobsList);
            Assert.Null(job.BackWorker);
            Assert.Empty(job.SettingsList);
            Assert.Empty(History(job));
            // GetDBCoreType still answers after Dispose, mapping the dump engine type to its core
            // product value.
            Assert.Equal(ProductDatabase.db2Dump, jobs.GetDBCoreType(DBTypes.DBTYPE_DB2DUMP));
        }
    }
}
