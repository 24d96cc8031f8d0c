namespace Interlayer {
    using System;
    using System.Collections.Generic;
    using System.Threading;

    public partial class ILRecordset {
        /// <summary>
        /// Reads the recordset's fields and loads its first page, rows 0 to 99, afresh: the
        /// columns and pages of an earlier run are disposed.
        /// </summary>
        public unsafe void WriteExample() {
            ReleaseCache();
            _fieldsInfo = new List<ILFieldInfo>();
            for (int i = 0; i < _recordset->m_nFieldCount; i++) {
                _fieldsInfo.Add(new ILFieldInfo(_recordset->GetField(i)));
                _tableColumns.Add(new TableColumn(_recordset->GetField(i)));
            }
            _tableName = _recordset->m_strTableName.ToString();

            LoadPage(0);
            GetCachePageIndex(0);
        }

        /// <summary>
        /// The row from its cached page; else loads the page of 100 rows that holds it and, when
        /// more than 3 pages are then cached, drops the farthest. Null for a row outside the
        /// recordset.
        /// </summary>
        public unsafe DataCacheList GetCacheRow(int rowIndex) {
            if (rowIndex < 0 || rowIndex >= _recordset->m_nRowCount) {
                return null;
            }
            int pageIndex = GetCachePageIndex(rowIndex);
            if (pageIndex < 0) {
                LoadPage(rowIndex / 100);
                if (GetCachePageCount() > 3) {
                    int farthestIndex = GetFarthestPageIndex(rowIndex);
                    _dataPages[farthestIndex].Dispose();
                    _dataPages.RemoveAt(farthestIndex);
                }
                pageIndex = GetCachePageIndex(rowIndex);
            }
            Page page = _dataPages[pageIndex];
            return page.GetCacheRow(rowIndex - page.GetLowIndex());
        }

        /// <summary>
        /// Loads page pageIndex, rows 100 * pageIndex to 100 * pageIndex + 99 (fewer at the end of
        /// the recordset), on _loadDataThread, so StopLoadData can stop it, and adds it to the cache.
        /// </summary>
        private unsafe void LoadPage(int pageIndex) {
            int lowIndex = pageIndex * 100;
            DataThread dataThread = new DataThread(_recordset, pageIndex, lowIndex, Math.Min(lowIndex + 100, _recordset->m_nRowCount) - 1);
            _loadDataThread = new Thread(new ThreadStart(dataThread.LoadData));
            _loadDataThread.Start();
            dataThread._loadDataEvent.WaitOne();
            _dataPages.Add(dataThread.GetDataPage());
            dataThread.Dispose();
        }

        /// <summary>
        /// Disposes and clears the cached pages and the columns.
        /// </summary>
        private void ReleaseCache() {
            foreach (Page page in _dataPages) {
                page.Dispose();
            }
            _dataPages.Clear();
            foreach (TableColumn column in _tableColumns) {
                column.Dispose();
            }
            _tableColumns.Clear();
        }

        /// <summary>
        /// Stops the loading, disposes the pages and columns and releases the native recordset.
        /// </summary>
        private unsafe void ReleaseRecordset() {
            StopLoadData();
            ReleaseCache();
            if (_recordset != null) {
                CFDRecordset.Release(_recordset);
                _recordset = null;
            }
        }
    }
}
