using System;
using Interlayer.Connections;
using Xunit;

namespace Interlayer.Tests
{
    public class ConnectionsTests
    {
        [Fact]
        public void CreatesTheDescriptionOfTheDatabaseType()
        {
            InterlayerConnectionInfo info = new InterlayerConnections(IntPtr.Zero).CreateInterlayerConnectionInfo("s", DBTypes.DATABASE_MSSQL);

            Assert.IsType<MSSQLInterlayerConnectionInfo>(info);
            Assert.Equal("s", info.ConnectionName);
            Assert.Equal(ProductDatabase.mssql, info.ProductType);
        }
    }
}
