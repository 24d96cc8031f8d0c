/*
 * Keeps a connection's settings in managed fields and mirrors them into a native
 * CFDDatabaseConnectionInfo. The copy constructor duplicates the fields, and LoadConnectionInfo
 * creates the native block on first use and overwrites it on each later call. GetHaveTriggers and
 * GetHaveBidirectional look the product's engine up in the native table of engines.
 * ReleaseNativeInfo frees the native block and the session manager and clears both pointers.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Interlayer.Connections
{
    public unsafe partial class InterlayerConnectionInfo
    {
        /// <summary>
        /// Copies every field of source; the copy has its own session manager, and its own native
        /// connection info once it is loaded.
        /// </summary>
        public InterlayerConnectionInfo(InterlayerConnectionInfo source)
            : this(source.m_WindowHandle)
        {
            // The native connection info pointer is not copied, so the copy gets its own block
            // when LoadConnectionInfo runs.
            _port = source._port;
            _host = source._host;
            _dbName = source._dbName;
            _userName = source._userName;
            _schemaName = source._schemaName;
            _userPassword = source._userPassword;
            _charSet = source._charSet;
            _useWorkGroupsFlag = source._useWorkGroupsFlag;
            _useLinkedTablesFlag = source._useLinkedTablesFlag;
            _systemDatabaseName = source._systemDatabaseName;
            _systemUserName = source._systemUserName;
            _systemUserPass = source._systemUserPass;
            _connectionName = source._connectionName;
            _connectionNameOld = source._connectionNameOld;
            _ProductType = source._ProductType;
            _connectionType = source._connectionType;
            _cursorLocation = source._cursorLocation;
            _authecationType = source._authecationType;
            // A new list holding the same entries, so adding to or removing from one list leaves
            // the other as it was.
            _databasesList = new List<InterlayerConnectionInfo>(source._databasesList);
            _verification = source._verification;
            _connectAs = source._connectAs;
            _isAzureEncrypted = source._isAzureEncrypted;
            _TLS_1_2_Protocol = source._TLS_1_2_Protocol;
            _isConnectionAborted = source._isConnectionAborted;
            _isAzure = source._isAzure;
            _dumpFilePath = source._dumpFilePath;
            _dumpInsertComments = source._dumpInsertComments;
            _dumpLineFeedChars = source._dumpLineFeedChars;
            _mySqlDumpVersionNew = source._mySqlDumpVersionNew;
        }

        /// <summary>
        /// Fills the native connection info, created when there is none, from the fields and the
        /// product's engine.
        /// </summary>
        public virtual void LoadConnectionInfo()
        {
            if (_pDBConnectionInfo == null)
            {
                // Created only once; later calls reuse the block and overwrite every field listed
                // below.
                _pDBConnectionInfo = (CFDDatabaseConnectionInfo*)NativeMethods.New((uint)sizeof(CFDDatabaseConnectionInfo));
            }

            CFDDatabaseConnectionInfo* info = _pDBConnectionInfo;
            // SetDBType comes first because it also rebuilds the engine's compatibility lists from
            // the engine code.
            info->SetDBType(GetDBType(_ProductType));
            info->m_nPort = _port;
            info->m_strHost.SetString(_host);
            info->m_strDatabase.SetString(_dbName);
            info->m_strUser.SetString(_userName);
            info->m_strPassword.SetString(_userPassword);
            info->m_strSchema.SetString(_schemaName);
            info->m_strCharSet.SetString(_charSet);
            info->m_strDumpFile.SetString(_dumpFilePath);
            info->m_nConnectionType = _connectionType;
            info->m_nCursorLocation = _cursorLocation;
            info->m_nAuthentication = _authecationType;
            info->m_bTLS_1_2_Protocol = _TLS_1_2_Protocol;
            info->m_bAzureEncrypted = _isAzureEncrypted;
        }

        /// <summary>
        /// Whether the engine can hold the triggers of a synchronization.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetHaveTriggers()
        {
            // CanSync gives false for an engine code missing from the native table of engines.
            return CFDDatabaseConnectionInfo.CanSync(GetDBType(_ProductType));
        }

        /// <summary>
        /// Whether the engine can synchronize both ways.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetHaveBidirectional()
        {
            return CFDDatabaseConnectionInfo.CanSync(GetDBType(_ProductType));
        }

        /// <summary>
        /// Releases the native connection info and the session manager.
        /// </summary>
        protected void ReleaseNativeInfo()
        {
            if (_pDBConnectionInfo != null)
            {
                CFDDatabaseConnectionInfo.Release(_pDBConnectionInfo);
                // Cleared so a second call skips the release instead of freeing the block again.
                _pDBConnectionInfo = null;
            }
            NativeMethods.Delete(m_SessionManager);
            m_SessionManager = null;
        }
    }
}
