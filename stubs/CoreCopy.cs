// Stand-in for the engine's copy of one migration pair (CFDCoreCopy). The engine reads the source
// database and writes the destination; that is not rebuilt here. The stand-in works on the pair's
// structures only: it adds each source table (with its fields) and, unless skipped, each source
// query to the destination structure when the destination holds none of that name.
using Interlayer.Settings;

public unsafe struct CFDCoreCopy
{
    /// <summary>
    /// Copies the pair; stops before the next table once the config is asked to stop. In a
    /// synchronization, historyTable is called for each source table copied.
    /// </summary>
    public static void Copy(CFDDatabaseInfo* pSrc, CFDDatabaseInfo* pDest, CFDConfigInfo* pConfig, bool bSkipQueries,
        InterlayerSettings.AddRecordsFromHistoryTableEventHandler historyTable)
    {
        for (__POSITION* node = pSrc->m_Tables.m_pNextPosition; node != null && pConfig->m_bStop == 0; node = node->m_pNextPosition)
        {
            CFDTableInfo* table = node->m_pData;
            if (Find(&pDest->m_Tables, table) == null)
            {
                CFDTableInfo* copy = CFDObjectInfo.New<CFDTableInfo>(table->m_Object.m_strName.ToString(), pDest->m_Object.m_nDBType);
                for (__POSITION* field = table->m_Fields.m_pNextPosition; field != null; field = field->m_pNextPosition)
                {
                    copy->m_Fields.AddTail(CopyField((CFDFieldInfo*)field->m_pData.m_pValue, pDest->m_Object.m_nDBType));
                }
                pDest->m_Tables.AddTail(copy);
            }
            if (pConfig->m_nProcessType == ProcessType.Synchronization)
            {
                historyTable(table);
            }
        }

        for (__POSITION* node = pSrc->m_Queries.m_pNextPosition; node != null && !bSkipQueries && pConfig->m_bStop == 0; node = node->m_pNextPosition)
        {
            CFDObjectInfo* query = node->m_pData;
            if (Find(&pDest->m_Queries, query) == null)
            {
                pDest->m_Queries.AddTail(CFDObjectInfo.New<CFDQueryInfo>(query->m_strName.ToString(), pDest->m_Object.m_nDBType));
            }
        }
    }

    private static CFDObjectInfo* Find(CPtrList* list, void* pObject)
    {
        string name = ((CFDObjectInfo*)pObject)->m_strName.ToString();
        for (__POSITION* node = list->m_pNextPosition; node != null; node = node->m_pNextPosition)
        {
            CFDObjectInfo* current = node->m_pData;
            if (current->m_strName.ToString() == name)
            {
                return current;
            }
        }
        return null;
    }

    private static CFDFieldInfo* CopyField(CFDFieldInfo* field, DBTypes dbType)
    {
        CFDFieldInfo* copy = CFDObjectInfo.New<CFDFieldInfo>(field->m_Object.m_strName.ToString(), dbType);
        ATL.CString name = copy->m_Object.m_strName;
        *copy = *field;
        copy->m_Object.m_strName = name;
        copy->m_Object.m_nDBType = dbType;
        copy->m_strSQLType = default(ATL.CString);
        copy->m_strSQLType.SetString(field->m_strSQLType.ToString());
        copy->m_strDefault = default(ATL.CString);
        copy->m_strDefault.SetString(field->m_strDefault.ToString());
        return copy;
    }
}
