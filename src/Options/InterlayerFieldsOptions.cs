/*
 * Supports the fields list page. Load stores the element, settings and structure pointers as the
 * base does, and CutFieldsNames passes the native field object behind each tree element of
 * _fieldsiEnumerator to NativeMethods.CutObjectName.
 */
using System.Collections;
using System.Windows.Forms;
using Interlayer.Settings;
using System.Runtime.ExceptionServices;

namespace Interlayer.Options
{
    public class InterlayerFieldsOptions : InterlayerConfigOptions
    {
        public ImageList m_ImageList;
        public IEnumerator _fieldsiEnumerator;

        public override bool Load(CILTreeElement pElement, InterlayerSettings settings)
        {
            m_pElement = pElement;
            m_settings = settings;

            unsafe
            {
                m_pStructureSrc = settings.m_pStructureSrc;
                m_pStructureDest = settings.m_pStructureDest;
            }

            // Unlike the base, the result reports whether an element was given; settings must
            // still be non-null.
            return pElement != null;
        }

        public unsafe void CutFieldsNames()
        {
            if (_fieldsiEnumerator != null)
            {
                // Reset first so every call walks the whole sequence from the start.
                _fieldsiEnumerator.Reset();

                if (_fieldsiEnumerator.MoveNext())
                {
                    do
                    {
                        var treeElement = (CILTreeElement)_fieldsiEnumerator.Current;

                        // A null entry ends the walk; entries whose object is null are skipped,
                        // but the walk goes on.
                        if (treeElement == null)
                        {
                            break;
                        }

                        var fieldInfo = (CFDFieldInfo*)treeElement.m_pObject;

                        if (fieldInfo != null)
                        {
                            NativeMethods.CutObjectName((CFDObjectInfo*)fieldInfo);
                        }
                    }
                    while (_fieldsiEnumerator.MoveNext());
                }
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool e)
        {
            base.Dispose(e);
        }
    }
}
