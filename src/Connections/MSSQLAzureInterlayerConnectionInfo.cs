using System;
using System.Windows.Forms;
using System.Runtime.ExceptionServices;

#pragma warning disable 1591

namespace Interlayer.Connections
{
    /// <summary>
    /// Сведения о подключении к Microsoft SQL Azure
    /// </summary>
    [Serializable]
    public class MSSQLAzureInterlayerConnectionInfo : InterlayerConnectionInfo
    {
        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="_handle">Дескриптор окна, которому закрепляется данный объект</param>
        public MSSQLAzureInterlayerConnectionInfo(IntPtr _handle)
            : base(_handle)
        {
            try
            {
                LoadConnectionInfo();
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="source">Указатель на объект, с полями которого будет инициализирован данный объект. 
        /// Объект должен быть соответствующего типа</param>
        public MSSQLAzureInterlayerConnectionInfo(InterlayerConnectionInfo source)
            : base(source)
        {
            // A failure while loading disposes this object before rethrowing, so resources taken
            // by the base constructor are released; throw; keeps the original stack trace.
            try
            {
                LoadConnectionInfo();
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// Загружает сведения о подключении к БД.
        /// </summary>
        public override void LoadConnectionInfo()
        {
            // The product type is set before the base load so it is already in place when the base
            // method runs.
            _ProductType = ProductDatabase.azure;
            base.LoadConnectionInfo();
        }

        /// <summary>
        /// Получить способ аутентификации
        /// </summary>        
        /// <returns>Способ аутентификации. Если равно true, используется аутентификация 
        /// SQL Server, если равно false, используется аутентификация операционной системы</returns>
        public override bool GetAuthentication()
        {
            // True only for SQL Server authentication; any other stored value reads as false.
            return _authecationType == AuthType.SQLServerAuthentication;
        }

        /// <summary>
        /// Устанавливает способ аутентификации
        /// </summary>        
        /// <param name="bAuthecationType">Если равно true, то способ аутентификации - аутентификация 
        /// SQL Server, если равно false, способ аутентификации - аутентификация операционной системы.</param>
        public override void SetAuthentication(bool bAuthecationType)
        {
            // False always maps to Windows authentication; no other value can be set through this
            // method.
            _authecationType = bAuthecationType ? AuthType.SQLServerAuthentication : AuthType.WindowsAuthentication;
        }

        /// <summary>
		/// Получить значение TLS1.2
		/// </summary>				
		/// <returns>Значение флага использования TLS1.2</returns>
        public override bool GetTLS_1_2_Protocol()
        {
            return _TLS_1_2_Protocol;
        }

        /// <summary>
		/// Установить значение TLS1.2
		/// </summary>				
        public override void SetTLS_1_2_Protocol(bool bTLS_1_2_Protocol)
        {
            _TLS_1_2_Protocol = bTLS_1_2_Protocol;
        }

        /// <summary>
        /// Получить тип протокола, используемого для сетевых подключений
        /// </summary>       
        /// <returns>Тип протокола, используемого для сетевых подключений</returns>
        public override string GetStringConnectionType()
        {
            string strRet = "";
            // A connection type outside these three cases returns an empty string.
            switch (_connectionType)
            {
                case ConnectionType.TCPIPProtocol:
                    strRet = "TCP/IP";
                    break;
                case ConnectionType.SpxProtocol:
                    strRet = "IPX/SPX";
                    break;
                case ConnectionType.PipesProtocol:
                    strRet = "PIPE";
                    break;
            }
            return strRet;
        }

        /// <summary>
        /// Определить тип протокола, используемого для сетевых подключений
        /// </summary>               
        ///<param name="connectionType">Тип протокола, используемого для сетевых подключений</param>       	
        public override void SetConnectionType(string connectionType)
        {
            // Matching is exact and case-sensitive. Any other string, including null, leaves the
            // current type unchanged. Each accepted string is the same one GetStringConnectionType
            // returns, so values round-trip.
            if (connectionType == "TCP/IP")
            {
                _connectionType = ConnectionType.TCPIPProtocol;
            }
            if (connectionType == "PIPE")
            {
                _connectionType = ConnectionType.PipesProtocol;
            }
            if (connectionType == "IPX/SPX")
            {
                _connectionType = ConnectionType.SpxProtocol;
            }
        }

        /// <summary>
        /// Возвращает копию информации о сеансе.
        /// </summary>
        /// <returns>Копия информации о сеансе.</returns>
        public override InterlayerConnectionInfo Clone()
        {
            // Cloning goes through the copy constructor, so the clone reloads its connection
            // settings.
            return new MSSQLAzureInterlayerConnectionInfo(this);
        }

        /// <summary>
        /// Освобождает ресурсы, используемые объектом
        /// </summary>
        /// <param name="disposing">Если равно true, то производится окончательная очистка объекта</param>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Base cleanup sits in finally so it still runs if cleanup added to the try block
                // throws.
                try
                {
                }

                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                try
                {
                }

                finally
                {
                    base.Dispose(false);
                }
            }
        }
    }
}
