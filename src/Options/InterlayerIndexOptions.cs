/*
 * Holds the state of one index's options page: pointers to the current source and destination
 * tables and the index, an image list and lists of index and field names. Dispose only forwards to
 * the base.
 */
using System.Windows.Forms;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;

namespace Interlayer.Options
{
    public class InterlayerIndexOptions : InterlayerConfigOptions
    {
        protected unsafe CFDTableInfo* m_pCurTableInfoDest;
        protected unsafe CFDTableInfo* m_pCurTableInfo;
        protected unsafe CFDIndexInfo* m_pCurIndexInfo;
        public ImageList m_ImageList;
        public List<string> _stringIndexesList;
        public List<string> _stringFieldsList;

        public void Store(string sName, string sTableType, string sCharset)
        { }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool e)
        {
            base.Dispose(e);
        }
    }
}
