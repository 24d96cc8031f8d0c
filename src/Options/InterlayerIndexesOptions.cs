/*
 * Option page for index settings. Load only records the tree element, the settings and the
 * settings' source and destination structures, and reports success when an element was given.
 * CutIndexesName walks the index elements from the start and has native code shorten each index's
 * object name. Disposal passes straight to the base class.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Interlayer.Settings;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using System.Collections;

namespace Interlayer.Options
{
    public class InterlayerIndexesOptions : InterlayerConfigOptions
    {
        protected unsafe CFDTableInfo* m_pCurTableInfoDest;
        protected unsafe CFDTableInfo* m_pCurTableInfo;
        protected unsafe CFDIndexInfo* m_pCurIndexInfo;
        protected IEnumerator _indexesEnumerator;
        public System.Windows.Forms.ImageList m_ImageList;

        public override unsafe bool Load(CILTreeElement pElement, InterlayerSettings settings)
        {
            m_pElement = pElement;
            m_settings = settings;
            m_pStructureSrc = settings.m_pStructureSrc;
            m_pStructureDest = settings.m_pStructureDest;
            return pElement != null;
        }

        public unsafe void CutIndexesName()
        {
            if (_indexesEnumerator != null)
            {
                // Reset first so every call covers the whole sequence, whatever an earlier walk
                // left behind.
                _indexesEnumerator.Reset();

                if (_indexesEnumerator.MoveNext())
                {
                    do
                    {
                        // This local hides the field of the same name; the field is left as it is.
                        CILTreeElement m_pElement = (CILTreeElement)(_indexesEnumerator.Current);

                        if (m_pElement == null)
                        {
                            // A null entry ends the walk, so entries after it are not shortened.
                            return;
                        }

                        CFDIndexInfo* ptr = (CFDIndexInfo*)m_pElement.m_pObject;

                        unsafe
                        {
                            // Elements with no attached index object are skipped.
                            if (ptr != null)
                            {
                                NativeMethods.CutObjectName((CFDObjectInfo*)ptr);
                            }
                        }

                    } while (_indexesEnumerator.MoveNext());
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
