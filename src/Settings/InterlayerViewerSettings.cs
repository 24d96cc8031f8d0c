using System;
using System.Runtime.ExceptionServices;

namespace Interlayer.Settings
{
    /// <summary>
    /// Connection and database pointers for the viewer; both start null and are not freed here.
    /// </summary>
    public unsafe class InterlayerViewerSettings : IDisposable
    {
        public CFDDatabaseConnectionInfo* m_pViewConnectionInfo;
        public CFDDatabaseInfo* m_pViewDatabase;
        public string m_ViewConnectionName;
        public CILTreeElement nodeViewElement;

        public InterlayerViewerSettings()
        {
            m_pViewConnectionInfo = null;
            m_pViewDatabase = null;
            m_ViewConnectionName = "";
        }

        /// <summary>
        /// Returns an empty string for every role.
        /// </summary>
        public string GetDBName(DatabaseOnSettingsRole role)
        {
            return "";
        }

        /// <summary>
        /// No cleanup here; the pointers are left to their owner.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool bDisposing)
        {
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
