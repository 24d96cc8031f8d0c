/*
 * Signals the job's subscribers when the background worker ends, and gathers in a native list the
 * tables whose records a synchronization takes from the history table. Dispose releases managed
 * members only when disposing, while native memory is freed on both paths. The jobs collection
 * disposes each of its jobs, then its own session manager.
 */
using System;
using System.ComponentModel;

namespace Interlayer.Settings
{
    public partial class InterlayerMigrationJob
    {
        /// <summary>
        /// Every pair is complete: tells the subscribers that the job ended.
        /// </summary>
        public void backWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            raise_CompleteHandleEvent(this, EventArgs.Empty);
        }

        /// <summary>
        /// Records a table whose records a synchronization takes from the history table.
        /// </summary>
        public unsafe void AddRecordsFromHistory(CFDTableInfo* pTableInfo)
        {
            // Locking m_settingsList makes concurrent callers create the list once and append one
            // at a time.
            lock (m_settingsList)
            {
                if (m_historyTablesList == null)
                {
                    // The list is allocated raw on the native heap, with no constructor run, and
                    // lives until Dispose.
                    m_historyTablesList = (HistoryTablesList*)NativeMethods.New((uint)sizeof(HistoryTablesList));
                }
                m_historyTablesList->m_Tables.AddTail(pTableInfo);
            }
        }

        protected virtual unsafe void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_BackWorker?.Dispose();
                m_BackWorker = null;
                m_settingsList.Clear();
            }
            // This sits outside the disposing check, so the native list is freed on both paths.
            if (m_historyTablesList != null)
            {
                // The entries are removed before the list's own memory is deleted.
                m_historyTablesList->m_Tables.RemoveAll();
                NativeMethods.Delete(m_historyTablesList);
                m_historyTablesList = null;
            }
            NativeMethods.Delete(m_SessionManager);
            m_SessionManager = null;
        }
    }

    public partial class InterlayerJobs
    {
        protected virtual unsafe void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Each job frees its own history list and session manager before the list is
                // cleared.
                foreach (InterlayerMigrationJob job in m_jobsList)
                {
                    job.Dispose();
                }
                m_jobsList.Clear();
            }
            NativeMethods.Delete(m_SessionManager);
            m_SessionManager = null;
        }
    }
}
