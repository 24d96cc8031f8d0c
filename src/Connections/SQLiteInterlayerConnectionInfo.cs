using System;
using System.Runtime.ExceptionServices;

#pragma warning disable 1591

namespace Interlayer.Connections
{
    /// <summary>
    /// Сведения о подключении к SQLite
    /// </summary>
    [Serializable]
    public partial class SQLiteInterlayerConnectionInfo : InterlayerConnectionInfo
    {

        /// <summary>
        /// Конструктор класса
        /// </summary>
        public SQLiteInterlayerConnectionInfo()
            : this(new IntPtr(0))
        {
        }

        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="source">Указатель на объект, с полями которого будет инициализирован данный объект. 
        /// Объект должен быть соответствующего типа</param>
        public SQLiteInterlayerConnectionInfo(InterlayerConnectionInfo source)
            : base(source)
        {
            try
            {
                // A failure while loading disposes this object before rethrowing; throw; keeps the
                // original stack trace.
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
            _ProductType = ProductDatabase.sqlite;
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
            return new SQLiteInterlayerConnectionInfo(this);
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
