/*
 * Option page for the set of queries. Load records the tree element, the settings and their source
 * and destination structures, returning whether an element was given. CutQuerysNames runs over
 * _queryiEnumerator, which the caller must supply, and has native code shorten the name of each
 * query object it finds.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Interlayer.Settings;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using System.Collections;
using System.Data.Odbc;

namespace Interlayer.Options
{
    public class InterlayerQuerysOptions : InterlayerConfigOptions
    {
        public System.Windows.Forms.ImageList m_ImageList;
        public IEnumerator _queryiEnumerator;

        public override unsafe bool Load(CILTreeElement pElement, InterlayerSettings settings)
        {
            m_pElement = pElement;
            m_settings = settings;
            m_pStructureSrc = settings.m_pStructureSrc;
            m_pStructureDest = settings.m_pStructureDest;
            return pElement != null;
        }
        

        public unsafe void CutQuerysNames()
        {
            if (_queryiEnumerator != null)
            {
                // Restarting the enumerator lets the method be called again over the full
                // sequence.
                _queryiEnumerator.Reset();

                if (_queryiEnumerator.MoveNext())
                {
                    do
                    {
                        // The local shadows the m_pElement field, which is not touched.
                        CILTreeElement m_pElement = (CILTreeElement)(_queryiEnumerator.Current);

                        if (m_pElement == null)
                        {
                            // A null element stops processing of the remaining entries.
                            return;
                        }

                        CFDQueryInfo* ptr = (CFDQueryInfo*)m_pElement.m_pObject;

                        unsafe
                        {
                            // An element without an attached query object is passed over.
                            if (ptr != null)
                            {
                                NativeMethods.CutObjectName((CFDObjectInfo*)ptr);
                            }
                        }

                    } while (_queryiEnumerator.MoveNext());
                }
            }
        }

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

            base.Dispose(false);
        }
    }
}
