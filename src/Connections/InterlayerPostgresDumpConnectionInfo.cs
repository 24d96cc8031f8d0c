using System;
using System.Runtime.ExceptionServices;

#pragma warning disable 1591

namespace Interlayer.Connections
{
    /// <summary>
    /// Сведения о подключении к PostgreSQLDump
    /// </summary>
    [Serializable]
    public class InterlayerPostgresDumpConnectionInfo : InterlayerConnectionInfo
    {
        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="_handle">Дескриптор окна, которому закрепляется данный объект</param>
        public InterlayerPostgresDumpConnectionInfo(IntPtr _handle)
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
        public InterlayerPostgresDumpConnectionInfo(InterlayerConnectionInfo source)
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
            // The product type is assigned before the base load so it is in place when that method
            // runs.
            _ProductType = ProductDatabase.postgreSQLDump;

            base.LoadConnectionInfo();
        }

        /// <summary>
        /// Возвращает копию информации о сеансе.
        /// </summary>
        /// <returns>Копия информации о сеансе.</returns>
        public override InterlayerConnectionInfo Clone()
        {
            // Cloning goes through the copy constructor, so the clone reloads its connection
            // settings.
            return new InterlayerPostgresDumpConnectionInfo(this);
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
