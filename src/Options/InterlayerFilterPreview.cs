/*
 * Holds the connection, table set, table, recordset and filter pointers used to show a filtered
 * preview of one table, starting with all pointers null and an empty table name. Dispose calls
 * Cleanup through Dispose(bool) and then suppresses finalization.
 */
using System;
using System.Runtime.ExceptionServices;

namespace Interlayer.Options
{
    public partial class InterlayerFilterPreview : IDisposable
    {
        private int m_nPosition;
        private bool m_bThreadError;
        private string m_strThreadErrorMessage;
        public unsafe CFDDatabaseConnection* m_pDatabaseConnection;
        public unsafe CFDTableSet* m_pTableSet;
        public unsafe CFDTable* m_pTable;
        public unsafe CFDRecordset* m_pRecordset;
        public unsafe CFDDatabaseConnectionInfo* m_pConnectionInfo;
        public string m_strTableName;
        public unsafe CFDFilterInfo* m_pFilterInfo;

        public unsafe InterlayerFilterPreview()
        {
            m_nPosition = 0;
            m_pDatabaseConnection = null;
            m_pTableSet = null;
            m_pTable = null;
            m_pRecordset = null;
            m_pConnectionInfo = null;
            m_strTableName = "";
            m_pFilterInfo = null;
        }

        /// <summary>
        /// Cleanup runs on both paths.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool e)
        {
            Cleanup();
        }

        /// <summary>
        /// Finalization is suppressed only after Cleanup returns, so a throw from it leaves the
        /// finalizer registered.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);

            System.GC.SuppressFinalize(this);
        }
    }
}
