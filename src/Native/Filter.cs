using System.Runtime.InteropServices;

/// <summary>
/// A table's filter: its items (CFDFilterItemInfo*) in a list at byte 4.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 28)]
public unsafe struct CFDFilterInfo
{
    [FieldOffset(4)]
    public CPtrList m_Items;
}

/// <summary>
/// One condition of a filter: the field, how it compares, how it joins the condition before it,
/// and the value.
/// </summary>
public unsafe struct CFDFilterItemInfo
{
    public ATL.CString m_strFieldName;
    public CFDFieldInfo* m_pFieldInfo;
    public FilterCondition m_nCondition;
    public FilterConditionAdd m_nConditionAdd;
    public CFDVariant m_Value;
}

internal partial class Module1
{
    unsafe internal static ATL.CString* FilterItemGetFieldName(CFDFilterItemInfo* pItem) => &pItem->m_strFieldName;

    unsafe internal static CFDFieldInfo* FilterItemGetFieldInfo(CFDFilterItemInfo* pItem) => pItem->m_pFieldInfo;

    unsafe internal static FilterCondition FilterItemGetCondition(CFDFilterItemInfo* pItem) => pItem->m_nCondition;

    unsafe internal static FilterConditionAdd FilterItemGetConditionAdd(CFDFilterItemInfo* pItem) => pItem->m_nConditionAdd;

    unsafe internal static CFDVariant* FilterItemGetValue(CFDFilterItemInfo* pItem) => &pItem->m_Value;

    /// <summary>
    /// Releases an item's data; the item itself is left to its owner.
    /// </summary>
    unsafe internal static void FilterItemInfoDestroy(CFDFilterItemInfo* pItem)
    {
        pItem->m_strFieldName.Empty();
        CFDVariant.Release(&pItem->m_Value);
    }

    /// <summary>
    /// Releases every item of a filter and empties its list.
    /// </summary>
    unsafe internal static void FilterInfoRemoveAll(CFDFilterInfo* pFilter)
    {
        for (__POSITION* node = pFilter->m_Items.m_pNextPosition; node != null; node = node->m_pNextPosition)
        {
            CFDFilterItemInfo* item = node->m_pData;
            FilterItemInfoDestroy(item);
            NativeMethods.Delete(item);
        }
        pFilter->m_Items.RemoveAll();
    }

    /// <summary>
    /// Unlinks a node from an item list; the list's count follows.
    /// </summary>
    unsafe internal static void ItemListRemoveAt(CPtrList* pList, __POSITION* pNode) => pList->RemoveAt(pNode);
}
