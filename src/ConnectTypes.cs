using System;

namespace Interlayer
{
  /// <summary>
  /// Types of grid columns.
  /// </summary>
  public enum ColumnType
  {
    /// <summary>
    /// The numeric values are fixed explicitly, so they must stay stable wherever they are stored
    /// or exchanged as integers.
    /// </summary>
    TEXTBOX = 0,
    CHECKBOX = 1,
    IMAGE = 2,
    BUTTON = 3,
    COMBOBOX = 4,
    LINK = 5,
    CUSTOM = 6,
    DATE = 7
  }

  /// <summary>
  /// Defines the major migration directions to try on the VAR being
  /// convert.
  /// </summary>
  public enum ConvertRole
  {
    /// <summary>
    /// The VAR is not to be convert.
    /// </summary>
    convNone = 0,
    /// <summary>
    /// The VAR is to be convert as a source.
    /// </summary>
    convSource,
    /// <summary>
    /// The VAR is to be convert as destination.
    /// </summary>
    convDestination,
  }

  /// <summary>
  /// The class defines the type of the cas and DBMS order in the settings dialog
  /// </summary>
  public enum DatabaseOnSettingsRole
  {
    /// <summary>
    /// The DBMS is neither slave nor master.
    /// </summary>
    dbroleNone = 0,
    /// <summary>
    /// The DBMS is master.
    /// </summary>
    dbroleMaster,
    /// <summary>
    /// The DBMS is slave.
    /// </summary>
    dbroleSlave,
  }


  /// <summary>
  /// Supported filter conditions for filter properties.
  /// </summary>
  public enum ILFilterCondition
  {
    /// <summary>
    /// Filter field equal to the value expression
    /// </summary>
    fdEqualTo = 0,
    /// <summary>
    /// Filter field not equal to the value expression
    /// </summary>
    fdNotEqualTo = 1,
    /// <summary>
    /// Filter field less than to the value expression
    /// </summary>
    fdLessThan = 2,
    /// <summary>
    /// Filter field less than or equal to the value expression
    /// </summary>
    fdLessOrEqualTo = 3,
    /// <summary>
    /// Filter field greater than to the value expression
    /// </summary>
    fdGreaterThan = 4,
    /// <summary>
    /// Filter field greater than or equal to the value expression
    /// </summary>
    fdGreaterOrEqualTo = 5,
  }

  /// <summary>
  /// Supported filter conditions for filter settings links.
  /// </summary>
  public enum ILFilterConditionAdd
  {
    /// <summary>
    /// Type filter AND 
    /// </summary>
    fdAnd = 0,
    /// <summary>
    /// Type filter OR 
    /// </summary>
    fdOR = 1,
  }

  /// <summary>
  /// Supported data types for fields. Extends the OLE Automation variant types defined in 'enum VariantType'.
  /// </summary>
  public enum IlDataTypes
  {
    /// <summary>
    /// Unset or unknown field type.
    /// </summary>
    fdTypeUnknown = -1,
    /// <summary>
    /// Field is a NULL
    /// </summary>
    fdTypeNULL = 0,
    /// <summary>
    /// Field is a binary value
    /// types.
    /// </summary>
    fdTypeBinary = 1,
    /// <summary>
    /// Field is a string value
    /// types.
    /// </summary>
    fdTypeText = 2,
    /// <summary>
    /// Field is a numeric value.
    /// </summary>
    fdTypeNumeric = 3,
    /// <summary>
    /// Field is a boolean value.
    /// NOTE: * This is typically stored in an 8-bit (byte) integer
    /// value where &quot;True&quot; ==/== 0xFF (255), and &quot;False&quot; ==/== 0x00.
    /// </summary>
    fdTypeBoolean = 4,
    /// <summary>
    /// Field is a date value.
    /// </summary>
    fdTypeDateTime = 5,
  }

  /// <summary>
  /// Supported data types categories for fields. Extends the OLE Automation variant types defined in 'enum VariantType'.
  /// </summary>
  public enum IlDataTypesCategories
  {
    /// <summary>
    /// Unset or unknown field type.
    /// </summary>
    fdUnknownCategories = -1,
    /// <summary>
    /// Field is a binary categories type
    /// types.
    /// </summary>
    fdBinaryCategories = 1,
    /// <summary>
    /// Field is a text categories type
    /// types.
    /// </summary>
    fdTextCategories = 2,
    /// <summary>
    /// Field is a numeric whole categories type
    /// types.
    /// </summary>
    fdNumericWholeCategories = 3,
    /// <summary>
    /// Field is a boolean categories type
    /// types.
    /// </summary>
    fdBooleanCategories = 4,
    /// <summary>
    /// Field is date categories type
    /// types.
    /// </summary>
    fdDateCategories = 5,
    /// <summary>
    /// Field is time categories type
    /// types.
    /// </summary>
    fdTimeCategories = 6,
    /// <summary>
    /// Field is numeric real categories type
    /// types.
    /// </summary>
    fdNumericRealCategories,
    /// <summary>
    /// Field is auto categories
    /// </summary>
    fdAutoCategories,
    /// <summary>
    /// Field is datetime categories type
    /// types.
    /// </summary>
    fdDateTimeCategories
  }


  /// <summary>
  /// Defines migration direction(s) support when migrating VARs.
  /// </summary>
  public enum MigrationDirectionType
  {
    /// <summary>
    /// Indicates support for no migration directions. This is typically used to describe a &quot;read-only&quot; VAR or nonexistant VAR.
    /// </summary>
    None = 0,
    /// <summary>
    /// Indicates supported for convertation migration (Source -----> Data Destination)
    /// </summary>
    Convertation,
    /// <summary>
    /// Indicates supported for synchronization migration (Source ---- Data ----Destination)
    /// </summary>
    Synchronization,
  }


  /// <summary>
  /// Defines the list of available schemas for migration
  /// </summary>
  public enum MigrationSchemaType
  {
    /// <summary>
    /// The schema type was not defined
    /// </summary>
    None = 0,

    /// <summary>
    /// The Master To Slave schema type 
    /// </summary>
    MasterToSlave = 1,

    /// <summary>
    /// The Bidirection schema type 
    /// </summary>
    Bedirection = 2,

    /// <summary>
    /// The Distribution schema type
    /// </summary>
    Distribution = 3,

    /// <summary>
    /// The Consalidation schema type 
    /// </summary>
    Consalidation = 4,

    /// <summary>
    /// The Synchro schema type 
    /// </summary>
    Sync = 5
  }

  /// <summary>
  /// Supported products on CAS types.
  /// </summary>
  public enum ProductDatabase
  {
    /// <summary>
    /// No product.
    /// </summary>
    none = 0,
    /// <summary>
    /// MySQL product.
    /// </summary>
    mysql = 1,
    /// <summary>
    /// Microsoft SQL Server product.
    /// </summary>
    mssql = 2,
    /// <summary>
    /// Oracle product.
    /// </summary>
    oracle = 3,
    /// <summary>
    /// Products are identified by these fixed integer codes. Dump variants (14-20) are listed apart
    /// from their live products, so code comparing products must treat, for example, mysql and
    /// mySQLDump as distinct values.
    /// </summary>
    postgre = 4,
    access = 5,
    azure = 6,
    db2 = 7,
    excel = 8,
    firebird = 9,
    foxpro = 10,
    sqlite = 11,
    accessDAO = 12,
    interbase = 13,
    mySQLDump = 14,
    postgreSQLDump = 15,
    mssqlDump = 16,
    foxProDump = 17,
    firebirdDump = 18,
    oracleDump = 19,
    db2Dump = 20
  }

  /// <summary>
  /// Supported products on CAS types.
  /// </summary>
  public enum ProductType
  {
    /// <summary>
    /// Unknown product.
    /// </summary>
    productUnknown = 0,
    /// <summary>
    /// MySQL product.
    /// </summary>
    productMySQL ,
    /// <summary>
    /// Microsoft SQL Server product.
    /// </summary>
    productMSSQL,
    /// <summary>
    /// Oracle product.
    /// </summary>
    productOracle
  };

  /// <summary>
  /// Defines icons available for use with the tree control.
  /// </summary>
  public enum TreeElementIcons
  {
    /// <summary>
    /// With no explicit values, each icon's value is its position (teiDatabase = 0, teiNode = 36).
    /// Inserting or reordering entries shifts every later value, so the order must match any image
    /// list indexed by these values. The E and W groups each repeat the ten base icons in the same
    /// order.
    /// </summary>
    teiDatabase,
    teiTables,
    teiTable,
    teiFields,
    teiField,
    teiIndexes,
    teiIndex,
    teiIndexP,
    teiForeignKeys,
    teiForeignKey,
    teiDatabaseE,
    teiTablesE,
    teiTableE,
    teiFieldsE,
    teiFieldE,
    teiIndexesE,
    teiIndexE,
    teiIndexPE,
    teiForeignKeysE,
    teiForeignKeyE,
    teiDatabaseW,
    teiTablesW,
    teiTableW,
    teiFieldsW,
    teiFieldW,
    teiIndexesW,
    teiIndexW,
    teiIndexPW,
    teiForeignKeysW,
    teiForeignKeyW,
    teiQuerys,
    teiQuerysW,
    teiQuerysE,
    teiQuery,
    teiQueryW,
    teiQueryE,
    teiNode,
  }

  /// <summary>
  /// Defines tree elements types on the migration tree.
  /// </summary>
  public enum TreeElementTypes
  {
    /// <summary>
    /// tetNode is implicitly 12. tetSchema (13) and tetProduct (14) are set explicitly and listed
    /// in reverse, so any new implicit member after tetNode would take 13 and collide with
    /// tetSchema.
    /// </summary>
    tetUnknown = 0,
    tetDatabase = 1,
    tetTables,
    tetTable,
    tetFields,
    tetField,
    tetIndexes,
    tetIndex,
    tetForeignKeys,
    tetForeignKey,
    tetQuerys,
    tetQuery,
    tetNode,
    tetProduct = 14,
    tetSchema = 13
  }


  /// <summary>
  /// Classifies tree nodes: tntConnect = 1 marks a connection node, tntCustom = 2 marks any other
  /// node kind.
  /// </summary>
  public enum TypeNodeTree
  {
    tntNone = 0,
    //  Connect Node in Tree
    tntConnect,
    tntCustom,
  }
}
