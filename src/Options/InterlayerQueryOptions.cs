/*
 * Option page for query settings. Load records the tree element, the settings and their source and
 * destination structures, and succeeds only when an element was given; a null settings throws
 * before that check. Disposal calls the base with the same flag.
 */
using System.Xml.Serialization;
using Interlayer.Settings;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;

namespace Interlayer.Options
{
    public class InterlayerQueryOptions : InterlayerConfigOptions
    {
        public System.Windows.Forms.ImageList m_ImageList;

        public override unsafe bool Load(CILTreeElement pElement, InterlayerSettings settings)
        {
            m_pElement = pElement;
            m_settings = settings;
            m_pStructureSrc = settings.m_pStructureSrc;
            m_pStructureDest = settings.m_pStructureDest;
            return pElement != null;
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
