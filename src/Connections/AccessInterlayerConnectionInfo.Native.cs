/*
 * Loads the native connection info inside the constructor; if loading throws, the base part is
 * disposed and the exception passed on.
 */
using System;

namespace Interlayer.Connections
{
    public partial class AccessInterlayerConnectionInfo
    {
        public AccessInterlayerConnectionInfo(IntPtr _handle)
            : base(_handle)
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
    }
}
