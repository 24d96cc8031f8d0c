/*
 * Base for the option pages. It keeps the edited tree element, the settings and pointers to the
 * source and destination database structures, which derived classes read after a Load call. Load
 * either takes the two pointers directly or copies them from the settings, and here both overloads
 * return true. Dispose follows the usual pattern, with an empty Dispose(bool) for derived classes
 * to extend.
 */
using System;
using Interlayer.Settings;
using System.Windows.Forms;

namespace Interlayer.Options
{
    public class InterlayerConfigOptions : IDisposable
    {
        public CILTreeElement m_pElement;
        public InterlayerSettings m_settings;
        public unsafe CFDDatabaseInfo* m_pStructureSrc;
        public unsafe CFDDatabaseInfo* m_pStructureDest;
        public unsafe CFDFieldTypeMapping* m_pTypeMapping;

        public CILTreeElement TreeElement
        {
            get
            {
                return m_pElement;
            }
        }

        public unsafe InterlayerConfigOptions()
        {
            m_pElement = null;
            m_settings = null;
            m_pStructureSrc = null;
            m_pStructureDest = null;
        }

        public virtual unsafe bool Load(CILTreeElement pElement, CFDDatabaseInfo* pStructureSrc, CFDDatabaseInfo* pStructureDest)
        {
            m_pElement = pElement;
            m_pStructureSrc = pStructureSrc;
            m_pStructureDest = pStructureDest;

            return true;
        }

        /// <summary>
        /// settings is dereferenced below, so it must not be null.
        /// </summary>
        public virtual bool Load(CILTreeElement pElement, InterlayerSettings settings)
        {
            m_pElement = pElement;
            m_settings = settings;

            unsafe
            {
                m_pStructureSrc = settings.m_pStructureSrc;
                m_pStructureDest = settings.m_pStructureDest;
            }

            return true;
        }

        /// <summary>
        /// Answers false here; subclasses hide these two methods with new, so the static type of
        /// the reference decides which version runs.
        /// </summary>
        public unsafe bool IsSchemaHaveTriggers()
        {
            return false;
        }

        public unsafe bool IsSchemaHaveDualSync()
        {
            return false;
        }

        /// <summary>
        /// Refreshes root node 1 of the element's tree view; it needs a loaded element and at least
        /// two root nodes.
        /// </summary>
        public void Update()
        {
            ((CILTreeElement)m_pElement.TreeView.Nodes[1]).Update();
        }

        protected virtual void Dispose(bool e)
        {
        }

        public void Dispose()
        {
            Dispose(true);

            System.GC.SuppressFinalize(this);
        }
    }
}
