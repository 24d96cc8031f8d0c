/*
 * Gives DB2 its own connection-info type. Both constructors and Clone end in LoadConnectionInfo,
 * which sets ProductDatabase.db2 before the base loading runs. Unlike the Access, Firebird and
 * Interbase classes, it also overrides the cursor-location pair. As a result, the inherited
 * CurLocation property reads and writes _cursorLocation through the strings "Client" and "Server".
 * Disposal passes the same flag on to the base class.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace Interlayer.Connections
{
    [Serializable]
    public class DB2InterlayerConnectionInfo : InterlayerConnectionInfo
    {
        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="_handle">Дескриптор окна, которому закрепляется данный объект</param>
        public DB2InterlayerConnectionInfo(IntPtr _handle)
            : base(_handle)
        {
            try
            {
                LoadConnectionInfo();
            }
            catch
            {
                // A failed load releases the base's native state through the non-virtual
                // base.Dispose(true), then rethrows the exception unchanged.
                base.Dispose(true);
                throw;
            }
        }

        public DB2InterlayerConnectionInfo(InterlayerConnectionInfo source)
            : base(source)
        {
            try
            {
                LoadConnectionInfo();
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }

        #region Members
        public override void LoadConnectionInfo()
        {
            // Assigned before the base call so the base loading already sees the db2 product type.
            _ProductType = ProductDatabase.db2;
            base.LoadConnectionInfo();
        }

        /// <summary>
        /// Any _cursorLocation other than the two handled values returns an empty string rather
        /// than an error.
        /// </summary>
        public override string GetStringCursorLocation()
        {
            string result = "";
            switch (_cursorLocation)
            {
                case CursorLocation.clWithCursorOnClient:
                    result = "Client";
                    break;
                case CursorLocation.clWithCursorOnServer:
                    result = "Server";
                    break;
            }
            return result;
        }

        /// <summary>
        /// Matching is exact and case-sensitive. "Client" and "Server" switch the field, while
        /// "client", "" or null leave it unchanged, so CurLocation = "client" keeps the previous
        /// value.
        /// </summary>
        public override void SetCursorLocation(string cursorLocation)
        {
            if (cursorLocation == "Client")
                _cursorLocation = CursorLocation.clWithCursorOnClient;
            if (cursorLocation == "Server")
                _cursorLocation = CursorLocation.clWithCursorOnServer;
        }

        public override InterlayerConnectionInfo Clone()
        {
            // The copy constructor reruns LoadConnectionInfo, so the clone is set to db2 as well.
            return new DB2InterlayerConnectionInfo(this);
        }
        #endregion
        #region IDisposable Members

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
                try
                {
                }
                finally
                {
                    base.Dispose(true);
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
        #endregion
    }
}
