using System;
using System.Runtime.ExceptionServices;

#pragma warning disable 1591
namespace Interlayer.Connections
{
    /// <summary>
    /// Сведения о подключении по защищенному каналу
    /// </summary>
    public partial class InterlayerSSL : IDisposable
    {
        /// <summary>
        /// Указатель на неуправляемую структуру, содержащую сведения о подключении по защищенному каналу
        /// </summary>
        public unsafe CFDSSLInfo* m_SSLInfo;

        /// <summary>
        /// Переключатель способа выбора сведений о защищенном канале
        /// </summary>
        public bool m_bUseAuthentication;

        /// <summary>
        /// Доступность кнопки для открытия списка отозванных сертификатов
        /// </summary>
        public bool m_bEnableRevListBrowsing;

        /// <summary>
        /// Доступность панели для ручного ввода шифра
        /// </summary>
        public bool m_bEnableCipherInput;

        /// <summary>
        /// Состояние переключателя способа выбора сведений о защищенном канале
        /// </summary>
        public bool m_UseAuthentication;

        /// <summary>
        /// Путь к сертификату ЦС
        /// </summary>
        public string m_EditCACertificate;

        /// <summary>
        /// Строка криптографических алгоритмов
        /// </summary>
        public string m_EditCipher;

        /// <summary>
        /// Путь к клиентскому сертификату
        /// </summary>
        public string m_EditClientCertificate;

        /// <summary>
        /// Путь к закрытому ключу
        /// </summary>
        public string m_EditClientKey;

        /// <summary>
        /// Путь к списку отозваных сертификатов
        /// </summary>
        public string m_EditRevocationList;

        /// <summary>
        /// Конструктор класса
        /// </summary>
        public InterlayerSSL()
        {
            // Defaults: the authentication switch is off, manual cipher input is enabled and
            // revocation list browsing is disabled.
            m_bUseAuthentication = false;
            m_bEnableCipherInput = true;
            m_bEnableRevListBrowsing = false;
        }

        /// <summary>
        /// Задать использование сведений о защищенном канале
        /// </summary>        
        public unsafe void SetUseAuthentication(bool bUseAuthentication)
        {
            // The native side stores the flag as a byte: 1 for true, 0 for false. m_SSLInfo must
            // be set first.
            NativeMethods.SetSslUseAuthentication(m_SSLInfo, bUseAuthentication ? (byte)1 : (byte)0);
        }

        /// <summary>
        /// Получить состояние переключателя сведений о защищенном канале
        /// </summary>        
        /// <returns>Если равно true, то сведения о защищенном канале будут браться из базы данных, 
        /// если равно false, то пользователь вводит сведения самостоятельно</returns>
        public unsafe bool GetUseAuthentication()
        {
            // Any nonzero byte reads as true, not just 1.
            return NativeMethods.GetSslUseAuthentication(m_SSLInfo) != 0;
        }

        /// <summary>
        /// Проверить достоверность сведений о защищенном канале
        /// </summary>        
        public unsafe void VerifyValid()
        {
            // The CA certificate is always checked. The client certificate and key are checked
            // only when the native authentication flag is nonzero. Any exception from the checks
            // reaches the caller.
            try
            {
                this.CheckCACertificate();

                if (NativeMethods.GetSslUseAuthentication(m_SSLInfo) != 0)
                {
                    this.CheckClientCertificate();
                    this.CheckClientKey();
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Освобождает ресурсы, используемые объектом
        /// </summary>
        /// <param name="disposing">Если равно true, то производится окончательная очистка объекта</param>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Освобождает все ресурсы, используемые  объектом
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            // SuppressFinalize stops a derived finalizer from repeating cleanup already done here.
            GC.SuppressFinalize(this);
        }
    }
}
