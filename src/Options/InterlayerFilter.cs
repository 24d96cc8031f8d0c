/*
 * Builds and edits a row filter for one table. The filter lives in native memory as a linked list
 * of items. LoadFilter walks it to fill a ListView and GetFilterList walks it to build FilterItem
 * objects, and each keeps the list node's address in an Item tag. RemoveCondition uses that tag to
 * free the native item and unlink its node, then rebuilds the preview query. The small Item
 * classes pair display text with a pointer or a condition value, so combo boxes and lists can
 * carry both.
 */
using System;
using Interlayer.Settings;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;

namespace Interlayer.Options
{
    /// <summary>
    /// Pairs a display name with an untyped pointer. The filter code stores list nodes or field
    /// info pointers in it, and Item never frees them.
    /// </summary>
    public class Item
    {
        private string _name;
        private unsafe void* _tag;

        public string Name
        {
            get
            {
                return _name;
            }
        }

        public unsafe void* Tag
        {
            get
            {
                return _tag;
            }
        }

        public unsafe Item(string sInName, void* inTag)
        {
            _name = sInName;
            _tag = inTag;
        }

        public virtual string ToString()
        {
            return _name;
        }
    }

    /// <summary>
    /// Pairs the text shown for a condition with its FilterCondition value; Add_GetCondition reads
    /// the value back from a combo box selection.
    /// </summary>
    public class ItemFilterCondition
    {
        private string _name;
        private FilterCondition _filterCondition;

        public string Name
        {
            get
            {
                return _name;
            }
        }

        public FilterCondition Tag
        {
            get
            {
                return _filterCondition;
            }
        }

        public ItemFilterCondition(string sInName, FilterCondition inFilterCondition)
        {
            _name = sInName;
            _filterCondition = inFilterCondition;
        }

        public virtual string ToString()
        {
            return _name;
        }
    }

    public class ItemFilterConditionAdd
    {
        private string _name;
        private FilterConditionAdd _filterCondition;

        public string Name
        {
            get
            {
                return _name;
            }
        }

        public FilterConditionAdd Tag
        {
            get
            {
                return _filterCondition;
            }
        }

        public ItemFilterConditionAdd(string sInName, FilterConditionAdd inFilterCondition)
        {
            _name = sInName;
            _filterCondition = inFilterCondition;
        }

        public virtual string ToString()
        {
            return _name;
        }
    }

    /// <summary>
    /// One filter row as plain data: field, condition, additional condition, value text and a tag
    /// holding the list node.
    /// </summary>
    public class FilterItem
    {
        private Item _tag;
        private Item _field;
        private ItemFilterCondition _condition;
        private ItemFilterConditionAdd _conditionAdd;
        private string _value;

        public ItemFilterCondition Condition
        {
            get
            {
                return _condition;
            }

            set
            {
                _condition = value;
            }
        }

        public ItemFilterConditionAdd ConditionAdd
        {
            get
            {
                return _conditionAdd;
            }

            set
            {
                _conditionAdd = value;
            }
        }

        public Item Tag
        {
            get
            {
                return _tag;
            }

            set
            {
                _tag = value;
            }
        }

        public Item Field
        {
            get
            {
                return _field;
            }

            set
            {
                _field = value;
            }
        }

        public string Value
        {
            get
            {
                return _value;
            }

            set
            {
                _value = value;
            }
        }

        public FilterItem()
        {
        }

        public FilterItem(Item field, ItemFilterCondition condition, ItemFilterConditionAdd conditionAdd, string value, Item tag)
        {
            _tag = tag;
            _field = field;
            _condition = condition;
            _conditionAdd = conditionAdd;
            _value = value;
        }
    }

    public partial class InterlayerFilter : InterlayerConfigOptions
    {
        public unsafe CFDTableInfo* m_pTableInfo;
        public unsafe CFDFilterInfo* m_pFilterInfo;
        public DBTypes m_nSrcDBType;
        public DataTypes m_nAddDataType;
        /// <summary>
        /// Hides the base field of the same name, so base Load assigns the base field and this one
        /// stays separate.
        /// </summary>
        public new InterlayerSettings m_settings;
        public readonly InterlayerFilterPreview m_Preview;

        /// <summary>
        /// Frees the items, then the filter itself, and clears the pointer, so a second call does
        /// nothing.
        /// </summary>
        private unsafe void ReleaseFilterInfo()
        {
            CFDFilterInfo* filter = m_pFilterInfo;
            if (filter != null)
            {
                Module1.FilterInfoRemoveAll(filter);
                NativeMethods.Delete(filter);
                m_pFilterInfo = null;
            }
        }

        public unsafe void LoadFilter(ListView listConditions)
        {
            // m_pFilterInfo must be set; an empty item list adds no rows.
            __POSITION* nextPosition = m_pFilterInfo->m_Items.m_pNextPosition;

            if (nextPosition != null)
            {
                do
                {
                    __POSITION* position = nextPosition;

                    nextPosition = position->m_pNextPosition;

                    CFDFilterItemInfo* fItemInfo = position->m_pData;

                    FilterConditionAdd filterConditionAdd = Module1.FilterItemGetConditionAdd(fItemInfo);

                    CFDVariant* pValue = Module1.FilterItemGetValue(fItemInfo);

                    FilterCondition filterCondition = Module1.FilterItemGetCondition(fItemInfo);

                    ATL.CString* pField = Module1.FilterItemGetFieldName(fItemInfo);

                    // Rows are appended in list order, with the field name as the first column.
                    ListViewItem item = listConditions.Items.Insert(listConditions.Items.Count, new string(pField->GetString()));

                    // The tag keeps the node address so that RemoveCondition can find the native
                    // item for this row.
                    Item tag = new Item("", position);

                    item.Tag = tag;

                    // Whether the value is null also decides both condition texts, so it is
                    // computed once for both columns.
                    bool pValueIsNull = Module1.VariantIsNull(pValue) != 0;

                    // After the field name, the subitem order gives the columns condition, value
                    // and additional condition.
                    item.SubItems.Add(Condition2String(filterCondition, pValueIsNull));

                    item.SubItems.Add(new string(Module1.VariantGetString(pValue)));

                    item.SubItems.Add(ConditionAdded2String(filterConditionAdd, pValueIsNull));
                }
                while (nextPosition != null);
            }
        }

        /// <summary>
        /// Walks the same list as LoadFilter but returns FilterItem objects; an empty list gives an
        /// empty result.
        /// </summary>
        public unsafe List<FilterItem> GetFilterList()
        {
            __POSITION* nextPosition = m_pFilterInfo->m_Items.m_pNextPosition;

            var list = new List<FilterItem>();

            if (nextPosition != null)
            {
                do
                {
                    FilterItem filterItem;

                    string str;

                    ItemFilterConditionAdd conditionAdd;

                    ItemFilterCondition condition;

                    // The tag is made from the current node before nextPosition advances.
                    var tag = new Item("", nextPosition);

                    __POSITION* position = nextPosition;

                    nextPosition = position->m_pNextPosition;

                    CFDFilterItemInfo* data = position->m_pData;

                    // The field Item carries the native field info pointer rather than the node.
                    var field = new Item(new string(Module1.FilterItemGetFieldName(data)->GetString()), (void*)Module1.FilterItemGetFieldInfo(data));

                    bool pValueIsNull = Module1.VariantIsNull(Module1.FilterItemGetValue(data)) != 0;

                    condition = new ItemFilterCondition(Condition2String(Module1.FilterItemGetCondition(data), pValueIsNull), Module1.FilterItemGetCondition(data));
                    conditionAdd = new ItemFilterConditionAdd(ConditionAdded2String(Module1.FilterItemGetConditionAdd(data), pValueIsNull), Module1.FilterItemGetConditionAdd(data));
                    str = new string(Module1.VariantGetString(Module1.FilterItemGetValue(data)));
                    filterItem = new FilterItem(field, condition, conditionAdd, str, tag);

                    list.Add(filterItem);
                }
                while (nextPosition != null);
            }

            return list;
        }

        /// <summary>
        /// Both preview methods forward to m_Preview, which this class disposes.
        /// </summary>
        public int GetPreviewColumnCount()
        {
            return m_Preview.GetColumnCount();
        }

        public string GetPreviewValue(int iRow, int iColumn)
        {
            return m_Preview.GetValue(iRow, iColumn);
        }

        public FilterCondition Add_GetCondition(ItemFilterCondition conditionItem)
        {
            return conditionItem.Tag;
        }

        /// <summary>
        /// The selected item must be an ItemFilterCondition; with no selection the cast gives null
        /// and reading Tag throws.
        /// </summary>
        public FilterCondition Add_GetCondition(ComboBox comboAddCondition)
        {
            return ((ItemFilterCondition)comboAddCondition.SelectedItem).Tag;
        }

        public unsafe void RemoveCondition(ListView listConditions)
        {
            // Needs a selected row, since SelectedItems[0] throws on an empty selection; the first
            // selected row is the one removed.
            int index = listConditions.Items.IndexOf(listConditions.SelectedItems[0]);

            __POSITION* tag = (__POSITION*)((Item)listConditions.Items[index].Tag).Tag;

            if (tag != null)
            {
                // The item's data is destroyed and deleted before ItemListRemoveAt unlinks its
                // node.
                CFDFilterItemInfo* item = tag->m_pData;

                if (item != null)
                {
                    Module1.FilterItemInfoDestroy(item);
                    NativeMethods.Delete(item);
                }

                Module1.ItemListRemoveAt((CPtrList*)((byte*)m_pFilterInfo + 4), tag);
            }

            // The row is removed even when its tag held no node, which keeps the list in step with
            // the rows.
            listConditions.Items.RemoveAt(index);

            // Then Preview_BuildQuery(false) runs, the same call the parameterless overload makes.
            Preview_BuildQuery(false);
        }

        public unsafe FilterConditionAdd Add_GetConditionPref(ItemFilterConditionAdd conditionPref)
        {
            return conditionPref.Tag;
        }

        public FilterConditionAdd Add_GetConditionPref(ComboBox comboAddConditionPref)
        {
            return ((ItemFilterConditionAdd)comboAddConditionPref.SelectedItem).Tag;
        }

        public string Preview_BuildQuery()
        {
            return Preview_BuildQuery(false);
        }

        /// <summary>
        /// The preview is disposed even if the base throws; the filter info is released on both
        /// paths.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool e)
        {
            // On the disposing path the filter is released before the base, and the managed
            // preview is disposed last even if either step throws.
            if (e)
            {
                try
                {
                    ReleaseFilterInfo();
                    base.Dispose(true);
                }
                finally
                {
                    m_Preview.Dispose();
                }
            }
            else
            {
                // Without disposing, only the native filter is released, and the managed preview
                // is left alone.
                try
                {
                    ReleaseFilterInfo();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }
    }
}
