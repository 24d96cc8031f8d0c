using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;

#pragma warning disable 1591
namespace Interlayer.Connections
{
    /// <summary>
    /// Сведения о подключении с использованием протокола SSH
    /// </summary>
    public class IntelayerSSH : IDisposable
    {
        /// <summary>
        /// Указатель на неуправляемую структуру, содержащую сведения о подключении с использованием протокола SSH
        /// </summary>
        public unsafe CFDSSHTunnelInfo* m_TunnelInfo;

        /// <summary>
        /// Адрес сервера
        /// </summary>
        public string m_EditServerHost;

        /// <summary>
        /// Порт сервера
        /// </summary>
        public string m_EditServerPort;

        /// <summary>
        /// Пароль пользователя
        /// </summary>
        public string m_EditPassword;

        /// <summary>
        /// Логин пользователя
        /// </summary>
        public string m_EditLogin;

        /// <summary>
        /// Путь к открытому ключу
        /// </summary>
        public string m_EditKeyPath;

        /// <summary>
        /// Пароль к закрытому ключу
        /// </summary>
        public string m_EditKeyPassword;

        /// <summary>
        /// Локальный порт
        /// </summary>
        public string m_EditLocalPort;

        /// <summary>
        /// Версии протокола SSH
        /// </summary>
        public List<string> m_ComboServerVersion;

        /// <summary>
        /// Created empty by the constructor, like m_ComboServerVersion.
        /// </summary>
        public List<string> m_ComboInitialMethod;

        /// <summary>
        /// Выбранная версия протокола SSH
        /// </summary>
        public string m_ServerVersion;

        /// <summary>
        /// Выбранный метод аутентификации
        /// </summary>
        public string m_InitialMethod;

        /// <summary>
        /// Целочисленный локальный порт
        /// </summary>
        public int m_nLocalPort;

        /// <summary>
        /// Целочисленный порт сервера
        /// </summary>
        public int m_nServerPort;

        /// <summary>
        /// Конструктор класса
        /// </summary>
        public IntelayerSSH()
        {
            // Every text field starts as an empty string rather than null, so callers can read
            // them without null checks.
            m_EditServerHost =
                m_EditServerPort =
                m_EditPassword =
                m_EditLogin =
                m_EditKeyPath =
                m_EditKeyPassword =
                m_EditLocalPort =
                m_ServerVersion =
                m_InitialMethod =
                "";
            // Both lists start empty; the constructor adds no entries.
            m_ComboServerVersion = new List<string>();
            m_ComboInitialMethod = new List<string>();
        }

        /// <summary>
        /// Получить тип используемого протокола
        /// </summary>        
        /// <returns>Тип используемого протокола</returns>
        public unsafe string GetProtocol()
        {
            // m_TunnelInfo must point to a valid structure before this call. Every value other
            // than Protocol1 is reported as "SSH2".
            if (NativeMethods.GetTunnelProtocol(m_TunnelInfo) != ProtocolsEnum.Protocol1)
            {
                return "SSH2";
            }
            else
                return "SSH1";
        }

        /// <summary>
        /// Получить тип аутентификации
        /// </summary>       
        /// <returns>Тип аутентификации</returns>
        public unsafe string GetAuthentication()
        {
            // m_TunnelInfo must be set before this call. Any value besides Password and Publickey,
            // including unknown ones, is reported as "Both".
            AuthenticationsEnum authType = NativeMethods.GetTunnelAuthentication(m_TunnelInfo);
            switch (authType)
            {
                case AuthenticationsEnum.Password:
                    return "Password";
                case AuthenticationsEnum.Publickey:
                    return "Public key";
                default:
                    return "Both";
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
            // SuppressFinalize stops a derived finalizer from repeating cleanup already done here.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
