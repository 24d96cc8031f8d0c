/*
 * Holds the state of one foreign key's options page: pointers to the current source and
 * destination tables, the key and the database, an image list and lists of index and field names.
 * Dispose only forwards to the base.
 */
using System.Windows.Forms;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;

namespace Interlayer.Options
{
    public class InterlayerForeignKeyOptions : InterlayerConfigOptions
    {
        protected unsafe CFDTableInfo* m_pCurTableInfoDest;
        protected unsafe CFDTableInfo* m_pCurTableInfo;
        protected unsafe CFDForeignKeyInfo* m_pCurForeignKeyInfo;
        protected unsafe CFDDatabaseInfo* m_pCurDatabaseInfo;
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
