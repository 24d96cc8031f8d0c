/*
 * Gives the Access engine its own connection-info type. Each construction or Clone runs
 * LoadConnectionInfo, which tags the object with ProductDatabase.access before the shared loading
 * in InterlayerConnectionInfo runs. Disposal passes the same flag on to the base class.
 */
using System;
using System.Security;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace Interlayer.Connections
{
    [Serializable]
    public partial class AccessInterlayerConnectionInfo : InterlayerConnectionInfo
    {
        public AccessInterlayerConnectionInfo(InterlayerConnectionInfo source)
            : base(source)
        {
            
            try
            {
                LoadConnectionInfo();
            }
            catch
            {
                // If loading fails, the non-virtual base.Dispose(true) runs ReleaseNativeInfo for
                // what the base constructor set up, and the bare throw rethrows the original
                // exception to the caller.
                base.Dispose(true);
                throw;
            }
        }

        public AccessInterlayerConnectionInfo()
            : this(new IntPtr(0))
        {
        }
        #region Members
        public override void LoadConnectionInfo()
        {
            // Set before the base call so the product type is already in place while
            // base.LoadConnectionInfo runs.
            _ProductType = ProductDatabase.access;
            base.LoadConnectionInfo();
        }

        public override InterlayerConnectionInfo Clone()
        {
            return new AccessInterlayerConnectionInfo(this);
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
