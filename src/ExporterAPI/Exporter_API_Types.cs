namespace ExporterAPI 
{
  /// <summary>
  /// Bulk convert source type
  /// </summary>
  public enum ConvertState
  {
    /// <summary>
    /// File
    /// </summary>
    File = 0,
    /// <summary>
    /// Text
    /// </summary>
    Text = 1
  }
  /// <summary>
  /// Представляет порядок даты
  /// </summary>
  public enum ILDateOrders
  {
    /// <summary>
    /// Месяц - День - Год
    /// </summary>
    Mdy = 0,
    /// <summary>
    /// День - Месяц - Год
    /// </summary>
    Dmy = 1,
    /// <summary>
    /// Год - Месяц - День
    /// </summary>
    Ymd = 2,
    /// <summary>
    /// Год - День - Месяц
    /// </summary>
    Ydm = 3,
    /// <summary>
    /// День - Год - Месяц
    /// </summary>
    Dym = 4,
    /// <summary>
    /// Месяц - Год - День
    /// </summary>
    Myd = 5
  }
  /// <summary>
  /// Типы файлов вывода выгрузки
  /// </summary>
  public enum ILExporterFileFormats
  {
    /// <summary>
    /// Xml type
    /// </summary>
    Xml = 6,
    /// <summary>
    /// Sql type
    /// </summary>
    Sql = 5,
    /// <summary>
    /// Text type
    /// </summary>
    Txt = 0,
    /// <summary>
    /// None type
    /// </summary>
    None = 8,
    /// <summary>
    /// Json type
    /// </summary>
    Json = 7,
    /// <summary>
    /// Microsoft Excel 2007 type (*.xlsx)
    /// </summary>
    Xlsx = 4,
    /// <summary>
    /// Microsoft Excel type (*.xls)
    /// </summary>
    Xls = 3,
    /// <summary>
    /// Html type
    /// </summary>
    Html = 2,
    /// <summary>
    /// CSV type
    /// </summary>
    Csv = 1
  }
  /// <summary>
  /// Типы файлов вывода выгрузки
  /// </summary>
  public enum ILExporterFileTypes
  {
    /// <summary>
    /// File - Запись импорта осуществляется на все типы файлов кроме Text
    /// </summary>
    File = 0,
    /// <summary>
    /// Text - Запись импорта осуществляется на текстовые типы файлов
    /// </summary>
    Text = 1
  }
  /// <summary>
  /// Enumerator containing the names of export Url settings parameters
  /// </summary>
  public enum ILExporterSettingsParameterNames
  {
    /// <summary>
    /// ParIsAppend uses output parameter
    /// </summary>
    IsAppendN = 0,
    /// <summary>
    /// ParIncludeFieldsTitle uses output parameter
    /// </summary>
    IncludeFieldsTitleN = 1,
    /// <summary>
    /// ParDataDelimeter uses output parameter
    /// </summary>
    DataDelimeterN = 2,
    /// <summary>
    /// ParTimeDelimeter uses output parameter
    /// </summary>
    TimeDelimeterN = 3,
    /// <summary>
    /// ParDecimalSymbol uses output parameter
    /// </summary>
    DecimalSymbolN = 4,
    /// <summary>
    /// ParRecordDelimeter uses output parameter
    /// </summary>
    RecordDelimeterN = 5,
    /// <summary>
    /// ParFieldDelimeter uses output parameter
    /// </summary>
    FieldDelimeterN = 6,
    /// <summary>
    /// ParTextQualifier uses output parameter
    /// </summary>
    TextQualifierN = 7,
    /// <summary>
    /// ParDateOrder uses output parameter
    /// </summary>
    DateOrderN = 8,
    /// <summary>
    /// ParUseAtributsFormat uses output parameter
    /// </summary>
    UseXmlAtributesFormatN = 9
  }
  /// <summary>
  /// Типы разделителей полей выгрузки
  /// </summary>
  public enum ILFieldDelimeters
  {
    /// <summary>
    /// Tab - Обозначение отступа
    /// </summary>
    Tab = 1,
    /// <summary>
    /// Space - Пробел
    /// </summary>
    Space = 4,
    /// <summary>
    /// Semicolon - Точка с запятой
    /// </summary>
    Semicolon = 3,
    /// <summary>
    /// Comma - Запятая
    /// </summary>
    Comma = 2,
    /// <summary>
    /// NoneDelimeters - Без разделителей
    /// </summary>
    NoneDelimeters = 0
  }
  /// <summary>
  /// Типы записей выгрузки
  /// </summary>
  public enum ILRecordDelimeters
  {
    /// <summary>
    /// Lf - Перевод строки
    /// </summary>
    Lf = 2,
    /// <summary>
    /// Cr - Возврат каретки
    /// </summary>
    Cr = 1,
    /// <summary>
    /// Crlf - по умолчанию
    /// </summary>
    Crlf = 0
  }
  /// <summary>
  /// Типы ковычек выгрузки
  /// </summary>
  public enum ILTextQualifiers
  {
    /// <summary>
    /// DoubleQuotes - Двойные кавычки (")
    /// </summary>
    DoubleQuotes = 2,
    /// <summary>
    /// Quotes - Одинарные кавычки (')
    /// </summary>
    Quotes = 1,
    /// <summary>
    /// NoneQualifiers - NoneQualifiers
    /// </summary>
    NoneQualifiers = 0
  }
}
