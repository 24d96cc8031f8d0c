/*
 * Holds the connection details, database structure, connection name and tree node used by the
 * database viewer, starting with null pointers and an empty name. GetDBName ignores its role
 * argument and reads the name from the viewer database, and disposal releases nothing at this
 * level.
 */
using System;
using System.Runtime.ExceptionServices;

namespace Interlayer.Settings
{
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
        /// The viewer database's name for every role; an empty string while none is set.
        /// </summary>
        public string GetDBName(DatabaseOnSettingsRole role)
        {
            return m_pViewDatabase == null ? "" : m_pViewDatabase->m_Object.m_strName.ToString();
        }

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
