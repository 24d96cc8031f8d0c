/*
 * Supports the foreign keys list page. Load stores the element, settings and structure pointers,
 * and CutForeignKeysNames passes the native key object behind each tree element of
 * _foreignKeysiEnumerator to NativeMethods.CutObjectName.
 */
using System.Collections;
using System.Windows.Forms;
using Interlayer.Settings;
using System.Runtime.ExceptionServices;

namespace Interlayer.Options
{
    public class InterlayerForeignKeysOptions : InterlayerConfigOptions
    {
        public ImageList m_ImageList;
        public IEnumerator _foreignKeysiEnumerator;

        public override bool Load(CILTreeElement pElement, InterlayerSettings settings)
        {
            m_pElement = pElement;
            m_settings = settings;

            unsafe
            {
                m_pStructureSrc = settings.m_pStructureSrc;
                m_pStructureDest = settings.m_pStructureDest;
            }

            // Unlike the base, this returns whether an element was given; settings must not be
            // null, since it is dereferenced above.
            return pElement != null;
        }

        /// <summary>
        /// Resets and walks the whole enumerator, running CutObjectName on each key's object.
        /// </summary>
        public unsafe void CutForeignKeysNames()
        {
            // Without an enumerator nothing happens.
            if (_foreignKeysiEnumerator != null)
            {
                // Reset is needed because the enumerator is kept between calls and may already be
                // exhausted.
                _foreignKeysiEnumerator.Reset();

                if (_foreignKeysiEnumerator.MoveNext())
                {
                    do
                    {
                        // Each entry must be a CILTreeElement or the cast throws; a null entry
                        // ends the walk, and a null object is skipped.
                        var treeElement = (CILTreeElement)_foreignKeysiEnumerator.Current;

                        if (treeElement == null)
                        {
                            break;
                        }

                        var keyInfo = (CFDForeignKeyInfo*)treeElement.m_pObject;

                        if (keyInfo != null)
                        {
                            NativeMethods.CutObjectName((CFDObjectInfo*)keyInfo);
                        }
                    }
                    while (_foreignKeysiEnumerator.MoveNext());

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
