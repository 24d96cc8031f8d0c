using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;

#pragma warning disable 1591

namespace Interlayer.Connections
{
    /// <summary>
    /// Класс для работы с подключениями
    /// </summary>
    [Serializable]
    public partial class InterlayerConnections : IDisposable
    {
        /// <summary>
        /// Список подключений.
        /// </summary>
        [NonSerialized]
        protected List<InterlayerConnectionInfo> m_connectionsList;

        /// <summary>
        /// Дескриптор окна, которому закрепляется данный объект. 
        /// Все диалоговые окна, выводимые объектом, будут связаны с этим окном.
        /// </summary>
        [NonSerialized]
        protected IntPtr m_WindowHandle;

        /// <summary>
        /// Менеджер сеансов подключения к базам данных.
        /// </summary>
        [NonSerialized]
        protected unsafe CA2MSessionManager* m_SessionManager;

        /// <summary>
        /// Получить список подключений
        /// </summary>
        
        public List<InterlayerConnectionInfo> ConnectionsList
        {
            get
            {
                // Returns the live list, not a copy, so changes made by callers change this
                // object's list. After deserialization the field is null, because it is not
                // serialized.
                return this.m_connectionsList;
            }
        }

        /// <summary>
        /// Получить и задать дескриптор окна, которому закрепляется данный объект. 
        /// Все диалоговые окна, выводимые объектом, будут связаны с этим окном.
        /// </summary>
        public IntPtr WindowHandle
        {
            get
            {
                // Zero after deserialization, because the field is not serialized.
                return this.m_WindowHandle;
            }
            set
            {
                this.m_WindowHandle = value;
            }
        }

        /// <summary>
        /// Конструктор класса
        /// </summary>
        public InterlayerConnections()
            : this(new IntPtr(0))
        {
        }

        /// <summary>
        /// Конструктор класса
        /// </summary>  
        /// <param name="_handle">Дескриптор окна, которому закрепляется данный объект.
        /// Все диалоговые окна, выводимые объектом, будут связаны с этим окном.</param>
        public unsafe InterlayerConnections(IntPtr _handle)
        {
            this.m_WindowHandle = _handle;
            this.m_connectionsList = new List<InterlayerConnectionInfo>();
            // The block comes from native allocation, not the managed heap. If allocation returns
            // null, m_SessionManager stays null and no native constructor runs.
            CA2MSessionManager* sessionManager = (CA2MSessionManager*)NativeMethods.New(84U);
            try
            {
                m_SessionManager = (sessionManager != null ? NativeMethods.ConstructSessionManager(sessionManager) : null);
            }
            catch
            {
                // If the native constructor throws, the raw block is freed before rethrowing, so
                // it is not leaked.
                NativeMethods.Delete(sessionManager);
                throw;
            }
        }

        /// <summary>
        /// Создать объект интерлоя, в зависимости от типа базы данных
        /// </summary>        
        /// <param name="strSession">Имя сессии</param>
        /// <param name="dbtype">Тип базы данных</param>
        /// <returns>Объект интерлоя</returns>       
        public InterlayerConnectionInfo CreateInterlayerConnectionInfo(string strSession, DBTypes dbtype)
        {
            InterlayerConnectionInfo newLayer = null;

            // Excel, Google Sheets, MS Access, OracleX and Informix get the plain base
            // InterlayerConnectionInfo. Every other listed type gets its own class, built with the
            // window handle so its dialogs are tied to that window.
            switch (dbtype)
            {
                case DBTypes.DATABASE_MYSQL:
                    newLayer = new MySQLInterlayerConnectionInfo(m_WindowHandle);
                    break;
                case DBTypes.DATABASE_ACCESS:
                    newLayer = new AccessInterlayerConnectionInfo(m_WindowHandle);
                    break;
                case DBTypes.DATABASE_MYSQLDUMP:
                    newLayer = new MySQLDumpInterlayerConnectionInfo(m_WindowHandle);
                    break;
                case DBTypes.DATABASE_POSTGRES:
                    newLayer = new PostgreSQLInterlayerConnectionInfo(m_WindowHandle);
                    break;
                case DBTypes.DATABASE_POSTGRESDUMP:
                    newLayer = new InterlayerPostgresDumpConnectionInfo(m_WindowHandle);
                    break;
                case DBTypes.DATABASE_MSSQL:
                    newLayer = new MSSQLInterlayerConnectionInfo(m_WindowHandle);
                    break;
                case DBTypes.DATABASE_EXCEL:
                    newLayer = new InterlayerConnectionInfo();
                    break;
                case DBTypes.DATABASE_FOXPRO:
                    newLayer = new FoxProInterlayerConnectionInfo(m_WindowHandle);
                    break;
                case DBTypes.DATABASE_GOOGLESHEETS:
                    newLayer = new InterlayerConnectionInfo();
                    break;
                case DBTypes.DATABASE_SQLITE:
                    newLayer = new SQLiteInterlayerConnectionInfo(m_WindowHandle);
                    break;
                case DBTypes.DATABASE_FIREBIRD:
                    newLayer = new FirebirdInterlayerConnectionInfo(m_WindowHandle);
                    break;
                case DBTypes.DATABASE_INTERBASE:
                    newLayer = new InterbaseInterlayerConnectionInfo(m_WindowHandle);
                    break;
                case DBTypes.DATABASE_MSACCESS:
                    newLayer = new InterlayerConnectionInfo();
                    break;
                case DBTypes.DATABASE_ORACLE:
                    newLayer = new OracleInterlayerConnectionInfo(m_WindowHandle);
                    break;
                case DBTypes.DATABASE_ORACLEX:
                    newLayer = new InterlayerConnectionInfo();
                    break;
                case DBTypes.DATABASE_DB2:
                    newLayer = new DB2InterlayerConnectionInfo(m_WindowHandle);
                    break;
                case DBTypes.DATABASE_INFORMIX:
                    newLayer = new InterlayerConnectionInfo();
                    break;
                case DBTypes.DATABASE_AZURE:
                    newLayer = new MSSQLAzureInterlayerConnectionInfo(m_WindowHandle);
                    break;
            }

            // A dbtype with no case leaves newLayer null, so this line throws
            // NullReferenceException.
            newLayer.ConnectionName = strSession;

            return newLayer;
        }

        /// <summary>
        /// Сериализация
        /// </summary>        
        public void Serialize(Serializer serializable)
        {
        }


		/// <summary>
        /// Освобождает ресурсы, используемые объектом
        /// </summary>
        /// <param name="disposing">Если равно true, то производится окончательная очистка объекта</param>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            Interlayer_DetachSessionManager();
        }

        /// <summary>
        /// Освобождает все ресурсы, используемые  объектом
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
