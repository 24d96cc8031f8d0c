/*
 * Exposes counts of the current table's indexes and foreign keys for the table options page.
 */
using Interlayer.Settings;
using System.Runtime.ExceptionServices;

namespace Interlayer.Options
{
    public class InterlayerTableOptions : InterlayerConfigOptions
    {
        public unsafe CFDTableInfo* m_pCurrentTableInfo;

        /// <summary>
        /// Both counts read m_pCurrentTableInfo directly, so it must be set before either property
        /// is used.
        /// </summary>
        public unsafe int IndexesCount
        {
            get
            {
                return m_pCurrentTableInfo->IndexesCount;
            }
        }

        public unsafe int ForeignKeysCount
        {
            get
            {
                return m_pCurrentTableInfo->ForeignKeysCount;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool e)
        {
            base.Dispose(e);
        }
    }
}
