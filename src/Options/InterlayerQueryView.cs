/*
 * Keeps a source database type and native source and destination query records for a query view.
 * It adds no loading, and both disposal branches forward the flag to the base class from a finally
 * block after an empty try.
 */
using System.Xml.Serialization;
using Interlayer.Settings;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;

namespace Interlayer.Options
{
    public class InterlayerQueryView : InterlayerConfigOptions
    {
        protected DBTypes m_nSrcDBType;
        public unsafe CFDQueryInfo* m_pSourceQueryInfo;
        public unsafe CFDQueryInfo* m_pDestQueryInfo;

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool bDisposing)
        {
            if (bDisposing)
            {
                try
                {
                }
                finally
                {
                    base.Dispose(true);
                }

                return;
            }

            try
            {
            }
            finally
            {
                base.Dispose(false);
            }
        }
    }
}
