using System.Runtime.InteropServices;

#pragma warning disable 1591

namespace Interlayer.DatabaseConfig
{
    /// <summary>
    /// Base for configuration pages. The virtual members below are defaults that derived pages
    /// override.
    /// </summary>
    public class ILConfiguration
    {
        /// <summary>
        /// Указатель на элемент дерева
        /// </summary>
        protected CILTreeElement m_pElement;

        /// <summary>
        /// Неуправляемая структура, содержащая сведения о базе данных источника данных
        /// </summary>
        protected unsafe CFDDatabaseInfo* m_pStructureSrc;

        /// <summary>
        /// Неуправляемая структура, содержащая сведения о базе данных приемника данных
        /// </summary>
        protected unsafe CFDDatabaseInfo* m_pStructureDest;

        /// <summary>
        /// Флаг существования изменений
        /// </summary>
        protected bool m_bFlagChanged;

        /// <summary>
        /// All pointers start null, so no page holds data until Load is called.
        /// </summary>
        public unsafe ILConfiguration()
        {
            this.m_pElement = null;
            this.m_pStructureSrc = null;
            this.m_pStructureDest = null;

            this.m_bFlagChanged = false;
        }

        /// <summary>
        /// Проверка корректности заполнения
        /// </summary>
        /// <param name="bVerbose">Выдавать ли диалоговые окна, если обнаружены ошибки</param>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool Validate([MarshalAs(UnmanagedType.U1)] bool bVerbose)
        {
            // The default accepts any state and shows no dialogs.
            return true;
        }

        /// <summary>
        /// Загрузка свойств
        /// </summary>
        /// <param name="pElement">Указатель на элемент дерева</param>
        /// <param name="pElementSrc">Элемент дерева, содержащий сведения о базе данных источника данных</param>
        /// <param name="pElementDest">Элемент дерева, содержащий сведения о базе данных приемника данных</param>
        /// <param name="comboBox">Указатель на список свойств</param>
        public virtual unsafe void Load(CILTreeElement pElement, CILTreeElement pElementSrc, CILTreeElement pElementDest, System.Windows.Forms.DataGridViewComboBoxCell comboBox)
        {
            // Both elements must hold a CFDDatabaseInfo in m_pObject, because the cast is not
            // checked.
            m_pStructureSrc = (CFDDatabaseInfo*)pElementSrc.m_pObject;
            m_pStructureDest = (CFDDatabaseInfo*)pElementDest.m_pObject;
            this.m_pElement = pElement;
            // A freshly loaded page starts with no changes.
            this.m_bFlagChanged = false;
        }

        /// <summary>
        /// Сохранение настроек
        /// </summary>
        public virtual void Store()
        {
        }
        /// <summary>
        /// False means the message was not handled here. U1 marshalling passes the result as a
        /// single byte.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual unsafe bool PreTranslateMessage(tagMSG* pMsg)
        {
            return false;
        }
    }
}
