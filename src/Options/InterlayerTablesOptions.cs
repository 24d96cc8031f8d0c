/*
 * Option page for tables. Load keeps the database structure carried by the tree element, the
 * properties report counts of the current table or whether a database is attached, and
 * CutTablesNames walks that database's destination tables list, shortening each table's name in
 * native code.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Interlayer.Settings;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using System.Collections;

namespace Interlayer.Options
{
    public class InterlayerTablesOptions : InterlayerConfigOptions
    {
        protected unsafe CFDTableInfo* m_pCurrentTableInfo;
        protected unsafe CFDDatabaseInfo* m_pDatabaseInfo;
        protected IEnumerator _tablesEnumerator;

        /// <summary>
        /// Also takes the element's object as the database structure whose tables are shown.
        /// </summary>
        public override unsafe bool Load(CILTreeElement pElement, InterlayerSettings settings)
        {
            // The base result is ignored and true is returned; pElement must be non-null because
            // its object is read next.
            base.Load(pElement, settings);
            m_pDatabaseInfo = (CFDDatabaseInfo*)pElement.m_pObject;
            return true;
        }

        public int IndexesCount
        {
            get
            {
                unsafe
                {
                    // Reads through m_pCurrentTableInfo, which must point at a table;
                    // ForeignKeysCount has the same need.
                    return m_pCurrentTableInfo->IndexesCount;
                }
            }
        }

        public int ForeignKeysCount
        {
            get
            {
                unsafe
                {
                    return m_pCurrentTableInfo->ForeignKeysCount;
                }
            }
        }

        public bool DatabaseInfo
        {
            get
            {
                bool result;
                unsafe
                {
                    result = (m_pDatabaseInfo != null);
                }

                return result;
            }
        }

        public void CutTablesNames()
        {
            unsafe
            {
                // Requires a database from Load, since m_pDatabaseInfo is dereferenced; an empty
                // list leaves pos null and nothing is done.
                __POSITION* pos = m_pDatabaseInfo->m_TablesListConDst_pos;

                if (pos != null)
                {
                    do
                    {
                        var oldpos = pos;
                        // The next link is taken before the current table's data is handed to
                        // native code.
                        pos = pos->m_pNextPosition;

                        NativeMethods.CutObjectName((CFDObjectInfo*)oldpos->m_pData);
                    } while (pos != null);
                }
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool bDisposing)
        {
            if (bDisposing)
            {
                try
                {
                }
                finally
                {
                    base.Dispose(true);
                }

                return;
            }

            base.Dispose(false);
        }
    }
}
