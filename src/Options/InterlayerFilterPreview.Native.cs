namespace Interlayer.Options
{
    public partial class InterlayerFilterPreview
    {
        /// <summary>
        /// The number of the recordset's columns; 0 without a recordset.
        /// </summary>
        public unsafe int GetColumnCount()
        {
            return m_pRecordset == null ? 0 : m_pRecordset->m_nFieldCount;
        }

        /// <summary>
        /// The text of a value of the recordset; empty out of its range.
        /// </summary>
        public unsafe string GetValue(int iRow, int iColumn)
        {
            if (m_pRecordset == null || iRow < 0 || iRow >= m_pRecordset->m_nRowCount || iColumn < 0 || iColumn >= m_pRecordset->m_nFieldCount)
            {
                return "";
            }
            return new string(Module1.VariantGetString(m_pRecordset->GetValue(iRow, iColumn)));
        }

        /// <summary>
        /// Releases the recordset, table, table set and connection, and forgets them.
        /// </summary>
        public unsafe void Cleanup()
        {
            if (m_pRecordset != null)
            {
                CFDRecordset.Release(m_pRecordset);
                m_pRecordset = null;
            }
            NativeMethods.Delete(m_pTable);
            m_pTable = null;
            NativeMethods.Delete(m_pTableSet);
            m_pTableSet = null;
            NativeMethods.Delete(m_pDatabaseConnection);
            m_pDatabaseConnection = null;
        }
    }
}
