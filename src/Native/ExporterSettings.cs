// The exporter's settings block and its enums; the enums keep the values of the IL* enums of the
// ExporterAPI namespace.

public enum ExporterFileFormats { Txt = 0, Csv = 1, Html = 2, Xls = 3, Xlsx = 4, Sql = 5, Xml = 6, Json = 7, None = 8 }

public enum ExporterFileTypes { File = 0, Text = 1 }

public enum RecordDelimeters { Crlf = 0, Cr = 1, Lf = 2 }

public enum FieldDelimeters { NoneDelimeters = 0, Tab = 1, Comma = 2, Semicolon = 3, Space = 4 }

public enum TextQualifiers { NoneQualifiers = 0, Quotes = 1, DoubleQuotes = 2 }

public enum DateOrders { Mdy = 0, Dmy = 1, Ymd = 2, Ydm = 3, Dym = 4, Myd = 5 }

public enum ExporterSettingsParameterNames
{
    IsAppendN = 0,
    IncludeFieldsTitleN = 1,
    DataDelimeterN = 2,
    TimeDelimeterN = 3,
    DecimalSymbolN = 4,
    RecordDelimeterN = 5,
    FieldDelimeterN = 6,
    TextQualifierN = 7,
    DateOrderN = 8,
    UseXmlAtributesFormatN = 9
}

/// <summary>
/// What an export writes and how; at most the 136 bytes that its owner allocates.
/// </summary>
public unsafe struct FDExporterSettings
{
    public ExporterFileFormats FileFormat;
    public RecordDelimeters RecordDelimeter;
    public FieldDelimeters FieldDelimeter;
    public TextQualifiers TextQualifier;
    public DateOrders DateOrder;
    public DBTypes DbType;
    public int RangeFrom;
    public int RangeTo;
    public int CollumnListCount;
    public char DataDelimeter;
    public char TimeDelimeter;
    public char DecimalSymbol;
    public bool IsAppend;
    public bool IncludeFieldsTitle;
    public bool RangeMode;
    public bool UseXmlAtributesFormat;

    private static readonly ExporterFileFormats[] s_textFormats = { ExporterFileFormats.Txt, ExporterFileFormats.Csv };

    /// <summary>
    /// The formats that each setting applies to, by ExporterSettingsParameterNames.
    /// </summary>
    private static readonly ExporterFileFormats[][] s_access =
    {
        new[] { ExporterFileFormats.Txt, ExporterFileFormats.Csv, ExporterFileFormats.Html, ExporterFileFormats.Xml, ExporterFileFormats.Json, ExporterFileFormats.Sql },
        new[] { ExporterFileFormats.Txt, ExporterFileFormats.Csv, ExporterFileFormats.Html, ExporterFileFormats.Xls, ExporterFileFormats.Xlsx },
        s_textFormats, s_textFormats, s_textFormats, s_textFormats, s_textFormats, s_textFormats, s_textFormats,
        new[] { ExporterFileFormats.Xml },
    };

    public void Initialize()
    {
        this = default(FDExporterSettings);
        FileFormat = ExporterFileFormats.Csv;
        RecordDelimeter = RecordDelimeters.Crlf;
        FieldDelimeter = FieldDelimeters.Comma;
        TextQualifier = TextQualifiers.DoubleQuotes;
        IncludeFieldsTitle = true;
        DateOrder = DateOrders.Mdy;
        DataDelimeter = '/';
        TimeDelimeter = ':';
        DecimalSymbol = '.';
    }

    /// <summary>
    /// Sets the format's own delimiter and qualifier; the other formats keep theirs.
    /// </summary>
    public void ApplyFileFormat(ExporterFileFormats format)
    {
        if (format == ExporterFileFormats.Txt)
        {
            FieldDelimeter = FieldDelimeters.Tab;
            TextQualifier = TextQualifiers.NoneQualifiers;
        }
        else if (format == ExporterFileFormats.Csv)
        {
            FieldDelimeter = FieldDelimeters.Comma;
            TextQualifier = TextQualifiers.DoubleQuotes;
        }
    }

    /// <summary>
    /// Whether the setting applies to the current format.
    /// </summary>
    public bool GetAccessStatus(ExporterSettingsParameterNames parameter)
    {
        return System.Array.IndexOf(s_access[(int)parameter], FileFormat) >= 0;
    }

    /// <summary>
    /// Text for the text formats, File for the workbooks.
    /// </summary>
    public ExporterFileTypes GetFileType()
    {
        return FileFormat == ExporterFileFormats.Xls || FileFormat == ExporterFileFormats.Xlsx ? ExporterFileTypes.File : ExporterFileTypes.Text;
    }
}
