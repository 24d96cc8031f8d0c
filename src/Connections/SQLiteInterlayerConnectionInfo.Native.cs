/*
 * Loads the native connection info inside the constructor; if loading throws, the object is
 * disposed and the exception rethrown.
 */
using System;

namespace Interlayer.Connections
{
    public partial class SQLiteInterlayerConnectionInfo
    {
        public SQLiteInterlayerConnectionInfo(IntPtr _handle)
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
    }
}
