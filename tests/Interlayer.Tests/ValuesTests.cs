/*
 * Exercises the interop layer from managed code: converting values through ILVariant into native
 * CFDVariant pointers and back, the rules of the DataCacheItem, DataCacheList and Page cache, and
 * ILRecordset's paging, column mapping, teardown and loader cancellation. The Native helper builds
 * the native inputs. The private fields _dataPages and _loadDataThread are reached by reflection,
 * so tests can inspect the page list or plant their own loader thread. Recordset tests call
 * WriteExample or WriteExampleInThread before inspecting any page.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Xunit;

namespace Interlayer.Tests
{
    /// <summary>
    /// Marked unsafe because the conversions hand back raw CFDVariant and byte pointers that the
    /// tests dereference.
    /// </summary>
    public unsafe class ValuesTests
    {
        [Fact]
        public void ConvertsValuesToVariantsAndBack()
        {
            Assert.Equal("abc", ILVariant.GetValueAsString(ILVariant.GetValue("abc", DataTypes.fdText)));
            Assert.Equal(42, ILVariant.GetValueAsInt(ILVariant.GetValue(42, DataTypes.fdNumeric)));
            Assert.Equal("42", ILVariant.GetValueAsString(ILVariant.GetValue(42, DataTypes.fdNumeric)));
            // The object overload builds a variant and the pointer overload reads it back, so each
            // of these lines round-trips one value through a single numeric type.
            Assert.Equal(200, ILVariant.GetValueAsByte(ILVariant.GetValueAsByte((object)200)));
            Assert.Equal(-3000, ILVariant.GetValueAsShort(ILVariant.GetValueAsShort((object)-3000)));
            Assert.Equal(70000, ILVariant.GetValueAsLong(ILVariant.GetValueAsLong((object)70000L)));
            Assert.Equal(1.5f, ILVariant.GetValueAsFloat(ILVariant.GetValueAsFloat((object)1.5f)));
            // Text "2.25" is parsed into a double variant, and the next line renders a double
            // variant 2.5 back as "2.5".
            Assert.Equal(2.25, ILVariant.GetValueAsDouble(ILVariant.GetValueAsDouble((object)"2.25")));
            Assert.Equal("2.5", ILVariant.GetValueAsString(ILVariant.GetValueAsDouble((object)2.5)));
            // GetValueAsBin yields a pointer to the variant's bytes, so index 1 reads the second
            // byte, 9.
            byte* bytes = ILVariant.GetValueAsBin(Native.Value(new byte[] { 7, 9 }));
            Assert.Equal(9, bytes[1]);
        }

        [Fact]
        public void NumbersKeepFractionsAndDatesAndBytesRoundTrip()
        {
            // 19.99 and 3e9 show that fdNumeric keeps fractions and holds values past the int
            // range.
            Assert.Equal(19.99, ILVariant.GetValueAsDouble(ILVariant.GetValue(19.99, DataTypes.fdNumeric)));
            // Numeric text given with fdNumeric comes back typed fdNumeric, not fdText.
            CFDVariant* parsed = ILVariant.GetValue("12.5", DataTypes.fdNumeric);
            Assert.Equal(DataTypes.fdNumeric, parsed->m_nType);
            Assert.Equal(12.5, ILVariant.GetValueAsDouble(parsed));
            Assert.Equal(3e9, ILVariant.GetValueAsDouble(ILVariant.GetValue(3e9, DataTypes.fdNumeric)));
            DateTime date = new DateTime(2024, 1, 31, 23, 59, 0);
            Assert.Equal(date, CFDVariant.ToObject(ILVariant.GetValue(date, DataTypes.fdDateTime)));
            Assert.Equal(new byte[] { 0xCA, 0xFE }, CFDVariant.ToObject(ILVariant.GetValue(new byte[] { 0xCA, 0xFE }, DataTypes.fdBinary)));
            // 40000 is above the short maximum of 32767, so the read throws instead of wrapping.
            Assert.Throws<OverflowException>(() => { ILVariant.GetValueAsShort(Native.Value(40000)); });
        }

        [Fact]
        public void ConversionsFallBackOrFailAsWritten()
        {
            // Unparsable text does not throw here; the result is an fdText variant that still
            // holds the original string.
            CFDVariant* text = ILVariant.GetValueAsInt((object)"not a number");
            Assert.Equal(DataTypes.fdText, text->m_nType);
            Assert.Equal("not a number", ILVariant.GetValueAsString(text));
            // 300 is above the byte maximum of 255.
            Assert.Throws<OverflowException>(() => { ILVariant.GetValueAsByte((object)300); });
            // 4294967297 is 2^32 + 1, and the expected overflow shows that GetValueAsLong rejects
            // values past the 32-bit range.
            Assert.Throws<OverflowException>(() => { ILVariant.GetValueAsLong((object)4294967297L); });
            // Both an int paired with fdBoolean and a null value give a null variant pointer
            // rather than throwing.
            Assert.True(ILVariant.GetValue(1, DataTypes.fdBoolean) == null);
            Assert.True(ILVariant.GetValue(null, DataTypes.fdText) == null);
            Assert.Equal(1, Module1.VariantIsNull(Native.Value(null)));
        }

        [Fact]
        public void CacheKeepsItsRules()
        {
            // SetValue returns false for a slot that was never added, AddValue on an existing slot
            // throws ILException, and SetValue then replaces the stored value.
            DataCacheItem item = new DataCacheItem();
            Assert.False(item.SetValue(0, "x"));
            item.AddValue(0, "x");
            Assert.Throws<ILException>(() => item.AddValue(0, "y"));
            Assert.True(item.SetValue(0, "z"));
            Assert.Equal("z", item.GetValue(0));

            // A list of 3 holds items 0 to 2, each read with its own index, so GetCache(3) throws.
            DataCacheList row = new DataCacheList(3);
            Assert.Equal(3, row.GetItemCount());
            Assert.Null(row.GetCache(2).GetValue(2));
            Assert.Throws<ILException>(() => row.GetCache(3));

            // Bounds 0 to 99 are inclusive, so row 99 is in the page and row 100 is not; only one
            // row was added, so row 1 is null.
            Page page = new Page(0, 0, 99);
            page.AddCacheRow(row);
            Assert.Null(page.GetCacheRow(1));
            Assert.True(page.IsRowInPage(99));
            Assert.False(page.IsRowInPage(100));
        }

        /// <summary>
        /// Returns the live private list, so a later call sees every page added or dropped since.
        /// </summary>
        private static List<Page> Pages(ILRecordset recordset)
        {
            return (List<Page>)typeof(ILRecordset).GetField("_dataPages", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(recordset);
        }

        [Fact]
        public void LoadsTheFirstPageForTheViewer()
        {
            // Native.Numbers(n) gives a numeric column 0 equal to the row number and a text column
            // 1 named "name" holding "row N". Loading in a thread still leaves exactly one page of
            // 100 rows, and page index 1 is reported.
            ILRecordset recordset = new ILRecordset(Native.Numbers(150), DBTypes.dbtMyODBC, null, 0, null);

            recordset.WriteExampleInThread();

            Assert.Equal(1, recordset.GetCurrentPageIndex);
            Assert.Equal("name", recordset.GetFieldsInfo()[1].FieldName);
            Assert.Equal(IlDataTypes.fdTypeNumeric, recordset.GetDataTypeByCollumnNum(0));
            Page page = Assert.Single(Pages(recordset));
            Assert.Equal(100, page.GetRowCount());
            Assert.Equal(99.0, page.GetCacheRow(99).GetCache(0).GetValue(0));
            Assert.Equal("row 5", page.GetCacheRow(5).GetCache(1).GetValue(1));
        }

        [Fact]
        public void ReadsAnyRowThroughThePageCache()
        {
            // With 350 rows and pages of 100, row 250 sits on page index 3, which is the page with
            // low index 200.
            ILRecordset recordset = new ILRecordset(Native.Numbers(350), DBTypes.dbtMyODBC, null, 0, null);
            recordset.WriteExample();
            Page first = Pages(recordset)[0];

            // Row 42 is served from the already loaded first page without adding a page.
            Assert.Same(first.GetCacheRow(42), recordset.GetCacheRow(42));
            Assert.Single(Pages(recordset));
            DataCacheList row = recordset.GetCacheRow(250);
            Assert.Equal(3, recordset.GetCurrentPageIndex);
            Assert.Equal(250.0, row.GetCache(0).GetValue(0));
            Assert.Equal("row 250", row.GetCache(1).GetValue(1));
            Assert.Equal(new List<int> { 0, 200 }, Pages(recordset).ConvertAll(page => page.GetLowIndex()));
            recordset.GetCacheRow(150);
            Assert.Equal("row 349", recordset.GetCacheRow(349).GetCache(1).GetValue(1));
            // The list stays at three pages. Loading page 300 dropped page 0, and reloading page 0
            // at row 42 dropped page 300; in both cases the dropped page was the one farthest from
            // the requested row.
            Assert.Equal(new List<int> { 200, 100, 300 }, Pages(recordset).ConvertAll(page => page.GetLowIndex()));
            // The last page holds only rows 300 to 349, which is 50 rows.
            Assert.Equal(50, Pages(recordset)[2].GetRowCount());
            recordset.GetCacheRow(42);
            Assert.Equal(new List<int> { 200, 100, 0 }, Pages(recordset).ConvertAll(page => page.GetLowIndex()));
            // Row 350 is one past the end and -1 is below the start, so both give null.
            Assert.Null(recordset.GetCacheRow(350));
            Assert.Null(recordset.GetCacheRow(-1));
        }

        [Fact]
        public void WriteExampleStartsAfresh()
        {
            // A second WriteExample still leaves 2 fields, 2 columns and one page, so each call
            // rebuilds these instead of appending to them.
            ILRecordset recordset = new ILRecordset(Native.Numbers(150), DBTypes.dbtMyODBC, null, 0, null);

            recordset.WriteExample();
            recordset.WriteExample();

            Assert.Equal(2, recordset.GetFieldsInfo().Count);
            Assert.Equal(2, recordset.GetTableCollumns().Count);
            Assert.Single(Pages(recordset));
        }

        [Fact]
        public void ColumnsFollowTheFieldTypes()
        {
            // Each field type maps to one column type in order. The recordset has no rows, so the
            // single page is empty.
            CFDRecordset* native = Native.Recordset("t", new[] { "flag", "photo", "born", "note" },
                new[] { DataTypes.fdBoolean, DataTypes.fdBinary, DataTypes.fdDateTime, DataTypes.fdText });
            ILRecordset recordset = new ILRecordset(native, DBTypes.dbtMyODBC, null, 0, null);

            recordset.WriteExample();

            List<TableColumn> columns = recordset.GetTableCollumns();
            Assert.Equal(new List<ColumnType> { ColumnType.CHECKBOX, ColumnType.IMAGE, ColumnType.DATE, ColumnType.TEXTBOX },
                columns.ConvertAll(column => column.GetType()));
            Assert.Equal(0, Assert.Single(Pages(recordset)).GetRowCount());
        }

        [Fact]
        public void KillReleasesTheRecordset()
        {
            // After Kill, the native recordset pointer is null and both the column list and the
            // page list are empty.
            ILRecordset recordset = new ILRecordset(Native.Numbers(3), DBTypes.dbtMyODBC, null, 0, null);
            recordset.WriteExample();

            recordset.Kill();

            Assert.True(recordset.GetFdRecordset() == null);
            Assert.Empty(recordset.GetTableCollumns());
            Assert.Empty(Pages(recordset));
        }

        [Fact]
        public void StopLoadDataAbortsTheLoaderWhileItLoads()
        {
            // 200000 rows keep the loader busy long enough to be stopped part way through.
            CFDRecordset* native = Native.Numbers(200000);
            ILRecordset recordset = new ILRecordset(native, DBTypes.dbtMyODBC, null, 0, null);
            // The loader is built here and planted into _loadDataThread, so StopLoadData acts on a
            // thread the test can join and observe.
            DataThread loader = new DataThread(native, 0, 0, 199999);
            Thread thread = new Thread(loader.LoadData);
            typeof(ILRecordset).GetField("_loadDataThread", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(recordset, thread);
            thread.Start();
            // Spins until at least one row has been read, so the stop lands during loading and not
            // before it starts.
            while (Volatile.Read(ref loader._ReadRowCount) == 0)
            {
                Thread.Yield();
            }

            recordset.StopLoadData();

            // The thread must end within 10 seconds and signal its event, and the row count must
            // stay below the full 200000 rows.
            Assert.True(thread.Join(10000));
            Assert.True(loader._loadDataEvent.WaitOne(0));
            Assert.InRange(loader._ReadRowCount, 1, 199999);
        }

        [Fact]
        public void OnlyMSSQLAndSybaseGetANextRecordset()
        {
            // Construction accepts a null recordset. The answer depends on the database type
            // alone: true for MSSQL and Sybase, false for dbtMyODBC.
            Assert.True(new ILRecordset(null, DBTypes.MSSQL, null, 0, null).MustGetNextRecordset());
            Assert.True(new ILRecordset(null, DBTypes.Sybase, null, 0, null).MustGetNextRecordset());
            Assert.False(new ILRecordset(null, DBTypes.dbtMyODBC, null, 0, null).MustGetNextRecordset());
        }
    }
}
