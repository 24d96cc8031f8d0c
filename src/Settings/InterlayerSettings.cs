using System.Threading;
using Interlayer.Connections;

namespace Interlayer.Settings
{
    /// <summary>
    /// One source to destination pair of a migration job.
    /// </summary>
    public class InterlayerSettings
    {
        public unsafe delegate void AddRecordsFromHistoryTableEventHandler(CFDTableInfo* pTableInfo);

        public unsafe CFDDatabaseInfo* m_pStructureSrc;
        public unsafe CFDDatabaseInfo* m_pStructureDest;
        public unsafe CFDConfigInfo* m_pStructureConfig;
        public MigrationDirectionType m_directType;
        public volatile bool m_bComplite;
        public string m_settingName;
        public bool m_bLoadDestinationStructure;
        public bool m_bSkipQueriesViews;
        public bool m_bUpdateSyncTriggers;
        public InterlayerConnectionInfo m_InterLayerSourceConnectInfo;
        public InterlayerConnectionInfo m_InterLayerDestConnectInfo;

        /// <summary>
        /// Raised in a synchronization for each table whose records come from the history table.
        /// </summary>
        public event AddRecordsFromHistoryTableEventHandler AddRecordsFromHistoryTableHandleEvent;

        /// <summary>
        /// Runs the pair's copy on its own thread, clearing the stop of an earlier run; m_bComplite
        /// is set when the copy ends.
        /// </summary>
        public unsafe void OperationStart(bool bCommandLine)
        {
            m_bComplite = false;
            m_pStructureConfig->m_bStop = 0;
            Thread copyThread = new Thread(() =>
            {
                try
                {
                    CFDCoreCopy.Copy(m_pStructureSrc, m_pStructureDest, m_pStructureConfig, m_bSkipQueriesViews,
                        pTableInfo => AddRecordsFromHistoryTableHandleEvent?.Invoke(pTableInfo));
                }
                finally
                {
                    m_bComplite = true;
                }
            });
            copyThread.IsBackground = true;
            copyThread.Start();
        }

        /// <summary>
        /// Asks the copy to stop before its next table; it still completes.
        /// </summary>
        public unsafe void OperationStop()
        {
            m_pStructureConfig->m_bStop = 1;
        }
    }
}
