/*
 * Disposable SQL tester type whose public Dispose calls the overridable Dispose(true), empty at
 * this level, then suppresses finalization.
 */
using System;
using System.Data.Odbc;
using Interlayer.Settings;
using Interlayer.Options;

namespace Interlayer.SQLTester
{
    public class InterlayerTester : IDisposable
    {
        public InterlayerTester()
        {
        }

        protected virtual void Dispose(bool bDisposing)
        {
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
