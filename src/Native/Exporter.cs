/*
 * Exports a native recordset to a file. FDExporter lives in native memory and holds the recordset,
 * the settings, three callback pointers, the output and temporary paths, and a handle to a managed
 * ExportWorker that Start, Pause, Resume and Abort are forwarded to. Start makes a new temporary
 * file and a background thread that walks the chosen rows, reporting progress and time left
 * through the callbacks, then writes those rows in the format from the settings and reports the
 * end. CopyTmpFileToOut moves the finished result to the output file. QuoteName quotes identifiers
 * for the SQL format.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Xml;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;

/// <summary>
/// The native exporter: writes a recordset to a temporary file in the chosen format on a worker
/// thread, then copies it to the output file.
/// </summary>
public unsafe struct FDExporter
{
    public CFDRecordset* m_pRecordset;
    public FDExporterSettings* m_pSettings;
    /// <summary>
    /// The three callbacks are Cdecl functions that take a pointer to a CString, as Report calls
    /// them.
    /// </summary>
    public IntPtr m_pfnWriteLog;
    public IntPtr m_pfnWriteTimeLeft;
    public IntPtr m_pfnFinished;
    public ATL.CString m_strOutFile;
    public ATL.CString m_strTmpFile;
    /// <summary>
    /// The struct sits in native memory that the garbage collector does not scan, so this GCHandle
    /// is what keeps the ExportWorker alive.
    /// </summary>
    public IntPtr m_hWorker;

    public static FDExporter* New(CFDRecordset* pRecordset, FDExporterSettings* pSettings, string outFile, IntPtr pfnWriteLog, IntPtr pfnWriteTimeLeft, IntPtr pfnFinished)
    {
        FDExporter* exporter = (FDExporter*)NativeMethods.New((uint)sizeof(FDExporter));
        exporter->m_pRecordset = pRecordset;
        exporter->m_pfnWriteLog = pfnWriteLog;
        exporter->m_pfnWriteTimeLeft = pfnWriteTimeLeft;
        exporter->m_pfnFinished = pfnFinished;
        exporter->m_strOutFile.SetString(outFile);
        exporter->m_hWorker = GCHandle.ToIntPtr(GCHandle.Alloc(new ExportWorker(exporter)));
        // SetSettings reads the recordset's field count, so it must run after m_pRecordset is set.
        exporter->SetSettings(pSettings);
        return exporter;
    }

    /// <summary>
    /// Resolves the handle on each use; every forwarding method goes through it.
    /// </summary>
    private ExportWorker Worker => (ExportWorker)GCHandle.FromIntPtr(m_hWorker).Target;

    /// <summary>
    /// Takes new settings; the export writes every column of the recordset.
    /// </summary>
    public void SetSettings(FDExporterSettings* pSettings)
    {
        m_pSettings = pSettings;
        // The column count is overwritten with the field count, so a recordset of 2 fields sets it
        // to 2 whatever it held before.
        pSettings->CollumnListCount = m_pRecordset->m_nFieldCount;
    }

    public ExporterFileTypes GetFileType() => m_pSettings->GetFileType();

    public void Start() => Worker.Start();

    public void Pause() => Worker.Pause();

    public void Resume() => Worker.Resume();

    public void Abort() => Worker.Abort();

    /// <summary>
    /// Copies a finished export to the output file, appended when IsAppend for the text types;
    /// false when there is nothing finished to copy or the copy fails.
    /// </summary>
    public bool CopyTmpFileToOut()
    {
        // False before Start, while the worker runs and after an abort, since only a completed
        // write sets Finished.
        if (!Worker.Finished)
        {
            return false;
        }
        try
        {
            string outFile = m_strOutFile.ToString();
            // Appending happens only when IsAppend is set and the type is Text; every other case
            // replaces the output file.
            if (m_pSettings->IsAppend && GetFileType() == ExporterFileTypes.Text)
            {
                File.AppendAllText(outFile, File.ReadAllText(m_strTmpFile.ToString()));
            }
            else
            {
                File.Copy(m_strTmpFile.ToString(), outFile, true);
            }
            return true;
        }
        catch (IOException)
        {
            return false;
        }
        catch (UnauthorizedAccessException)
        {
            return false;
        }
    }

    /// <summary>
    /// Calls one of the callbacks (a text for the log, the time left, or the end) with a text.
    /// </summary>
    internal void Report(IntPtr callback, string text)
    {
        // The text goes in a local CString whose address is passed to the callback.
        ATL.CString str = default(ATL.CString);
        str.SetString(text);
        try
        {
            ((delegate* unmanaged[Cdecl]<ATL.CString*, void>)callback)(&str);
        }
        finally
        {
            // Emptied even if the callback throws, so the callback must not keep the pointer after
            // it returns.
            str.Empty();
        }
    }
}

/// <summary>
/// The worker thread of an FDExporter and the writers of the formats.
/// </summary>
internal unsafe class ExportWorker
{
    private readonly FDExporter* m_pExporter;
    /// <summary>
    /// Starts signalled, so the worker runs until Pause resets the event and the row loop blocks in
    /// WaitOne.
    /// </summary>
    private readonly ManualResetEvent m_running = new ManualResetEvent(true);
    /// <summary>
    /// Volatile because Abort writes it on the caller's thread while the worker thread reads it.
    /// </summary>
    private volatile bool m_bAbort;
    private Thread m_thread;

    public volatile bool Finished;

    public ExportWorker(FDExporter* pExporter)
    {
        m_pExporter = pExporter;
    }

    public void Start()
    {
        // Each Start creates a new empty temporary file and records its path for CopyTmpFileToOut.
        string tmpFile = Path.GetTempFileName();
        m_pExporter->m_strTmpFile.SetString(tmpFile);
        Finished = false;
        m_bAbort = false;
        m_thread = new Thread(() => Run(tmpFile));
        // A background thread does not keep the process alive if the host exits during an export.
        m_thread.IsBackground = true;
        m_thread.Start();
    }

    public void Pause() => m_running.Reset();

    public void Resume() => m_running.Set();

    public void Abort()
    {
        m_bAbort = true;
        // Signals after setting the flag so a paused worker wakes, sees the abort and stops.
        m_running.Set();
    }

    private FDExporterSettings* Settings => m_pExporter->m_pSettings;

    private CFDRecordset* Recordset => m_pExporter->m_pRecordset;

    private void Run(string tmpFile)
    {
        // RangeFrom and RangeTo count from 1 and are clamped to the recordset. For 3 rows with a
        // range of 2 to 10, first is 1 and last is 2; an empty recordset or a range with From
        // above To leaves last below first, so no rows are taken.
        int first = 0;
        int last = Recordset->m_nRowCount - 1;
        if (Settings->RangeMode)
        {
            first = Math.Max(first, Settings->RangeFrom - 1);
            last = Math.Min(last, Settings->RangeTo - 1);
        }

        // Only row indices are collected here; Write reads the values later.
        List<int> rows = new List<int>();
        Stopwatch watch = Stopwatch.StartNew();
        for (int row = first; row <= last; row++)
        {
            m_running.WaitOne();
            if (m_bAbort)
            {
                break;
            }
            rows.Add(row);
            // Each row is one unit of progress: with first 1 and row 3, done is 3 of total.
            int done = row - first + 1;
            int total = last - first + 1;
            m_pExporter->Report(m_pExporter->m_pfnWriteLog, "Exported " + done + " of " + total + " records");
            // Average time per row so far times the rows left. For example, 50 of 200 rows done in
            // 10 seconds gives 0.2 seconds each times 150, so the callback shows 00:00:30.
            TimeSpan left = TimeSpan.FromTicks(watch.Elapsed.Ticks / done * (total - done));
            m_pExporter->Report(m_pExporter->m_pfnWriteTimeLeft, "Time left: " + left.ToString(@"hh\:mm\:ss"));
        }

        // After an abort nothing is written and Finished stays false, so CopyTmpFileToOut returns
        // false.
        if (m_bAbort)
        {
            m_pExporter->Report(m_pExporter->m_pfnFinished, "Export aborted");
            return;
        }
        Write(tmpFile, rows);
        // Set only after Write returns, so a copy never reads a half-written file.
        Finished = true;
        m_pExporter->Report(m_pExporter->m_pfnFinished, "Export finished: " + rows.Count + " records");
    }

    private void Write(string file, List<int> rows)
    {
        // Workbook formats write the file themselves; all others are built as text and saved at
        // once.
        switch (Settings->FileFormat)
        {
            case ExporterFileFormats.Xls:
            case ExporterFileFormats.Xlsx:
                WriteWorkbook(file, rows);
                return;
        }
        StringBuilder text = new StringBuilder();
        switch (Settings->FileFormat)
        {
            case ExporterFileFormats.Html:
                WriteHtml(text, rows);
                break;
            case ExporterFileFormats.Xml:
                WriteXml(text, rows);
                break;
            case ExporterFileFormats.Json:
                WriteJson(text, rows);
                break;
            case ExporterFileFormats.Sql:
                WriteSql(text, rows);
                break;
            // Any format not named above is written as delimited text.
            default:
                WriteDelimited(text, rows);
                break;
        }
        File.WriteAllText(file, text.ToString());
    }

    private string FieldName(int column) => Recordset->GetField(column)->m_Object.m_strName.ToString();

    /// <summary>
    /// The writers branch on the converted value's type: null, double, bool, DateTime, byte array
    /// or anything else.
    /// </summary>
    private object Value(int row, int column) => CFDVariant.ToObject(Recordset->GetValue(row, column));

    /// <summary>
    /// A value's text: dates in the date order with the date and time symbols, numbers with the
    /// decimal symbol, bytes in hexadecimal.
    /// </summary>
    private string Text(object value)
    {
        switch (value)
        {
            case null:
                return "";
            case DateTime date:
                string[] order = { "MM", "dd", "yyyy" };
                // DateOrder selects one of six orders of month, day and year. For example, order 2
                // is {2, 0, 1}, which with a '-' delimiter gives yyyy'-'MM'-'dd.
                int[][] orders = { new[] { 0, 1, 2 }, new[] { 1, 0, 2 }, new[] { 2, 0, 1 }, new[] { 2, 1, 0 }, new[] { 1, 2, 0 }, new[] { 0, 2, 1 } };
                int[] parts = orders[(int)Settings->DateOrder];
                // The delimiter is wrapped in single quotes so the format string treats it as a
                // literal and not as a format character such as '/' or ':'.
                string d = "'" + Settings->DataDelimeter + "'";
                string format = order[parts[0]] + d + order[parts[1]] + d + order[parts[2]];
                // A time is added only when it is not midnight, so a date-only value prints
                // without 00:00:00.
                if (date.TimeOfDay != TimeSpan.Zero)
                {
                    string t = "'" + Settings->TimeDelimeter + "'";
                    format += " HH" + t + "mm" + t + "ss";
                }
                return date.ToString(format, CultureInfo.InvariantCulture);
            case double number:
                // Formatted with '.' first and then swapped, so with a ',' symbol 3.5 becomes
                // "3,5".
                return number.ToString(CultureInfo.InvariantCulture).Replace('.', Settings->DecimalSymbol);
            case byte[] bytes:
                // BitConverter gives "0A-FF"; dropping the dashes leaves "0AFF".
                return BitConverter.ToString(bytes).Replace("-", "");
            default:
                return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }

    private void WriteDelimited(StringBuilder text, List<int> rows)
    {
        // The settings' enum values index these tables; for example, field delimiter 2 is a comma
        // and qualifier 2 is a double quote. Index 0 gives no delimiter or no qualifier.
        string[] fieldDelimeters = { "", "\t", ",", ";", " " };
        string[] recordDelimeters = { "\r\n", "\r", "\n" };
        string[] qualifiers = { "", "'", "\"" };
        string fieldDelimeter = fieldDelimeters[(int)Settings->FieldDelimeter];
        string recordDelimeter = recordDelimeters[(int)Settings->RecordDelimeter];
        string qualifier = qualifiers[(int)Settings->TextQualifier];
        // A qualifier inside the value is doubled, so Bob "B" with a double-quote qualifier
        // becomes "Bob ""B""".
        Func<string, string> qualify = value => qualifier.Length == 0 ? value : qualifier + value.Replace(qualifier, qualifier + qualifier) + qualifier;

        if (Settings->IncludeFieldsTitle)
        {
            for (int column = 0; column < Recordset->m_nFieldCount; column++)
            {
                text.Append(column > 0 ? fieldDelimeter : "").Append(qualify(FieldName(column)));
            }
            text.Append(recordDelimeter);
        }
        foreach (int row in rows)
        {
            for (int column = 0; column < Recordset->m_nFieldCount; column++)
            {
                object value = Value(row, column);
                string valueText = Text(value);
                // Only strings and dates are qualified; numbers, bools and bytes go out bare, and
                // null gives an empty unqualified field.
                text.Append(column > 0 ? fieldDelimeter : "").Append(value is string || value is DateTime ? qualify(valueText) : valueText);
            }
            text.Append(recordDelimeter);
        }
    }

    private void WriteHtml(StringBuilder text, List<int> rows)
    {
        // The table name and every field name and value are HTML-encoded, so markup characters in
        // the data cannot open tags.
        text.Append("<html><head><meta charset=\"utf-8\"><title>").Append(WebUtility.HtmlEncode(Recordset->m_strTableName.ToString())).Append("</title></head><body><table>\n");
        if (Settings->IncludeFieldsTitle)
        {
            text.Append("<tr>");
            for (int column = 0; column < Recordset->m_nFieldCount; column++)
            {
                text.Append("<th>").Append(WebUtility.HtmlEncode(FieldName(column))).Append("</th>");
            }
            text.Append("</tr>\n");
        }
        foreach (int row in rows)
        {
            text.Append("<tr>");
            for (int column = 0; column < Recordset->m_nFieldCount; column++)
            {
                text.Append("<td>").Append(WebUtility.HtmlEncode(Text(Value(row, column)))).Append("</td>");
            }
            text.Append("</tr>\n");
        }
        text.Append("</table></body></html>\n");
    }

    private void WriteXml(StringBuilder text, List<int> rows)
    {
        text.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n");
        // An XmlWriter over a StringBuilder would declare utf-16, so its declaration is omitted
        // and the utf-8 one above is used, matching File.WriteAllText.
        using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true }))
        {
            string tableName = Recordset->m_strTableName.ToString();
            // EncodeLocalName escapes characters not allowed in an XML name, so a space becomes
            // _x0020_; an empty table name becomes Table.
            writer.WriteStartElement(tableName.Length == 0 ? "Table" : XmlConvert.EncodeLocalName(tableName));
            foreach (int row in rows)
            {
                writer.WriteStartElement("Row");
                for (int column = 0; column < Recordset->m_nFieldCount; column++)
                {
                    object value = Value(row, column);
                    string name = XmlConvert.EncodeLocalName(FieldName(column));
                    if (Settings->UseXmlAtributesFormat)
                    {
                        // In attribute form a null value leaves the attribute out, while element
                        // form writes an empty element for it.
                        if (value != null)
                        {
                            writer.WriteAttributeString(name, Text(value));
                        }
                    }
                    else
                    {
                        writer.WriteElementString(name, Text(value));
                    }
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
    }

    private void WriteJson(StringBuilder text, List<int> rows)
    {
        text.Append('[');
        foreach (int row in rows)
        {
            // Rows are unique and in increasing order, so only the first row equals rows[0] and
            // goes without a leading comma; no rows give "[" followed by "]".
            text.Append(row == rows[0] ? "\n  {" : ",\n  {");
            for (int column = 0; column < Recordset->m_nFieldCount; column++)
            {
                object value = Value(row, column);
                text.Append(column > 0 ? ", " : "").Append(JsonString(FieldName(column))).Append(": ");
                if (value == null)
                {
                    text.Append("null");
                }
                else if (value is double number)
                {
                    // Round-trip formatting keeps every digit, so the number reads back as the
                    // same double.
                    text.Append(number.ToString("R", CultureInfo.InvariantCulture));
                }
                else if (value is bool flag)
                {
                    text.Append(flag ? "true" : "false");
                }
                else
                {
                    // Other values become JSON strings through Text, so dates follow the date
                    // settings and bytes are hexadecimal.
                    text.Append(JsonString(Text(value)));
                }
            }
            text.Append('}');
        }
        text.Append("\n]\n");
    }

    private static string JsonString(string value)
    {
        StringBuilder text = new StringBuilder("\"");
        foreach (char c in value)
        {
            if (c == '"' || c == '\\')
            {
                text.Append('\\').Append(c);
            }
            else if (c < ' ')
            {
                text.Append("\\u").Append(((int)c).ToString("x4"));
            }
            else
            {
                text.Append(c);
            }
        }
        return text.Append('"').ToString();
    }

    /// <summary>
    /// An INSERT per row, for the destination database to run: identifiers and literals quoted
    /// for its engine, dates in the SQL form whatever the date order.
    /// </summary>
    private void WriteSql(StringBuilder text, List<int> rows)
    {
        DBTypes dbType = Settings->DbType;
        StringBuilder columns = new StringBuilder();
        for (int column = 0; column < Recordset->m_nFieldCount; column++)
        {
            columns.Append(column > 0 ? ", " : "").Append(NativeMethods.QuoteName(dbType, FieldName(column)));
        }
        // Built once for all rows. For a MySQL table named people with id and name, it gives
        // INSERT INTO `people` (`id`, `name`) VALUES (.
        string insert = "INSERT INTO " + NativeMethods.QuoteName(dbType, Recordset->m_strTableName.ToString()) + " (" + columns + ") VALUES (";
        foreach (int row in rows)
        {
            text.Append(insert);
            for (int column = 0; column < Recordset->m_nFieldCount; column++)
            {
                object value = Value(row, column);
                text.Append(column > 0 ? ", " : "");
                if (value == null)
                {
                    text.Append("NULL");
                }
                else if (value is double number)
                {
                    // Always uses '.', whatever DecimalSymbol is set to, so the engine can parse
                    // the number.
                    text.Append(number.ToString(CultureInfo.InvariantCulture));
                }
                else if (value is bool flag)
                {
                    // PostgreSQL gets TRUE and FALSE; the other engines get 1 and 0.
                    text.Append(dbType == DBTypes.dbtPostgre ? (flag ? "TRUE" : "FALSE") : (flag ? "1" : "0"));
                }
                else if (value is byte[])
                {
                    // Bytes 0A FF become 0x0AFF for MSSQL and Azure, '\x0AFF' for PostgreSQL and
                    // X'0AFF' for the others.
                    text.Append(dbType == DBTypes.dbtMSSQL || dbType == DBTypes.dbtAzure ? "0x" + Text(value) : (dbType == DBTypes.dbtPostgre ? "'\\x" : "X'") + Text(value) + "'");
                }
                else if (value is DateTime date)
                {
                    // Dates ignore the date-order settings and use the year-month-day form,
                    // without the time at midnight.
                    text.Append('\'').Append(date.ToString(date.TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)).Append('\'');
                }
                else
                {
                    // Single quotes are doubled, so O'Hara becomes 'O''Hara'; for MySQL,
                    // backslashes are doubled too, since MySQL reads them as escapes in literals.
                    string literal = Text(value).Replace("'", "''");
                    text.Append('\'').Append(dbType == DBTypes.dbtMyODBC ? literal.Replace("\\", "\\\\") : literal).Append('\'');
                }
            }
            text.Append(");\r\n");
        }
    }

    private void WriteWorkbook(string file, List<int> rows)
    {
        // Xls gets the binary HSSF workbook and Xlsx the XSSF one.
        IWorkbook workbook = Settings->FileFormat == ExporterFileFormats.Xls ? (IWorkbook)new HSSFWorkbook() : new XSSFWorkbook();
        // CreateSafeSheetName replaces characters a sheet name cannot hold and shortens the name
        // to the allowed length.
        ISheet sheet = workbook.CreateSheet(WorkbookUtil.CreateSafeSheetName(Recordset->m_strTableName.ToString()));
        // One shared style serves every date cell instead of adding a style per cell.
        ICellStyle dateStyle = workbook.CreateCellStyle();
        dateStyle.DataFormat = workbook.CreateDataFormat().GetFormat("yyyy-mm-dd hh:mm:ss");
        // Sheet rows count apart from recordset rows, because the title takes row 0 and the range
        // may start past row 0.
        int sheetRow = 0;
        if (Settings->IncludeFieldsTitle)
        {
            IRow titles = sheet.CreateRow(sheetRow++);
            for (int column = 0; column < Recordset->m_nFieldCount; column++)
            {
                titles.CreateCell(column).SetCellValue(FieldName(column));
            }
        }
        foreach (int row in rows)
        {
            IRow cells = sheet.CreateRow(sheetRow++);
            for (int column = 0; column < Recordset->m_nFieldCount; column++)
            {
                object value = Value(row, column);
                ICell cell = cells.CreateCell(column);
                // Numbers, bools and dates keep their cell types; other non-null values are stored
                // as text, and null leaves the created cell blank.
                if (value is double number)
                {
                    cell.SetCellValue(number);
                }
                else if (value is bool flag)
                {
                    cell.SetCellValue(flag);
                }
                else if (value is DateTime date)
                {
                    cell.SetCellValue(date);
                    cell.CellStyle = dateStyle;
                }
                else if (value != null)
                {
                    cell.SetCellValue(Text(value));
                }
            }
        }
        // File.Create overwrites the temporary file that Start created.
        using (FileStream stream = File.Create(file))
        {
            workbook.Write(stream);
        }
    }
}

internal static partial class NativeMethods
{
    /// <summary>
    /// An identifier quoted for the engine: backquotes for MySQL, brackets for MSSQL, Azure and
    /// Access, double quotes otherwise.
    /// </summary>
    public static string QuoteName(DBTypes dbType, string name)
    {
        // The closing quote character is doubled inside the name, so a]b becomes [a]]b] for MSSQL.
        switch (dbType)
        {
            case DBTypes.dbtMyODBC:
                return "`" + name.Replace("`", "``") + "`";
            case DBTypes.dbtMSSQL:
            case DBTypes.dbtAzure:
            case DBTypes.dbtAccess:
                return "[" + name.Replace("]", "]]") + "]";
            default:
                return "\"" + name.Replace("\"", "\"\"") + "\"";
        }
    }
}
