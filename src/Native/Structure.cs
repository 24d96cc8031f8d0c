using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Interlayer.Tests")]

/// <summary>
/// A list node: the next node at byte 0 and the node's data at byte 8.
/// </summary>
public unsafe struct __POSITION
{
    public __POSITION* m_pNextPosition;
    public __POSITION_DATA m_pData;
}

/// <summary>
/// A node's data: one pointer, read as the type of object the list holds.
/// </summary>
public unsafe struct __POSITION_DATA
{
    public void* m_pValue;

    public static implicit operator CFDObjectInfo*(__POSITION_DATA data) => (CFDObjectInfo*)data.m_pValue;
    public static implicit operator CFDTableInfo*(__POSITION_DATA data) => (CFDTableInfo*)data.m_pValue;
    public static implicit operator CFDFilterItemInfo*(__POSITION_DATA data) => (CFDFilterItemInfo*)data.m_pValue;
}

/// <summary>
/// The engine's list of pointers: its head node at byte 4, its tail and its node count.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 24)]
public unsafe struct CPtrList
{
    [FieldOffset(4)]
    public __POSITION* m_pNextPosition;
    [FieldOffset(12)]
    public __POSITION* m_pTail;
    [FieldOffset(20)]
    public int m_nCount;

    /// <summary>
    /// A node as Module1's list helpers see it.
    /// </summary>
    public struct CNode { }

    public __POSITION* AddTail(void* data)
    {
        __POSITION* node = (__POSITION*)NativeMethods.New((uint)sizeof(__POSITION));
        node->m_pData.m_pValue = data;
        if (m_pTail != null)
        {
            m_pTail->m_pNextPosition = node;
        }
        else
        {
            m_pNextPosition = node;
        }
        m_pTail = node;
        m_nCount++;
        return node;
    }

    /// <summary>
    /// Unlinks a node and frees it; the data it points to is left to the caller.
    /// </summary>
    public void RemoveAt(__POSITION* node)
    {
        __POSITION* previous = null;
        for (__POSITION* current = m_pNextPosition; current != null; previous = current, current = current->m_pNextPosition)
        {
            if (current == node)
            {
                if (previous != null)
                {
                    previous->m_pNextPosition = node->m_pNextPosition;
                }
                else
                {
                    m_pNextPosition = node->m_pNextPosition;
                }
                if (m_pTail == node)
                {
                    m_pTail = previous;
                }
                m_nCount--;
                NativeMethods.Delete(node);
                return;
            }
        }
    }

    public void RemoveAll()
    {
        while (m_pNextPosition != null)
        {
            RemoveAt(m_pNextPosition);
        }
    }
}

/// <summary>
/// What every object of the structure begins with: its name and the engine code of its database.
/// </summary>
public unsafe struct CFDObjectInfo
{
    public ATL.CString m_strName;
    public DBTypes m_nDBType;

    /// <summary>
    /// A new object of type T (one of the structs that begin with a CFDObjectInfo).
    /// </summary>
    public static T* New<T>(string name, DBTypes dbType) where T : unmanaged
    {
        T* result = (T*)NativeMethods.New((uint)sizeof(T));
        CFDObjectInfo* info = (CFDObjectInfo*)result;
        info->m_strName.SetString(name);
        info->m_nDBType = dbType;
        return result;
    }
}

public unsafe struct CFDDatabaseInfo
{
    public CFDObjectInfo m_Object;
    public CPtrList m_Tables;
    public CPtrList m_Queries;
    /// <summary>
    /// The head of the tables list, under the name the tables page reads.
    /// </summary>
    public __POSITION* m_TablesListConDst_pos => m_Tables.m_pNextPosition;
    public int m_bUseHistoryTable;
    public int m_bBidirectional;
    public int m_bUseTriggersOnlyMaster;
    public int m_bModifiedTriggers;
    public int m_bOwerwriteExists;
    public int m_bCloseAllConnections;
    public int m_bBulkInsert;
    public int m_bQuant;
    public int m_nMaxQuant;
    public short m_nCaseState;
}

public unsafe struct CFDTableInfo
{
    public CFDObjectInfo m_Object;
    public CPtrList m_Fields;
    public CPtrList m_Indexes;
    public CPtrList m_ForignKeys;

    public int IndexesCount => m_Indexes.m_nCount;

    public int ForeignKeysCount => m_ForignKeys.m_nCount;
}

public unsafe struct CFDFieldInfo
{
    public CFDObjectInfo m_Object;
    public ATL.CString m_strSQLType;
    public ATL.CString m_strDefault;
    public DataTypes m_nType;
    public DataTypesCategories m_nCategory;
    public int m_nLength;
    public int m_nScale;
    public bool m_bHaveLength;
    public bool m_bNeedLength;
    public bool m_bHaveScale;
    public bool m_bHaveDefault;
    public bool m_bNullable;
    public bool m_bUnsigned;
    public bool m_bAutoIncrement;
}

public struct CFDIndexInfo
{
    public CFDObjectInfo m_Object;
}

public struct CFDForeignKeyInfo
{
    public CFDObjectInfo m_Object;
}

public struct CFDQueryInfo
{
    public CFDObjectInfo m_Object;
}

/// <summary>
/// The engine's type mapping of a pair; the pages only hand it on.
/// </summary>
public struct CFDFieldTypeMapping
{
}

/// <summary>
/// One source type mapped to the destination: the source length and the destination's least and
/// best lengths (-1: the default length).
/// </summary>
public struct _FIELDTYPESMAP
{
    public int m_nLengthSrc;
    public int m_nLengthDest_Min;
    public int m_nLengthDest_Best;
}

internal static unsafe partial class NativeMethods
{
    /// <summary>
    /// Shortens the object's name to the longest identifier that its engine accepts; an engine with
    /// no limit here keeps the name.
    /// </summary>
    public static void CutObjectName(CFDObjectInfo* pObjectInfo)
    {
        int limit;
        switch (pObjectInfo->m_nDBType)
        {
            case DBTypes.dbtMyODBC:
            case DBTypes.dbtMySQLDump:
            case DBTypes.dbtAccess: limit = 64; break;
            case DBTypes.dbtPostgre:
            case DBTypes.dbtPostgreSQLDump: limit = 63; break;
            case DBTypes.dbtOracle:
            case DBTypes.dbtOracleDump: limit = 30; break;
            case DBTypes.dbtMSSQL:
            case DBTypes.dbtAzure:
            case DBTypes.dbtSQLServerDump:
            case DBTypes.dbtDB2:
            case DBTypes.dbtDB2Dump: limit = 128; break;
            case DBTypes.dbtFirebird:
            case DBTypes.dbtFirebirdDump:
            case DBTypes.dbtInterbase: limit = 31; break;
            default: return;
        }
        string name = pObjectInfo->m_strName.ToString();
        if (name.Length > limit)
        {
            pObjectInfo->m_strName.SetString(name.Substring(0, limit));
        }
    }
}
