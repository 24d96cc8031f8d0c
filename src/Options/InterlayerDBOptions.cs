/*
 * Gives the database options page access to the current database structure. Load stores the
 * element's object as m_pStructureCurrent, and each Get method then reads one flag or number from
 * it, turning nonzero integer flags into true. The Cut methods walk the structure's native linked
 * lists, where each position node holds m_pData and m_pNextPosition, and pass each object to
 * NativeMethods.CutObjectName. The trigger and dual-sync checks instead consult the source and
 * destination connection info in the loaded settings.
 */
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using Interlayer.Settings;

namespace Interlayer.Options
{
    public class InterlayerDBOptions : InterlayerConfigOptions
    {
        private new unsafe CFDFieldTypeMapping* m_pTypeMapping;
        private unsafe CFDDatabaseInfo* m_pStructureCurrent;
        private DBTypes m_iDbTypeDest;
        public List<string> _stringMapList;

        /// <summary>
        /// Also takes the element's object as the current database structure.
        /// </summary>
        public override unsafe bool Load(CILTreeElement pElement, InterlayerSettings settings)
        {
            // The base call needs a non-null settings, and pElement must be non-null too, since
            // its object is read on the next line.
            base.Load(pElement, settings);
            m_pStructureCurrent = (CFDDatabaseInfo*)pElement.m_pObject;
            return true;
        }

        /// <summary>
        /// Every getter dereferences m_pStructureCurrent, so Load must have run with an element
        /// whose object is a database structure.
        /// </summary>
        public unsafe bool GetUseHistoryTableForSync()
        {
            return m_pStructureCurrent->m_bUseHistoryTable != 0;
        }

        public unsafe bool GetBidirectionalSync()
        {
            return m_pStructureCurrent->m_bBidirectional != 0;
        }

        public unsafe bool GetUseTriggersOnlyMaster()
        {
            return m_pStructureCurrent->m_bUseTriggersOnlyMaster != 0;
        }

        public unsafe bool GetModifiedTriggers()
        {
            return m_pStructureCurrent->m_bModifiedTriggers != 0;
        }

        /// <summary>
        /// Runs CutObjectName on every table, then on each table's fields, indexes and foreign keys, and
        /// finally on all queries; it does nothing while no element is loaded.
        /// </summary>
        public unsafe void CutAllName()
        {
            if (m_pElement != null)
            {
                // The tables loop and the queries loop below both start from this one structure.
                CFDDatabaseInfo* pStructureCurrent = m_pStructureCurrent;

                __POSITION* tableNext = pStructureCurrent->m_Tables.m_pNextPosition;

                if (tableNext != null)
                {
                    do
                    {
                        CFDTableInfo* tableData = tableNext->m_pData;

                        NativeMethods.CutObjectName((CFDObjectInfo*)tableData);

                        // The next table is taken here, but the field, index and foreign key loops
                        // use the saved tableData, so advancing early does not affect them.
                        tableNext = tableNext->m_pNextPosition;

                        __POSITION* fieldNext = tableData->m_Fields.m_pNextPosition;

                        if (fieldNext != null)
                        {
                            do
                            {
                                NativeMethods.CutObjectName(fieldNext->m_pData);

                                fieldNext = fieldNext->m_pNextPosition;
                            }
                            while (fieldNext != null);
                        }

                        __POSITION* indexNext = tableData->m_Indexes.m_pNextPosition;

                        if (indexNext != null)
                        {
                            do
                            {
                                NativeMethods.CutObjectName(indexNext->m_pData);

                                indexNext = indexNext->m_pNextPosition;
                            }
                            while (indexNext != null);
                        }

                        __POSITION* forKeyNext = tableData->m_ForignKeys.m_pNextPosition;

                        if (forKeyNext != null)
                        {
                            do
                            {
                                NativeMethods.CutObjectName(forKeyNext->m_pData);

                                forKeyNext = forKeyNext->m_pNextPosition;
                            }
                            while (forKeyNext != null);
                        }
                    }
                    while (tableNext != null);
                }

                // Queries are handled after all tables; with an empty table list this is the only
                // loop that runs.
                __POSITION* queriesNext = pStructureCurrent->m_Queries.m_pNextPosition;

                if (queriesNext != null)
                {
                    do
                    {
                        NativeMethods.CutObjectName(queriesNext->m_pData);

                        queriesNext = queriesNext->m_pNextPosition;
                    }
                    while (queriesNext != null);
                }
            }
        }

        /// <summary>
        /// Does only the query part of CutAllName; it also needs a loaded element and does nothing
        /// without one.
        /// </summary>
        public unsafe void CutQuerisName()
        {
            if (m_pElement != null)
            {
                CFDDatabaseInfo* pStructureCurrent = m_pStructureCurrent;

                __POSITION* queriesNext = pStructureCurrent->m_Queries.m_pNextPosition;

                if (queriesNext != null)
                {
                    do
                    {
                        NativeMethods.CutObjectName(queriesNext->m_pData);

                        queriesNext = queriesNext->m_pNextPosition;
                    }
                    while (queriesNext != null);
                }
            }
        }

        public unsafe void CutNames(CFDObjectInfo* pObjectInfo)
        {
            NativeMethods.CutObjectName(pObjectInfo);
        }

        /// <summary>
        /// True only when both the source and the destination connection info report triggers;
        /// m_settings must have been set by Load. Because this uses new rather than override, a
        /// call through an InterlayerConfigOptions reference still gets the base result.
        /// </summary>
        public new bool IsSchemaHaveTriggers()
        {
            return m_settings.m_InterLayerSourceConnectInfo.GetHaveTriggers()
                && m_settings.m_InterLayerDestConnectInfo.GetHaveTriggers();
        }

        /// <summary>
        /// Same rule for bidirectional support: both sides must report it.
        /// </summary>
        public new bool IsSchemaHaveDualSync()
        {
            return m_settings.m_InterLayerSourceConnectInfo.GetHaveBidirectional()
                && m_settings.m_InterLayerDestConnectInfo.GetHaveBidirectional();
        }

        public unsafe bool GetOverwriteDatabase()
        {
            return m_pStructureCurrent->m_bOwerwriteExists != 0;
        }

        public unsafe bool GetCloseAllConnections()
        {
            return m_pStructureCurrent->m_bCloseAllConnections != 0;
        }

        public unsafe bool GetBulk()
        {
            return m_pStructureCurrent->m_bBulkInsert != 0;
        }

        public unsafe bool GetQuant()
        {
            return m_pStructureCurrent->m_bQuant != 0;
        }

        /// <summary>
        /// Returned unchanged; no range check is made here.
        /// </summary>
        public unsafe int GetMaxQuant()
        {
            return m_pStructureCurrent->m_nMaxQuant;
        }

        /// <summary>
        /// The raw short from the structure, passed on without conversion.
        /// </summary>
        public unsafe short GetCaseState()
        {
            return m_pStructureCurrent->m_nCaseState;
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool e)
        {
            base.Dispose(e);
        }
    }
}
