/*
 * Gives Interbase its own connection-info type. Constructing or cloning it runs
 * LoadConnectionInfo, which sets ProductDatabase.interbase before InterlayerConnectionInfo's
 * loading. Disposal passes the unchanged flag on to the base class.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace Interlayer.Connections
{
    [Serializable]
    public partial class InterbaseInterlayerConnectionInfo : InterlayerConnectionInfo
    {
        public InterbaseInterlayerConnectionInfo(InterlayerConnectionInfo source)
            : base(source)
        {
            try
            {
                LoadConnectionInfo();
            }
            catch
            {
                // A throw from loading first releases the base's native state through
                // base.Dispose(true), then propagates unchanged.
                base.Dispose(true);
                throw;
            }
        }

        public InterbaseInterlayerConnectionInfo()
            : this(new IntPtr(0))
        {
        }
        #region Members
        public override void LoadConnectionInfo()
        {
            // Set ahead of base.LoadConnectionInfo so the interbase type is present when the base
            // loading runs.
            _ProductType = ProductDatabase.interbase;
            base.LoadConnectionInfo();
        }

        public override InterlayerConnectionInfo Clone()
        {
            return new InterbaseInterlayerConnectionInfo(this);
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
