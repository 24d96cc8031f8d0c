/*
 * Runs a migration made of several settings units and holds a set of such jobs. A job keeps its
 * settings list and job-wide flags, and the flag setters copy each value into every settings
 * entry. OperationStart launches a BackgroundWorker whose DoWork sets each entry's native process
 * type from its direction, attaches the history handler, starts the entry, then waits until all
 * entries report completion; OperationStop stops the entries and asks the worker to cancel. The
 * job and InterlayerJobs each build a native session manager in their constructors, and
 * InterlayerJobs maps database types to product identifiers and renames all its jobs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace Interlayer.Settings
{
    [Serializable]
    public partial class InterlayerMigrationJob : IDisposable
    {
        private string m_nameJob;
        private MigrationSchemaType m_schemaType;
        /// <summary>
        /// Each entry is one settings unit run by the job; the flag setters and UpdateSessionName
        /// push values into every entry present at the time.
        /// </summary>
        private List<InterlayerSettings> m_settingsList;
        private bool m_bLoadDestinationStructure;
        private bool m_bSkipQueriesViews;
        private bool m_bUpdateSyncTriggers;
        private unsafe HistoryTablesList* m_historyTablesList;

        /// <summary>
        /// Fields marked NonSerialized are left out of serialization and come back with default
        /// values: no worker, null native pointers, false flags.
        /// </summary>
        [NonSerialized]
        private InterlayerMigrationJob m_MigrationJob;
        [NonSerialized]
        private BackgroundWorker m_BackWorker;
        [NonSerialized]
        private unsafe CFDCoreCopy* m_pCoreCopy;
        [NonSerialized]
        private bool m_bCommandLine;
        /// <summary>
        /// SettingsLoaded reads and writes this flag; the constructor starts it false.
        /// </summary>
        [NonSerialized]
        private bool m_bSettingsLoaded;

        [NonSerialized]
        public Action<bool> ChangeProcessStatus;

        [NonSerialized]
        protected unsafe CA2MSessionManager* m_SessionManager;

        public List<InterlayerSettings> SettingsList
        {
            get { return m_settingsList; }
            set { m_settingsList = value; }
        }

        /// <summary>
        /// Runs on the worker's thread. The first loop prepares and starts every entry; the second
        /// waits for them.
        /// </summary>
        public void backWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            unsafe
            {
                foreach (var settings in m_settingsList)
                {
                    // Only Convertation and Synchronization change the native process type; any
                    // other direction leaves it as configured.
                    MigrationDirectionType directType = settings.m_directType;
                    if (directType == MigrationDirectionType.Convertation)
                    {
                        // The entry's native configuration receives the process type before the
                        // entry starts.
                        NativeMethods.SetProcessType(settings.m_pStructureConfig, ProcessType.Convertation);
                    }
                    else if (directType == MigrationDirectionType.Synchronization)
                    {
                        NativeMethods.SetProcessType(settings.m_pStructureConfig, ProcessType.Synchronization);
                    }

                    // The handler is removed before it is added, so a job started again records each
                    // table once.
                    settings.AddRecordsFromHistoryTableHandleEvent -= new InterlayerSettings.AddRecordsFromHistoryTableEventHandler(AddRecordsFromHistory);
                    settings.AddRecordsFromHistoryTableHandleEvent += new InterlayerSettings.AddRecordsFromHistoryTableEventHandler(AddRecordsFromHistory);
                    // The command-line flag stored by OperationStart is passed on to each entry.
                    settings.OperationStart(m_bCommandLine);
                }
            }

            // Busy-waits with no sleep, re-checking the whole list each pass until every entry has
            // set m_bComplite; completion, not CancellationPending, ends the loop. With an empty
            // list the first pass finds nothing incomplete and the worker returns at once.
            bool bComplete;
            do
            {
                bComplete = true;
                foreach (var settings in m_settingsList)
                {
                    if (!settings.m_bComplite)
                    {
                        bComplete = false;
                    }
                }
            } while (!bComplete);
        }

        public void OperationStart(bool bCommandLine)
        {
            // An earlier worker is only dropped, not cancelled, before a fresh one is built, so
            // each call starts a new run.
            if (m_BackWorker != null)
            {
                m_BackWorker = null;
            }

            m_bCommandLine = bCommandLine;

            // RunWorkerAsync returns at once; DoWork then runs on a pool thread while the caller
            // continues.
            m_BackWorker = new BackgroundWorker();
            // OperationStop checks this flag before stopping anything.
            m_BackWorker.WorkerSupportsCancellation = true;
            m_BackWorker.DoWork += new DoWorkEventHandler(backWorker_DoWork);
            // backWorker_RunWorkerCompleted is wired here and runs after DoWork returns.
            m_BackWorker.RunWorkerCompleted +=new RunWorkerCompletedEventHandler(backWorker_RunWorkerCompleted);
            m_BackWorker.RunWorkerAsync();
        }

        public void OperationStart()
        {
            OperationStart(false);
        }

        /// <summary>
        /// Needs a prior OperationStart, because m_BackWorker is dereferenced. The entries are
        /// stopped first, then the worker is asked to cancel.
        /// </summary>
        public void OperationStop()
        {
            if (m_BackWorker.WorkerSupportsCancellation)
            {
                 foreach(var item in m_settingsList)
                 {
                     item.OperationStop();
                 }
                 
                 // CancelAsync only sets CancellationPending on the worker; DoWork as written ends
                 // when every entry completes.
                 m_BackWorker.CancelAsync();
            }
        }

        /// <summary>
        /// The field: target applies NonSerialized to the event's backing delegate, so subscribers
        /// are not serialized with the job.
        /// </summary>
        [field: NonSerialized]
        public event CompleteEventHandler CompleteHandleEvent;
        /// <summary>
        /// Checks for subscribers so that raising with none attached does not throw.
        /// </summary>
        protected void raise_CompleteHandleEvent(object sender, EventArgs e)
        {
            if (CompleteHandleEvent != null)
            {
                CompleteHandleEvent(sender, e);
            }
        }

        /// <summary>
        /// Defaults: empty name, no schema type, load the destination structure, skip queries and
        /// views, leave sync triggers alone.
        /// </summary>
        public InterlayerMigrationJob()
        {
            m_nameJob = "";
            m_schemaType = MigrationSchemaType.None;
            m_settingsList = null;
            m_bLoadDestinationStructure = true;
            m_bSkipQueriesViews = true;
            m_bUpdateSyncTriggers = false;
            unsafe
            {
                m_historyTablesList = null;
            }
            m_BackWorker = null;
            m_bSettingsLoaded = false;
            // Replaces the null set above, so SettingsList is an empty list, not null, after
            // construction.
            m_settingsList = new List<InterlayerSettings>();
            unsafe
            {
                // Allocates 84 bytes for the session manager and keeps the instance returned by
                // ConstructSessionManager. The block is freed only if an exception leaves bThrow set; on a
                // null allocation the manager stays null.
                CA2MSessionManager* session = (CA2MSessionManager*)NativeMethods.New(84u);
                bool bThrow = true;
                try
                {
                    if (session != null)
                    {
                        CA2MSessionManager* pInstance = NativeMethods.ConstructSessionManager(session);
                        bThrow = false;
                        m_SessionManager = pInstance;
                    }
                    else
                    {
                        m_SessionManager = null;
                        bThrow = false;
                    }
                }
                finally
                {
                    if (bThrow)
                    {
                        NativeMethods.Delete(session);
                    }
                }
            }
        }

        /// <summary>
        /// Stores the name on the job and copies it into m_settingName of every entry.
        /// </summary>
        public void UpdateSessionName(string name)
        {
            m_nameJob = name;

            foreach (var item in m_settingsList)
            {
                item.m_settingName = m_nameJob;
            }
        }

        /// <summary>
        /// Forwards the status unchanged to the ChangeProcessStatus delegate.
        /// </summary>
        public void SetProcessStatus(bool bStatus)
        {
            ChangeProcessStatus(bStatus);
        }

        public bool SettingsLoaded
        {
            get
            {
                return m_bSettingsLoaded;
            }
            set
            {
                m_bSettingsLoaded = value;
            }
        }

        public bool IsLoadDestinationStructure
        {
            get
            {
                return m_bLoadDestinationStructure;
            }

            // The setter copies the value into every entry held now; entries added later keep
            // their own value. IsSkipQueriesViews and IsUpdateSyncTriggers follow the same rule.
            set
            {
                m_bLoadDestinationStructure = value;
                foreach (var item in m_settingsList)
                {
                    item.m_bLoadDestinationStructure = m_bLoadDestinationStructure;
                }
            }
        }

        public bool IsSkipQueriesViews
        {
            get
            {
                return m_bSkipQueriesViews;
            }

            set
            {
                m_bSkipQueriesViews = value;
                foreach (var item in m_settingsList)
                {
                    item.m_bSkipQueriesViews = m_bSkipQueriesViews;
                }
            }
        }

        public bool IsUpdateSyncTriggers
        {
            get
            {
                return m_bUpdateSyncTriggers;
            }

            set
            {
                m_bUpdateSyncTriggers = value;
                foreach (var item in m_settingsList)
                {
                    item.m_bUpdateSyncTriggers = m_bUpdateSyncTriggers;
                }
            }
        }

        public string NameJob
        {
            get
            {
                return m_nameJob;
            }
            set
            {
                m_nameJob = value;
            }
        }

        public MigrationSchemaType SchemaType
        {
            get
            {
                return m_schemaType;
            }
            set
            {
                m_schemaType = value;
            }
        }

        /// <summary>
        /// Null until OperationStart has run.
        /// </summary>
        public BackgroundWorker BackWorker
        {
            get
            {
                return m_BackWorker;
            }
        }
        
        /// <summary>
        /// CompleteHandleEvent subscribers receive the sender and arguments passed to
        /// raise_CompleteHandleEvent unchanged.
        /// </summary>
        public delegate void CompleteEventHandler(object sender, EventArgs args);

        /// <summary>
        /// Calls Dispose(true) and then suppresses finalization, so no finalizer runs for a
        /// disposed job.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    [Serializable]
    public partial class InterlayerJobs : IDisposable
    {
        /// <summary>
        /// Excluded from serialization, so the jobs are not written out with this object.
        /// </summary>
        [NonSerialized]
        private List<InterlayerMigrationJob> m_jobsList;

        [NonSerialized]
        protected unsafe CA2MSessionManager* m_SessionManager;

        /// <summary>
        /// Read-only: callers change the list's contents, not the list reference.
        /// </summary>
        public List<InterlayerMigrationJob> JobsList
        {
            get { return m_jobsList; }
        }

        /// <summary>
        /// Maps each known database type, dump formats included, to its product identifier; for
        /// example DBTYPE_MSSQLDUMP gives mssqlDump. A type with no case returns
        /// ProductDatabase.none.
        /// </summary>
        public ProductDatabase GetDBCoreType(DBTypes dbtype)
        {
            ProductDatabase type = ProductDatabase.none;

            switch (dbtype)
            {
                case DBTypes.DBTYPE_MYSQL:
                    {
                        type = ProductDatabase.mysql;
                        return type;
                    }
                case DBTypes.DBTYPE_ACCESS:
                    {
                        type = ProductDatabase.access;
                        return type;
                    }
                case DBTypes.DBTYPE_MYSQLDUMP:
                    {
                        type = ProductDatabase.mySQLDump;
                        return type;
                    }
                case DBTypes.DBTYPE_POSTGRESQL:
                    {
                        type = ProductDatabase.postgre;
                        return type;
                    }
                case DBTypes.DBTYPE_POSTGRESQLDUMP:
                    {
                        type = ProductDatabase.postgreSQLDump;
                        return type;
                    }
                case DBTypes.DBTYPE_MSSQL:
                    {
                        type = ProductDatabase.mssql;
                        return type;
                    }
                case DBTypes.DBTYPE_MSSQLDUMP:
                    {
                        type = ProductDatabase.mssqlDump;
                        return type;
                    }
                case DBTypes.DBTYPE_FOXPRO:
                    {
                        type = ProductDatabase.foxpro;
                        return type;
                    }
                case DBTypes.DBTYPE_FOXPRODUMP:
                    {
                        type = ProductDatabase.foxProDump;
                        return type;
                    }
                case DBTypes.DBTYPE_SQLITE:
                    {
                        type = ProductDatabase.sqlite;
                        return type;
                    }
                case DBTypes.DBTYPE_FIREBIRD:
                    {
                        type = ProductDatabase.firebird;
                        return type;
                    }
                case DBTypes.DBTYPE_FIREBIRDDUMP:
                    {
                        type = ProductDatabase.firebirdDump;
                        return type;
                    }
                case DBTypes.DBTYPE_ORACLE:
                    {
                        type = ProductDatabase.oracle;
                        return type;
                    }
                case DBTypes.DBTYPE_ORACLEDUMP:
                    {
                        type = ProductDatabase.oracleDump;
                        return type;
                    }
                case DBTypes.DBTYPE_DB2:
                    {
                        type = ProductDatabase.db2;
                        return type;
                    }
                case DBTypes.DBTYPE_DB2DUMP:
                    {
                        type = ProductDatabase.db2Dump;
                        return type;
                    }
                case DBTypes.DBTYPE_AZURE:
                    {
                        type = ProductDatabase.azure;
                        return type;
                    }

                case DBTypes.DBTYPE_INTERBASE:
                    {
                        type = ProductDatabase.interbase;
                        return type;
                    }
            }

            return type;
        }

        public unsafe InterlayerJobs()
        {
            // Null is replaced at once, so JobsList is an empty list, never null, after
            // construction.
            m_jobsList = null;
            m_jobsList = new List<InterlayerMigrationJob>();

            // Same 84-byte allocation and ConstructSessionManager pattern as the job constructor; the block is
            // freed only on an exception.
            CA2MSessionManager* session = (CA2MSessionManager*)NativeMethods.New(84u);
            bool bThrow = true;

            try
            {
                if (session != null)
                {
                    CA2MSessionManager* pInstance = NativeMethods.ConstructSessionManager(session);
                    m_SessionManager = pInstance;
                    bThrow = false;
                }
                else
                {
                    m_SessionManager = null;
                    bThrow = false;
                }
            }
            finally
            {
                if (bThrow)
                {
                    NativeMethods.Delete(session);
                } 
            }
        }

        /// <summary>
        /// Each job sets the name on itself and on every settings entry it holds.
        /// </summary>
        public void UpdateSessionName(string name)
        {
            foreach (var job in m_jobsList)
            {
                job.UpdateSessionName(name);
            }
        }
       
        public void Serialize(Serializer serializable)
        {
        }

        public void Deserialize(Serializer serializable)
        {
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
