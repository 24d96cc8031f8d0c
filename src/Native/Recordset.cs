/// <summary>
/// The engine's open result: its table's name, its fields and its rows of values (row by row,
/// a value per field). The engine fills it; the library reads it and releases it.
/// </summary>
public unsafe struct CFDRecordset
{
    public ATL.CString m_strTableName;
    public int m_nFieldCount;
    public int m_nRowCount;
    public CFDFieldInfo** m_pFields;
    public CFDVariant** m_pValues;

    /// <summary>
    /// An empty result of the given shape, as the engine opens it.
    /// </summary>
    public static CFDRecordset* New(string tableName, int fieldCount, int rowCount)
    {
        CFDRecordset* recordset = (CFDRecordset*)NativeMethods.New((uint)sizeof(CFDRecordset));
        recordset->m_strTableName.SetString(tableName);
        recordset->m_nFieldCount = fieldCount;
        recordset->m_nRowCount = rowCount;
        recordset->m_pFields = (CFDFieldInfo**)NativeMethods.New((uint)(sizeof(CFDFieldInfo*) * fieldCount));
        recordset->m_pValues = (CFDVariant**)NativeMethods.New((uint)(sizeof(CFDVariant*) * fieldCount * rowCount));
        return recordset;
    }

    public CFDFieldInfo* GetField(int column) => m_pFields[column];

    public void SetField(int column, CFDFieldInfo* pField) => m_pFields[column] = pField;

    public CFDVariant* GetValue(int row, int column) => m_pValues[row * m_nFieldCount + column];

    public void SetValue(int row, int column, CFDVariant* pValue) => m_pValues[row * m_nFieldCount + column] = pValue;

    /// <summary>
    /// Frees the result with its fields and values.
    /// </summary>
    public static void Release(CFDRecordset* pRecordset)
    {
        for (int i = 0; i < pRecordset->m_nFieldCount * pRecordset->m_nRowCount; i++)
        {
            if (pRecordset->m_pValues[i] != null)
            {
                CFDVariant.Release(pRecordset->m_pValues[i]);
                NativeMethods.Delete(pRecordset->m_pValues[i]);
            }
        }
        for (int i = 0; i < pRecordset->m_nFieldCount; i++)
        {
            CFDFieldInfo* field = pRecordset->m_pFields[i];
            field->m_Object.m_strName.Empty();
            field->m_strSQLType.Empty();
            field->m_strDefault.Empty();
            NativeMethods.Delete(field);
        }
        NativeMethods.Delete(pRecordset->m_pValues);
        NativeMethods.Delete(pRecordset->m_pFields);
        pRecordset->m_strTableName.Empty();
        NativeMethods.Delete(pRecordset);
    }
}

/// <summary>
/// The engine's open connection to a database.
/// </summary>
public struct CFDDatabaseConnection
{
}

/// <summary>
/// The engine's set of open tables.
/// </summary>
public struct CFDTableSet
{
}

/// <summary>
/// The engine's open table.
/// </summary>
public struct CFDTable
{
}
