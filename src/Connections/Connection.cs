/*
 * Holds a handle and maps ProductDatabase values to DBTypes codes. Both constructors are private,
 * so only code inside the class can create instances, and the two-argument constructor keeps only
 * the handle. Dispose and the finalizer both go through Dispose(bool), whose body is empty here,
 * and Dispose suppresses finalization afterwards.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Security;

namespace Interlayer.Connections
{
    public class Connection : IDisposable
    {
        private IntPtr m_Handle;

        private Connection(ProductType typeDB, IntPtr _handle)
        {
            m_Handle = _handle;
        }

        private Connection()
        {
        }

        #region Members

        /// <summary>
        /// Covers the eleven directly connectable products. Any other value, including none and
        /// every dump kind, falls through and returns default(DBTypes), the enum's zero member.
        /// InterlayerConnectionInfo.GetDBType also maps the dump kinds, so for mySQLDump the two
        /// methods return different codes.
        /// </summary>
        public DBTypes GetDBType(ProductDatabase typeDB)
        {
            DBTypes dbType = default(DBTypes);
            switch (typeDB)
            {
                case ProductDatabase.mysql:
                    dbType = DBTypes.dbtMyODBC;
                    break;
                case ProductDatabase.access:
                    dbType = DBTypes.dbtAccess;
                    break;
                case ProductDatabase.postgre:
                    dbType = DBTypes.dbtPostgre;
                    break;
                case ProductDatabase.mssql:
                    dbType = DBTypes.dbtMSSQL;
                    break;
                case ProductDatabase.foxpro:
                    dbType = DBTypes.dbtFoxpro;
                    break;
                case ProductDatabase.sqlite:
                    dbType = DBTypes.dbtSQLite;
                    break;
                case ProductDatabase.firebird:
                    dbType = DBTypes.dbtFirebird;
                    break;
                case ProductDatabase.oracle:
                    dbType = DBTypes.dbtOracle;
                    break;
                case ProductDatabase.db2:
                    dbType = DBTypes.dbtDB2;
                    break;
                case ProductDatabase.azure:
                    dbType = DBTypes.dbtAzure;
                    break;
                case ProductDatabase.interbase:
                    dbType = DBTypes.dbtInterbase;
                    break;
            }
            return dbType;
        }

        #endregion
        #region IDisposable Members

        /// <summary>
        /// Runs only when Dispose was never called, and passes false to Dispose(bool).
        /// </summary>
        ~Connection()
        {
            Dispose(false);
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            // Keeps the finalizer from calling Dispose(false) again after an explicit Dispose.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
