/*
 * Builds native engine values, fields and recordsets in unmanaged memory for the tests. Value
 * turns a managed object into a variant, Field names and types a field, and Recordset fills a
 * table column by column, making one field per name and one variant per cell through Value.
 * Numbers supplies a two-column table of any size.
 */
using System;

namespace Interlayer.Tests
{
    /// <summary>
    /// Builds the engine's structures in memory, as the engine would.
    /// </summary>
    internal static unsafe class Native
    {
        public static CFDVariant* Value(object value)
        {
            CFDVariant* variant = (CFDVariant*)NativeMethods.New((uint)sizeof(CFDVariant));
            switch (value)
            {
                case null:
                    return CFDVariant.ConstructNull(variant, DataTypes.fdText);
                case string text:
                    return CFDVariant.ConstructText(variant, text);
                case bool flag:
                    return CFDVariant.Construct(variant, flag ? 1 : 0, DataTypes.fdBoolean);
                case DateTime date:
                    return CFDVariant.Construct(variant, date.ToOADate(), DataTypes.fdDateTime);
                case byte[] bytes:
                    return CFDVariant.ConstructBytes(variant, bytes);
                default:
                    return CFDVariant.Construct(variant, Convert.ToDouble(value), DataTypes.fdNumeric);
            }
        }

        public static CFDFieldInfo* Field(string name, DataTypes type, DBTypes dbType = DBTypes.dbtMyODBC)
        {
            CFDFieldInfo* field = CFDObjectInfo.New<CFDFieldInfo>(name, dbType);
            field->m_nType = type;
            return field;
        }

        /// <summary>
        /// A recordset of the given field names and types, with rows of values.
        /// </summary>
        public static CFDRecordset* Recordset(string table, string[] names, DataTypes[] types, params object[][] rows)
        {
            // Sized up front from the name and row counts. types must be at least as long as
            // names, and every row must hold at least names.Length values, or the indexing below
            // throws.
            CFDRecordset* recordset = CFDRecordset.New(table, names.Length, rows.Length);
            for (int column = 0; column < names.Length; column++)
            {
                recordset->SetField(column, Field(names[column], types[column]));
                for (int row = 0; row < rows.Length; row++)
                {
                    recordset->SetValue(row, column, Value(rows[row][column]));
                }
            }
            return recordset;
        }

        public static CFDRecordset* Numbers(int rowCount)
        {
            object[][] rows = new object[rowCount][];
            for (int row = 0; row < rowCount; row++)
            {
                // Row n holds n and "row n"; for example, row 2 is (2, "row 2"), and the 2 is
                // stored as numeric 2.0.
                rows[row] = new object[] { row, "row " + row };
            }
            return Recordset("numbers", new[] { "id", "name" }, new[] { DataTypes.fdNumeric, DataTypes.fdText }, rows);
        }
    }
}
