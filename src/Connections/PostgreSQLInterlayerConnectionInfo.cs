using System;
using System.Windows.Forms;
using System.Runtime.ExceptionServices;

#pragma warning disable 1591

namespace Interlayer.Connections
{
    /// <summary>
    /// Сведения о подключении к PosgreSQL
    /// </summary>
    [Serializable]
    public class PostgreSQLInterlayerConnectionInfo : InterlayerConnectionInfo
    {
        /// <summary>
        /// Указатель на неуправляемую структуру, содержащую сведения о подключении с использованием SSH протокола
        /// </summary>
        [NonSerialized]
        public unsafe CFDSSHTunnelInfo* _SSHInfo;

        /// <summary>
        /// Указатель на неуправляемую структуру, содержащую сведения о подключении с использованием защищенного канала
        /// </summary>
        [NonSerialized]
        public unsafe CFDSSLInfo* _SSLInfo;

        /// <summary>
        /// Используются ли сведения о подключении с использованием SSH протокола
        /// </summary>
        [NonSerialized]
        public bool _bUseSSH;

        /// <summary>
        /// Используются ли сведения о подключении с использованием защищенного канала
        /// </summary>
        [NonSerialized]
        public bool _bUseSSL;

        /// <summary>
        /// Сведения о подключении с использованием протокола SSH
        /// </summary>
        [NonSerialized]
        public IntelayerSSH _interlayerSSH;

        /// <summary>
        /// Сведения о подключении с использованием защищенного канала
        /// </summary>
        [NonSerialized]
        public InterlayerSSL _interlayerSSL;

        /// <summary>
        /// Выполняется ли подключение к PosgreSQL на платформе Heroku
        /// </summary>
        [NonSerialized]
        public bool _isHeroku;
        
        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="_handle">Дескриптор окна, которому закрепляется данный объект</param>
        public unsafe PostgreSQLInterlayerConnectionInfo(IntPtr _handle)
            : base(_handle)
        {
            try
            {
                _ProductType = ProductDatabase.postgre;
                _SSHInfo = (CFDSSHTunnelInfo*)NativeMethods.New((uint)sizeof(CFDSSHTunnelInfo));
                _SSLInfo = (CFDSSLInfo*)NativeMethods.New((uint)sizeof(CFDSSLInfo));
                _interlayerSSH = new IntelayerSSH();
                _interlayerSSH.m_TunnelInfo = _SSHInfo;
                _interlayerSSL = new InterlayerSSL();
                _interlayerSSL.m_SSLInfo = _SSLInfo;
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
        public PostgreSQLInterlayerConnectionInfo(InterlayerConnectionInfo source)
            : base(source)
        {
            try
            {
                // source must be a PostgreSQLInterlayerConnectionInfo; otherwise the cast throws,
                // and this object is disposed before the exception is rethrown. The SSH and SSL
                // objects are shared with the source by reference, not copied.
                this._interlayerSSH = ((PostgreSQLInterlayerConnectionInfo)source)._interlayerSSH;
                this._interlayerSSL = ((PostgreSQLInterlayerConnectionInfo)source)._interlayerSSL;
                this._bUseSSH = ((PostgreSQLInterlayerConnectionInfo)source)._bUseSSH;
                this._bUseSSL = ((PostgreSQLInterlayerConnectionInfo)source)._bUseSSL;
                this._isHeroku = ((PostgreSQLInterlayerConnectionInfo)source)._isHeroku;

                // Loading runs after the SSH and SSL references are taken, so they are already set
                // when it runs.
                LoadConnectionInfo();
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// Получить флаг подключения к PosgreSQL на платформе Heroku
        /// </summary>        
        /// <returns>true, если подключение выполняется к Heroku, иначе false</returns>
        public override bool GetIsHeroku()
        {
            return _isHeroku;
        }


        /// <summary>
        /// Задать флаг подключения к PosgreSQL на платформе Heroku
        /// </summary>        
        public override void SetIsHeroku(bool value)
        {
            _isHeroku = value;
        }

        /// <summary>
        /// Возвращает копию информации о сеансе.
        /// </summary>
        /// <returns>Копия информации о сеансе.</returns>
        public override InterlayerConnectionInfo Clone()
        {
            // The clone shares the SSH and SSL objects with this instance, since the constructor
            // copies only references.
            return new PostgreSQLInterlayerConnectionInfo(this);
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
