/*
 * Holds the state of the field options page: the current field, its type mapping entry and the
 * source and destination structures, plus two events the page raises. Load takes the structure
 * pointers from the settings, or falls back to the previous ones when settings is null.
 * LoadCurrentFieldInfo then reads the field from the loaded element. The Check methods compare the
 * source length of the current type map entry with fixed or destination values.
 */
using System;
using System.Collections.Generic;
using Interlayer.Settings;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace Interlayer.Options
{
    public class InterlayerFieldOptions : InterlayerConfigOptions
    {
        public delegate bool MessageEventHandler();

        public delegate void RestoreOldTypeEventHandler(string oldType);

        public new unsafe CFDFieldTypeMapping* m_pTypeMapping;
        public CILTreeElement m_pElementPrev;
        public unsafe CFDDatabaseInfo* m_pStructureSrcPrev;
        public unsafe CFDDatabaseInfo* m_pStructureDestPrev;
        public unsafe CFDFieldInfo* m_pCurrentFieldInfo;
        public unsafe _FIELDTYPESMAP* m_pCurrentFieldTypeMap;
        public DBTypes m_iDbTypeSrc;
        public DBTypes m_iDbTypeDest;
        public string m_strLengthMap;
        public string m_strScaleMap;
        public string m_strTypeMapped;
        public bool m_bDestNameChanged;
        public bool m_bMsgLength;
        public bool m_bLoaded;
        public bool m_bValidateLength;
        public bool m_bValidateIndex;
        public bool m_bScaleVisible;
        public bool m_bCheckSafeTypes;
        public bool m_bLoadMapping;
        public bool m_bHaveLength;
        public bool m_bHaveScale;
        public int m_nLengthMapped;
        public int m_nScaleMapped;
        public bool m_bCheckLengthScale;
        public List<string> _stringMapList;
        public List<string> _nameDestList;

        private MessageEventHandler m_messageShowHandler;
        private RestoreOldTypeEventHandler m_restoreOldTypeHandler;

        public event MessageEventHandler MessageShow
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_messageShowHandler = (MessageEventHandler)Delegate.Combine(m_messageShowHandler, value);
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_messageShowHandler = (MessageEventHandler)Delegate.Remove(m_messageShowHandler, value);
            }
        }

        /// <summary>
        /// The handler is copied to a local before the null check, so the copy is what gets called
        /// even if a handler is removed in between. With no handler the result is false, and with
        /// several the value of the last one is returned.
        /// </summary>
        [SpecialName]
        protected bool raise_MessageShow()
        {
            MessageEventHandler e = m_messageShowHandler;

            if (e != null)
            {
                return e();
            }

            return false;
        }

        public event RestoreOldTypeEventHandler RestoreOldType
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_restoreOldTypeHandler = (RestoreOldTypeEventHandler)Delegate.Combine(m_restoreOldTypeHandler, value);
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_restoreOldTypeHandler = (RestoreOldTypeEventHandler)Delegate.Remove(m_restoreOldTypeHandler, value);
            }
        }

        /// <summary>
        /// Uses the same local copy; oldType is passed to each subscribed handler.
        /// </summary>
        [SpecialName]
        protected void raise_RestoreOldType(string oldType)
        {
            RestoreOldTypeEventHandler e = m_restoreOldTypeHandler;

            if (e != null)
            {
                e(oldType);
            }
        }

        public override bool Load(CILTreeElement pElement, InterlayerSettings settings)
        {
            unsafe
            {
                // With null settings the previous source and destination pointers are used. Either
                // way the pointer overload runs, which stores the element and pointers but leaves
                // m_settings as it was.
                if (settings == null)
                {
                    return Load(pElement, m_pStructureSrcPrev, m_pStructureDestPrev);
                }

                return Load(pElement, settings.m_pStructureSrc, settings.m_pStructureDest);
            }
        }

        public unsafe void LoadCurrentFieldInfo()
        {
            // Must follow Load, since it reads the loaded element's object as the current field
            // info.
            m_pCurrentFieldInfo = (CFDFieldInfo*)m_pElement.m_pObject;
        }

        public void Store(string sName, string sTableType, string sCharset)
        { }

        /// <summary>
        /// No null check here: m_pCurrentFieldTypeMap must already be set.
        /// </summary>
        public unsafe int GetLengthDefault()
        {
            return m_pCurrentFieldTypeMap->m_nLengthSrc;
        }

        /// <summary>
        /// True only when a map entry is set and its source length is -1; a null map or any other
        /// length, such as 20, gives false.
        /// </summary>
        public unsafe bool CheckLengthDefault()
        {
            if (m_pCurrentFieldTypeMap != null && m_pCurrentFieldTypeMap->m_nLengthSrc == -1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True when the source length equals both the minimum and the best destination length,
        /// e.g. 50, 50 and 50. A source of 50 with a minimum of 40 gives false, as does a null map.
        /// </summary>
        public unsafe bool CheckFieldTypeMapLength()
        {
            if (m_pCurrentFieldTypeMap != null)
            {
                _FIELDTYPESMAP* pCurrentFieldTypeMap = m_pCurrentFieldTypeMap;

                int nLengthSrc = pCurrentFieldTypeMap->m_nLengthSrc;

                if (nLengthSrc == pCurrentFieldTypeMap->m_nLengthDest_Min && nLengthSrc == pCurrentFieldTypeMap->m_nLengthDest_Best)
                {
                    return true;
                }
            }

            return false;
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool e)
        {
            base.Dispose(e);
        }
    }
}
