/*
 * Tests for InterlayerFilter. A native filter holds a list of condition items (field, comparison,
 * AND/OR link, value). The filter shows them in a ListView, turns them into editable list entries
 * and compiles them into a parameterized preview query quoted for the source engine. The preview
 * side reads cell text out of a native recordset and is released with the filter. xUnit builds a
 * new class instance for each test, so every test starts from the same three conditions.
 */
using System.Windows.Forms;
using Interlayer.Options;
using Xunit;

namespace Interlayer.Tests
{
    public unsafe class FilterTests
    {
        /// <summary>
        /// Built without native parts; the constructor attaches them.
        /// </summary>
        private readonly InterlayerFilter filter = new InterlayerFilter();

        private void Add(string field, FilterCondition condition, FilterConditionAdd conditionAdd, object value)
        {
            // Each item is allocated natively and appended at the tail, so list order is the order
            // of the Add calls.
            CFDFilterItemInfo* item = (CFDFilterItemInfo*)NativeMethods.New((uint)sizeof(CFDFilterItemInfo));
            item->m_strFieldName.SetString(field);
            item->m_nCondition = condition;
            item->m_nConditionAdd = conditionAdd;
            // The item keeps a copy of the value struct, not the pointer Native.Value returns.
            item->m_Value = *Native.Value(value);
            filter.m_pFilterInfo->m_Items.AddTail(item);
        }

        /// <summary>
        /// name = 'Ann' OR age > 30 AND note IS NULL, on the table people of a MySQL source.
        /// </summary>
        public FilterTests()
        {
            // The MySQL source type is what makes the query use backticks.
            filter.m_pTableInfo = CFDObjectInfo.New<CFDTableInfo>("people", DBTypes.dbtMyODBC);
            filter.m_pFilterInfo = (CFDFilterInfo*)NativeMethods.New((uint)sizeof(CFDFilterInfo));
            filter.m_nSrcDBType = DBTypes.dbtMyODBC;
            Add("name", FilterCondition.fdEqualTo, FilterConditionAdd.fdAnd, "Ann");
            Add("age", FilterCondition.fdGreaterThan, FilterConditionAdd.fdOR, 30);
            // A null value with an equality test is what turns into IS NULL instead of a
            // parameter.
            Add("note", FilterCondition.fdEqualTo, FilterConditionAdd.fdAnd, null);
        }

        private static string[] Row(ListViewItem item)
        {
            // The columns are field, condition, value and link, in that order.
            return new[] { item.SubItems[0].Text, item.SubItems[1].Text, item.SubItems[2].Text, item.SubItems[3].Text };
        }

        [Fact]
        public void ShowsTheFilter()
        {
            ListView list = new ListView();

            filter.LoadFilter(list);

            Assert.Equal(3, list.Items.Count);
            // Each row shows its own item's link text, and the first item's link is displayed even
            // though the query drops it.
            Assert.Equal(new[] { "name", "=", "Ann", "AND" }, Row(list.Items[0]));
            Assert.Equal(new[] { "age", ">", "30", "OR" }, Row(list.Items[1]));
            // The null value shows as an empty cell, with the condition rewritten to IS NULL.
            Assert.Equal(new[] { "note", "IS NULL", "", "AND" }, Row(list.Items[2]));

            var items = filter.GetFilterList();
            Assert.Equal(3, items.Count);
            Assert.Equal("age", items[1].Field.Name);
            // Add_GetCondition and Add_GetConditionPref map a list entry back to its enum value.
            Assert.Equal(FilterCondition.fdGreaterThan, filter.Add_GetCondition(items[1].Condition));
            Assert.Equal(FilterConditionAdd.fdOR, filter.Add_GetConditionPref(items[1].ConditionAdd));
            Assert.Equal("IS NULL", items[2].Condition.Name);
            Assert.Equal("", items[2].Value);

            ComboBox conditions = new ComboBox();
            conditions.Items.Add(items[1].Condition);
            conditions.SelectedIndex = 0;
            // The ComboBox overloads read the selected item, so putting the same entry in a combo
            // yields the same enum.
            Assert.Equal(FilterCondition.fdGreaterThan, filter.Add_GetCondition(conditions));
            ComboBox links = new ComboBox();
            links.Items.Add(items[1].ConditionAdd);
            links.SelectedIndex = 0;
            Assert.Equal(FilterConditionAdd.fdOR, filter.Add_GetConditionPref(links));
        }

        [Theory]
        [InlineData(FilterCondition.fdEqualTo, "=", "IS NULL")]
        [InlineData(FilterCondition.fdNotEqualTo, "<>", "IS NOT NULL")]
        [InlineData(FilterCondition.fdLessThan, "<", "<")]
        [InlineData(FilterCondition.fdLessOrEqualTo, "<=", "<=")]
        [InlineData(FilterCondition.fdGreaterThan, ">", ">")]
        [InlineData(FilterCondition.fdGreaterOrEqualTo, ">=", ">=")]
        public void EachConditionHasItsText(FilterCondition condition, string text, string textForNull)
        {
            // Only equality and inequality change for a null value; the ordering comparisons keep
            // their text.
            Assert.Equal(text, filter.Condition2String(condition, false));
            Assert.Equal(textForNull, filter.Condition2String(condition, true));
        }

        [Fact]
        public void BuildsThePreviewQueryWithParameters()
        {
            // Each item's link goes before it and the first item's link is dropped: name (its AND
            // dropped), then OR age, then AND note. Non-null values become the numbered parameters
            // @p0 and @p1, and the null one takes no parameter.
            Assert.Equal("SELECT * FROM `people` WHERE `name` = @p0 OR `age` > @p1 AND `note` IS NULL", filter.Preview_BuildQuery());
            Assert.Equal("people", filter.m_Preview.m_strTableName);
            // The preview shares the filter's own info pointer rather than a copy.
            Assert.True(filter.m_Preview.m_pFilterInfo == filter.m_pFilterInfo);
        }

        [Theory]
        [InlineData(DBTypes.dbtMSSQL, "SELECT * FROM [people] WHERE [name] = @p0")]
        [InlineData(DBTypes.dbtAzure, "SELECT * FROM [people] WHERE [name] = @p0")]
        [InlineData(DBTypes.dbtAccess, "SELECT * FROM [people] WHERE [name] = @p0")]
        [InlineData(DBTypes.dbtPostgre, "SELECT * FROM \"people\" WHERE \"name\" = @p0")]
        public void QuotesForTheSourceEngine(DBTypes dbType, string query)
        {
            filter.m_nSrcDBType = dbType;

            // StartsWith is enough, since only the quoting of the first condition is compared.
            Assert.StartsWith(query, filter.Preview_BuildQuery());
        }

        [Fact]
        public void RemovesTheSelectedCondition()
        {
            ListView list = new ListView();
            // A ListView applies selection only once its handle is created, so the control is
            // created before an item is selected.
            list.CreateControl();
            filter.LoadFilter(list);
            list.Items[1].Selected = true;

            filter.RemoveCondition(list);

            Assert.Equal(2, list.Items.Count);
            Assert.Equal("name", list.Items[0].Text);
            Assert.Equal("note", list.Items[1].Text);
            // Removal updates the ListView, the native item list and the entry list together. The
            // query now joins name to note with note's own AND.
            Assert.Equal(2, filter.m_pFilterInfo->m_Items.m_nCount);
            Assert.Equal(2, filter.GetFilterList().Count);
            Assert.Equal("SELECT * FROM `people` WHERE `name` = @p0 AND `note` IS NULL", filter.Preview_BuildQuery());
        }

        [Fact]
        public void ReadsThePreviewRecordset()
        {
            // Before any recordset is attached, the preview reports no columns and an empty string
            // for any cell.
            Assert.Equal(0, filter.GetPreviewColumnCount());
            Assert.Equal("", filter.GetPreviewValue(0, 0));

            filter.m_Preview.m_pRecordset = Native.Numbers(2);

            Assert.Equal(2, filter.GetPreviewColumnCount());
            Assert.Equal("row 1", filter.GetPreviewValue(1, 1));
            Assert.Equal("1", filter.GetPreviewValue(1, 0));
            // Indexes past the last row or column read as an empty string rather than throwing.
            Assert.Equal("", filter.GetPreviewValue(2, 0));
            Assert.Equal("", filter.GetPreviewValue(0, 2));
        }

        [Fact]
        public void BinaryValuesReadAsHexadecimal()
        {
            Add("checksum", FilterCondition.fdEqualTo, FilterConditionAdd.fdAnd, new byte[] { 0xCA, 0xFE });
            filter.m_Preview.m_pRecordset = Native.Recordset("files", new[] { "body" }, new[] { DataTypes.fdBinary },
                new object[] { new byte[] { 0x25, 0x50, 0x44, 0x46 } }, new object[] { null });
            // The null cell in the second row is also typed binary, so the last assert reaches the
            // null case of the binary path.
            filter.m_Preview.m_pRecordset->GetValue(1, 0)->m_nType = DataTypes.fdBinary;

            // Binary filter values and binary preview cells are both shown as uppercase hex, two
            // digits per byte.
            Assert.Equal("CAFE", filter.GetFilterList()[3].Value);
            Assert.Equal("25504446", filter.GetPreviewValue(0, 0));
            Assert.Equal("", filter.GetPreviewValue(1, 0));
        }

        private class ReleasedFilter : InterlayerFilter
        {
            /// <summary>
            /// Exposes the protected Dispose(false), the path a finalizer would take, so the test
            /// can call it directly.
            /// </summary>
            public void Finalizing() => Dispose(false);
        }

        [Fact]
        public void ReleasesTheFilterAndThePreview()
        {
            // The released filter takes the fixture's filter info, which Dispose(false) must free
            // and reset to null.
            ReleasedFilter released = new ReleasedFilter { m_pFilterInfo = filter.m_pFilterInfo };
            released.m_Preview.m_pRecordset = Native.Numbers(1);
            released.m_Preview.m_pTable = (CFDTable*)NativeMethods.New((uint)sizeof(CFDTable));

            released.Finalizing();
            // Cleanup frees the preview's recordset and table and resets both pointers, after
            // which the column count falls back to 0.
            released.m_Preview.Cleanup();

            Assert.True(released.m_pFilterInfo == null);
            Assert.True(released.m_Preview.m_pRecordset == null);
            Assert.True(released.m_Preview.m_pTable == null);
            Assert.Equal(0, released.m_Preview.GetColumnCount());
        }
    }
}
