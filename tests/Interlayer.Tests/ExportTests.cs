/*
 * Tests for ILExporter and ILExporterSettings. The settings hold a native FDExporterSettings whose
 * defaults change with the chosen file format. An exporter walks a recordset asynchronously,
 * raising log, time-left and finished events, and writes to a temporary file that CopyTmpFileToOut
 * copies to the requested path. Each format test exports small in-memory recordsets and either
 * checks the exact text or reads the workbook back with NPOI. Run and Export wrap the start, wait
 * and copy sequence that these exports need.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using ExporterAPI;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;

namespace Interlayer.Tests
{
    public unsafe class ExportTests
    {
        /// <summary>
        /// Three rows chosen to stress escaping: row two has double quotes, angle brackets and a
        /// null date, and row three has a comma and apostrophes. The ids mix integer and fractional
        /// numbers.
        /// </summary>
        private static ILRecordset People()
        {
            CFDRecordset* native = Native.Recordset("people", new[] { "id", "name", "born" },
                new[] { DataTypes.fdNumeric, DataTypes.fdText, DataTypes.fdDateTime },
                new object[] { 1, "Ann", new DateTime(1990, 12, 31) },
                new object[] { 2.5, "Bob \"B\" <b>", null },
                new object[] { 3, "Cy, 'C'", new DateTime(2001, 2, 3, 4, 5, 6) });
            return new ILRecordset(native, DBTypes.dbtMyODBC, null, 0, null);
        }

        private static string OutFile(string extension)
        {
            // A fresh GUID name per call keeps tests from writing to the same file.
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid() + extension);
        }

        /// <summary>
        /// Runs an export to its end; returns the finished message.
        /// </summary>
        private static string Run(ILExporter exporter)
        {
            string finished = null;
            ManualResetEvent done = new ManualResetEvent(false);
            // The finished message arrives as the event's sender, not in its args. The wait is
            // needed because Start returns before the export ends.
            exporter.ExportingFinished += (sender, args) => { finished = (string)sender; done.Set(); };
            exporter.Start();
            // Ten seconds bounds a hung export, so a timeout fails the test instead of blocking
            // it.
            Assert.True(done.WaitOne(10000));
            return finished;
        }

        private static ILRecordset Harvest(string table)
        {
            // One row holding every type the literal formatting handles, including binary and a
            // trailing null text. The table name is a parameter so tests can pass an empty name or
            // one with a slash.
            CFDRecordset* native = Native.Recordset(table, new[] { "crop", "tons", "organic", "weighed", "tag", "note" },
                new[] { DataTypes.fdText, DataTypes.fdNumeric, DataTypes.fdBoolean, DataTypes.fdDateTime, DataTypes.fdBinary, DataTypes.fdText },
                new object[] { "rye", 12.75, true, new DateTime(2023, 9, 14, 6, 7, 8), new byte[] { 0xCA, 0xFE }, null });
            return new ILRecordset(native, DBTypes.dbtMyODBC, null, 0, null);
        }

        private static string Export(ILExporterFileFormats format, Action<ILExporterSettings> configure = null, ILRecordset recordset = null)
        {
            ILExporterSettings settings = new ILExporterSettings();
            // SetFileFormat rewrites format defaults such as the delimiters, so configure runs
            // after it and its choices are kept.
            settings.SetFileFormat(format);
            configure?.Invoke(settings);
            // The extension is the enum name, for example ".Csv"; only the content is checked, not
            // the extension.
            string outFile = OutFile("." + format);
            ILExporter exporter = new ILExporter(recordset ?? People(), settings, outFile);
            Run(exporter);
            // The export writes to a temporary file, and nothing reaches outFile until this copy
            // succeeds.
            Assert.True(exporter.CopyTmpFileToOut());
            return outFile;
        }

        [Fact]
        public void SettingsStartWithTheDefaultsAndTellWhatApplies()
        {
            ILExporterSettings settings = new ILExporterSettings();
            // The pointer gives direct access to the native structure, so the asserts below see
            // each change as soon as a settings method makes it.
            FDExporterSettings* native = settings.GetFdSettings();

            Assert.Equal(ILExporterFileFormats.Csv, settings.GetFileFormat());
            Assert.Equal(RecordDelimeters.Crlf, native->RecordDelimeter);
            Assert.Equal(FieldDelimeters.Comma, native->FieldDelimeter);
            Assert.Equal(TextQualifiers.DoubleQuotes, native->TextQualifier);
            Assert.True(native->IncludeFieldsTitle);
            // Append, range mode and XML attributes are all off until set.
            Assert.False(native->IsAppend || native->RangeMode || native->UseXmlAtributesFormat);
            Assert.Equal(DateOrders.Mdy, native->DateOrder);

            settings.SetFileFormat(ILExporterFileFormats.Txt);
            // Switching to Txt replaces the comma and double quotes with a tab and no qualifier.
            Assert.Equal(FieldDelimeters.Tab, native->FieldDelimeter);
            Assert.Equal(TextQualifiers.NoneQualifiers, native->TextQualifier);

            settings.SetFileFormat(ILExporterFileFormats.Xml);
            // GetAccessStatus reports which parameters apply to the current format. XML allows
            // attributes and append, but neither a title row nor a field delimiter.
            Assert.True(settings.GetAccessStatus(ILExporterSettingsParameterNames.UseXmlAtributesFormatN));
            Assert.True(settings.GetAccessStatus(ILExporterSettingsParameterNames.IsAppendN));
            Assert.False(settings.GetAccessStatus(ILExporterSettingsParameterNames.IncludeFieldsTitleN));
            Assert.False(settings.GetAccessStatus(ILExporterSettingsParameterNames.FieldDelimeterN));
            // Moving to XML leaves the field delimiter at the tab set for Txt; the delimiter is
            // ignored there rather than reset.
            Assert.Equal(FieldDelimeters.Tab, native->FieldDelimeter);

            settings.SetFileFormat(ILExporterFileFormats.Xlsx);
            Assert.True(settings.GetAccessStatus(ILExporterSettingsParameterNames.IncludeFieldsTitleN));
            // Workbooks take a title row, but append does not apply to them.
            Assert.False(settings.GetAccessStatus(ILExporterSettingsParameterNames.IsAppendN));

            settings.SetDbType(ProductDatabase.postgre);
            // The product is stored as its engine value in the native DbType.
            Assert.Equal(DBTypes.dbtPostgre, native->DbType);
        }

        [Fact]
        public void ExportsARecordsetToCsv()
        {
            ILExporterSettings settings = new ILExporterSettings();
            string outFile = OutFile(".csv");
            ILExporter exporter = new ILExporter(People(), settings, outFile);
            List<string> log = new List<string>();
            List<string> timeLeft = new List<string>();
            exporter.ConvertationLogChanged += (sender, args) => log.Add((string)sender);
            exporter.TimeLeftStatusChanged += (sender, args) => timeLeft.Add((string)sender);

            string finished = Run(exporter);

            // The column list is filled from the recordset during the export, so it holds the
            // three fields only after Run.
            Assert.Equal(3, settings.GetCollumnListCount());
            Assert.Equal(ILExporterFileTypes.Text, exporter.GetFileType());
            Assert.Equal("Export finished: 3 records", finished);
            // There is one log line per record with the running and total counts, plus one
            // time-left update per record.
            Assert.Equal(new[] { "Exported 1 of 3 records", "Exported 2 of 3 records", "Exported 3 of 3 records" }, log);
            Assert.Equal(3, timeLeft.Count);
            Assert.True(exporter.CopyTmpFileToOut());
            // The CSV rules at work: titles and text are double-quoted with inner quotes doubled,
            // and numbers are bare. A null date leaves an empty field. Dates follow the default
            // Mdy order, and a value at midnight is written without a time part.
            Assert.Equal("\"id\",\"name\",\"born\"\r\n"
                + "1,\"Ann\",\"12/31/1990\"\r\n"
                + "2.5,\"Bob \"\"B\"\" <b>\",\r\n"
                + "3,\"Cy, 'C'\",\"02/03/2001 04:05:06\"\r\n", File.ReadAllText(outFile));
        }

        [Fact]
        public void TxtUsesItsDelimitersAndTheDateOrder()
        {
            string text = File.ReadAllText(Export(ILExporterFileFormats.Txt, settings =>
            {
                settings.SetIncludeFieldsTitleFlag(false);
                settings.SetRecordDelimeter(ILRecordDelimeters.Lf);
                settings.SetDateOrder(ILDateOrders.Ymd);
            }));

            // With no qualifier, the quotes, comma and angle brackets pass through unchanged. Ymd
            // uses slashes, and the null date again gives an empty field before the LF.
            Assert.Equal("1\tAnn\t1990/12/31\n2.5\tBob \"B\" <b>\t\n3\tCy, 'C'\t2001/02/03 04:05:06\n", text);
        }

        [Fact]
        public void HtmlWritesOneEscapedTable()
        {
            string html = File.ReadAllText(Export(ILExporterFileFormats.Html));

            Assert.Contains("<tr><th>id</th><th>name</th><th>born</th></tr>", html);
            Assert.Contains("<td>Bob &quot;B&quot; &lt;b&gt;</td>", html);
            // Splitting on "<tr>" gives one piece more than the number of rows: one title row plus
            // three records makes 4.
            Assert.Equal(4, html.Split(new[] { "<tr>" }, StringSplitOptions.None).Length - 1);
        }

        [Fact]
        public void XmlWritesElementsOrAttributes()
        {
            var elements = System.Xml.Linq.XDocument.Load(Export(ILExporterFileFormats.Xml));
            var attributes = System.Xml.Linq.XDocument.Load(Export(ILExporterFileFormats.Xml, settings => settings.SetUseXmlAtributesFormatFlag(true)));

            Assert.Equal("people", elements.Root.Name.LocalName);
            // FirstNode.NextNode is the second row element, so its name child shows the quotes and
            // brackets restored after XML escaping.
            Assert.Equal("Bob \"B\" <b>", (string)((System.Xml.Linq.XElement)elements.Root.FirstNode.NextNode).Element("name"));
            // In attribute mode each field becomes an attribute of the row element instead of a
            // child element.
            Assert.Equal("Ann", (string)((System.Xml.Linq.XElement)attributes.Root.FirstNode).Attribute("name"));
            // An empty table name falls back to the root name "Table".
            Assert.Equal("Table", System.Xml.Linq.XDocument.Load(Export(ILExporterFileFormats.Xml, null, Harvest(""))).Root.Name.LocalName);
        }

        [Fact]
        public void JsonWritesAnArrayOfObjects()
        {
            string json = File.ReadAllText(Export(ILExporterFileFormats.Json));

            // Numbers stay unquoted, inner quotes in text are escaped with a backslash, and a null
            // date becomes JSON null. Dates use the same Mdy text as CSV, and each object sits on
            // its own line indented by two spaces.
            Assert.Equal("[\n  {\"id\": 1, \"name\": \"Ann\", \"born\": \"12/31/1990\"},\n"
                + "  {\"id\": 2.5, \"name\": \"Bob \\\"B\\\" <b>\", \"born\": null},\n"
                + "  {\"id\": 3, \"name\": \"Cy, 'C'\", \"born\": \"02/03/2001 04:05:06\"}\n]\n", json);
        }

        [Fact]
        public void SqlQuotesForTheDestination()
        {
            string mssql = File.ReadAllText(Export(ILExporterFileFormats.Sql, settings => settings.SetDbType(ProductDatabase.mssql)));
            string postgre = File.ReadAllText(Export(ILExporterFileFormats.Sql, settings => settings.SetDbType(ProductDatabase.postgre)));

            // Names are quoted for the chosen product: brackets for MSSQL and double quotes for
            // PostgreSQL. Dates are written year-first with dashes, and each statement ends with a
            // semicolon and CRLF.
            Assert.StartsWith("INSERT INTO [people] ([id], [name], [born]) VALUES (1, 'Ann', '1990-12-31');\r\n", mssql);
            // Apostrophes inside text are doubled, the standard SQL string escape.
            Assert.Contains("VALUES (3, 'Cy, ''C''', '2001-02-03 04:05:06');", mssql);
            // Double quotes and angle brackets need no escape inside a single-quoted literal, and
            // a null becomes the bare NULL keyword.
            Assert.Contains("INSERT INTO \"people\" (\"id\", \"name\", \"born\") VALUES (2.5, 'Bob \"B\" <b>', NULL);", postgre);
        }

        [Fact]
        public void SqlLiteralsLoadIntoEachEngine()
        {
            string mysql = File.ReadAllText(Export(ILExporterFileFormats.Sql, settings =>
            {
                settings.SetDbType(ProductDatabase.mysql);
                // The Dmy order set here does not reach the SQL output, which still writes
                // year-first dates.
                settings.SetDateOrder(ILDateOrders.Dmy);
            }, Harvest("harvest")));
            string postgre = File.ReadAllText(Export(ILExporterFileFormats.Sql, settings => settings.SetDbType(ProductDatabase.postgre), Harvest("harvest")));

            // Booleans become 1 for MySQL and TRUE for PostgreSQL. Binary values become X'..' hex
            // for MySQL and the '\x..' bytea escape for PostgreSQL.
            Assert.EndsWith("VALUES ('rye', 12.75, 1, '2023-09-14 06:07:08', X'CAFE', NULL);\r\n", mysql);
            Assert.EndsWith("VALUES ('rye', 12.75, TRUE, '2023-09-14 06:07:08', '\\xCAFE', NULL);\r\n", postgre);
        }

        [Theory]
        [InlineData(ILExporterFileFormats.Xls)]
        [InlineData(ILExporterFileFormats.Xlsx)]
        public void WorkbooksAreReadBack(ILExporterFileFormats format)
        {
            string file = Export(format);
            IWorkbook workbook;
            using (FileStream stream = File.OpenRead(file))
            {
                // HSSF reads the older .xls format and XSSF reads .xlsx.
                workbook = format == ILExporterFileFormats.Xls ? (IWorkbook)new HSSFWorkbook(stream) : new XSSFWorkbook(stream);
            }

            // The sheet is named after the table. Row 0 holds the titles, so records start at row
            // 1 and the fractional id sits in row 2.
            ISheet sheet = workbook.GetSheet("people");
            Assert.Equal("name", sheet.GetRow(0).GetCell(1).StringCellValue);
            Assert.Equal(2.5, sheet.GetRow(2).GetCell(0).NumericCellValue);
            Assert.Equal("Cy, 'C'", sheet.GetRow(3).GetCell(1).StringCellValue);
            // Dates are stored as numeric cells carrying a date value, not as text.
            Assert.Equal(CellType.Numeric, sheet.GetRow(3).GetCell(2).CellType);
            Assert.Equal(new DateTime(2001, 2, 3, 4, 5, 6), sheet.GetRow(3).GetCell(2).DateCellValue);

            using (FileStream stream = File.OpenRead(Export(format, null, Harvest("2023/24 harvest"))))
            {
                workbook = format == ILExporterFileFormats.Xls ? (IWorkbook)new HSSFWorkbook(stream) : new XSSFWorkbook(stream);
            }
            // A slash is not allowed in a sheet name, so it is replaced by a space.
            Assert.Equal("2023 24 harvest", workbook.GetSheetAt(0).SheetName);
        }

        [Fact]
        public void ARangeAppendedToTheOutput()
        {
            // The range is 1-based and inclusive: {2, 2} exports only the second record, after the
            // title row.
            string outFile = Export(ILExporterFileFormats.Csv, settings => settings.SetRange(new List<int> { 2, 2 }));
            ILExporterSettings settings2 = new ILExporterSettings();
            settings2.SetIncludeFieldsTitleFlag(false);
            settings2.SetIsAppendFlag(true);
            // {3, 9} runs past the three records and stops at the last one. With append on and
            // titles off, that record is added under the first export's output.
            settings2.SetRange(new List<int> { 3, 9 });
            ILExporter exporter = new ILExporter(People(), settings2, outFile);
            Run(exporter);

            Assert.True(exporter.CopyTmpFileToOut());
            Assert.Equal("\"id\",\"name\",\"born\"\r\n2.5,\"Bob \"\"B\"\" <b>\",\r\n3,\"Cy, 'C'\",\"02/03/2001 04:05:06\"\r\n", File.ReadAllText(outFile));
        }

        [Fact]
        public void PauseHoldsTheWorkerAndAbortStopsIt()
        {
            ILExporter exporter = new ILExporter(People(), new ILExporterSettings(), OutFile(".csv"));
            ManualResetEvent done = new ManualResetEvent(false);
            string finished = null;
            exporter.ExportingFinished += (sender, args) => { finished = (string)sender; done.Set(); };

            // Pausing before Start makes the worker wait at once, so no finish arrives within 300
            // ms until Resume.
            exporter.Pause();
            exporter.Start();
            Assert.False(done.WaitOne(300));
            exporter.Resume();
            Assert.True(done.WaitOne(10000));
            Assert.Equal("Export finished: 3 records", finished);

            ILExporter aborted = new ILExporter(People(), new ILExporterSettings(), OutFile(".csv"));
            done.Reset();
            aborted.ExportingFinished += (sender, args) => { finished = (string)sender; done.Set(); };
            aborted.Pause();
            aborted.Start();
            // Abort also ends a paused export, reports "Export aborted" and leaves no file to
            // copy.
            aborted.Abort();
            Assert.True(done.WaitOne(10000));
            Assert.Equal("Export aborted", finished);
            Assert.False(aborted.CopyTmpFileToOut());
        }

        [Fact]
        public void StartAfterAbortExportsAllRows()
        {
            ILExporter exporter = new ILExporter(People(), new ILExporterSettings(), OutFile(".csv"));
            ManualResetEvent aborted = new ManualResetEvent(false);
            exporter.ExportingFinished += (sender, args) => aborted.Set();
            exporter.Pause();
            exporter.Start();
            exporter.Abort();
            Assert.True(aborted.WaitOne(10000));

            // The same exporter can be started again after an abort and then exports all three
            // records from the beginning. The first handler stays attached and simply fires again.
            Assert.Equal("Export finished: 3 records", Run(exporter));
        }

        [Fact]
        public void CopyIntoAMissingFolderFails()
        {
            ILExporter exporter = new ILExporter(People(), new ILExporterSettings(), Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "out.csv"));
            Run(exporter);

            // The copy does not create missing folders; it reports false instead of throwing.
            Assert.False(exporter.CopyTmpFileToOut());
        }
    }
}
