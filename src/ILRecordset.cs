namespace Interlayer {
    using System;
    using System.Collections.Generic;
    using System.Threading;

    public partial class ILRecordset {
        /// <summary>
        /// Reads the recordset's fields and loads its first page, rows 0 to 99.
        /// </summary>
        public unsafe void WriteExample() {
            _fieldsInfo = new List<ILFieldInfo>();
            for (int i = 0; i < _recordset->m_nFieldCount; i++) {
                _fieldsInfo.Add(new ILFieldInfo(_recordset->GetField(i)));
                _tableColumns.Add(new TableColumn(_recordset->GetField(i)));
            }
            _tableName = _recordset->m_strTableName.ToString();

            DataThread dataThread = new DataThread(_recordset, 0, 0, Math.Min(100, _recordset->m_nRowCount) - 1);
            _loadDataThread = new Thread(new ThreadStart(dataThread.LoadData));
            _loadDataThread.Start();
            dataThread._loadDataEvent.WaitOne();
            _dataPages.Add(dataThread.GetDataPage());
            dataThread.Dispose();
            GetCachePageIndex(0);
        }

        /// <summary>
        /// Stops the loading, disposes the pages and columns and releases the native recordset.
        /// </summary>
        private unsafe void ReleaseRecordset() {
            StopLoadData();
            foreach (Page page in _dataPages) {
                page.Dispose();
            }
            _dataPages.Clear();
            foreach (TableColumn column in _tableColumns) {
                column.Dispose();
            }
            _tableColumns.Clear();
            if (_recordset != null) {
                CFDRecordset.Release(_recordset);
                _recordset = null;
            }
        }
    }
}
