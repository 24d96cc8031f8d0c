/*
 * Copies native field descriptions into managed objects and caches recordset rows in pages of
 * managed values. ILFieldInfo and TableColumn read a CFDFieldInfo once at construction, and
 * ILFilterItemInfo only holds filter settings. DataThread.LoadData fills a Page with one
 * DataCacheList per row, each holding one DataCacheItem per field keyed by column number, and
 * signals its AutoResetEvent when it stops. ILRecordset keeps the cached pages and, from a row
 * index, finds the page holding it, a page to replace, or a page 200 rows away. StopLoadData
 * aborts the thread held in _loadDataThread.
 */
namespace Interlayer {
    using System;
    using System.Collections.Generic;
    using System.Runtime.ExceptionServices;
    using System.Threading;
    using ExporterAPI;

    public class ILFieldInfo {
        private string _fieldName;
        private bool _HaveLength;
        private bool _NeedLength;
        private bool _HaveScale;
        private bool _HaveDefault;
        private string _SQLTypeString;
        private DataTypes _DataType;
        private DataTypesCategories _dataTypeCategories;
        private string _SQLType;
        private int _SQLLength;
        private int _SQLScale;
        private bool _NULLable;
        private bool _Unsigned;
        private bool _AutoIncrement;
        private string _Default;
        /// <summary>
        /// Kept alongside the copied values; the other fields are read once in the constructor, so
        /// later changes to the native field show only through this pointer.
        /// </summary>
        public unsafe CFDFieldInfo* _CFieldInfo;

        /// <summary>
        /// Mirrors the native field; the SQL type string adds the length and scale that the type has.
        /// </summary>
        public unsafe ILFieldInfo(CFDFieldInfo* pFieldInfo) {
            _CFieldInfo = pFieldInfo;
            _fieldName = pFieldInfo->m_Object.m_strName.ToString();
            _HaveLength = pFieldInfo->m_bHaveLength;
            _NeedLength = pFieldInfo->m_bNeedLength;
            _HaveScale = pFieldInfo->m_bHaveScale;
            _HaveDefault = pFieldInfo->m_bHaveDefault;
            _DataType = pFieldInfo->m_nType;
            _dataTypeCategories = pFieldInfo->m_nCategory;
            _SQLType = pFieldInfo->m_strSQLType.ToString();
            _SQLLength = pFieldInfo->m_nLength;
            _SQLScale = pFieldInfo->m_nScale;
            // For example, type DECIMAL with length 10 and scale 2 gives DECIMAL(10,2), and
            // VARCHAR with length 50 and no scale gives VARCHAR(50). A type without a length stays
            // as it is, whatever the length and scale hold.
            _SQLTypeString = _HaveLength ? _SQLType + "(" + _SQLLength + (_HaveScale ? "," + _SQLScale : "") + ")" : _SQLType;
            _NULLable = pFieldInfo->m_bNullable;
            _Unsigned = pFieldInfo->m_bUnsigned;
            _AutoIncrement = pFieldInfo->m_bAutoIncrement;
            _Default = pFieldInfo->m_strDefault.ToString();
        }

        public unsafe CFDFieldInfo* CFieldInfo { get { return _CFieldInfo; } }
        public bool IsHaveLength { get { return _HaveLength; } }
        public string FieldName { get { return _fieldName; } }
        public bool IsNeedLength { get { return _NeedLength; } }
        public bool IsAutoIncrement { get { return _AutoIncrement; } }
        /// <summary>
        /// Casts the native type to the managed enum by numeric value.
        /// </summary>
        public IlDataTypes GetDataType { get { return (IlDataTypes)_DataType; } }
        public IlDataTypesCategories GetDataTypeCategories { get { return (IlDataTypesCategories)_dataTypeCategories; } }
        public bool IsHaveDefault { get { return _HaveDefault; } }
        public bool IsHaveScale { get { return _HaveScale; } }
        public bool IsNULLabel { get { return _NULLable; } }
        public int GetSQLLength { get { return _SQLLength; } }
        public int GetSQLScale { get { return _SQLScale; } }
        public string GetSQLType { get { return _SQLType; } }
        public string GetSQLTypeString { get { return _SQLTypeString; } }
        public bool IsUnsigned { get { return _Unsigned; } }
        public string GetDefault { get { return _Default; } }
    }

    public class ILFilterItemInfo {
        private bool _isEnable;
        private string _strFieldName;
        private ILFilterCondition _condition;
        private object _value;
        private string _valueString;
        private ILFilterConditionAdd _conditionAdd;

        /// <summary>
        /// The value is stored only as its text, so a null value throws NullReferenceException from
        /// ToString. Value stays null until it is set, and a new item starts enabled.
        /// </summary>
        public ILFilterItemInfo(string strFieldName, ILFilterCondition condition, object valueString, ILFilterConditionAdd conditionAdd) {
            _strFieldName = strFieldName;
            _condition = condition;
            _valueString = valueString.ToString();
            _conditionAdd = conditionAdd;
            _isEnable = true;
        }
        public string FieldName { get { return _strFieldName; } set { _strFieldName = value; } }
        public object Value { get { return _value; } set { _value = value; } }
        public string StringValue { get { return _valueString; } set { _valueString = value; } }
        public ILFilterCondition FilterCondition { get { return _condition; } set { _condition = value; } }
        public ILFilterConditionAdd FilterConditionAdd { get { return _conditionAdd; } set { _conditionAdd = value; } }
        public bool Enable { get { return _isEnable; } set { _isEnable = value; } }
    }

    /// <summary>
    /// Holds values keyed by integer index; LoadData stores one value per item under its column
    /// number.
    /// </summary>
    public class DataCacheItem : IDisposable {
        private Dictionary<int, object> _cacheItemData;

        public DataCacheItem() {
            _cacheItemData = new Dictionary<int, object>();
        }
        private void ReleaseItemData() {
            if (_cacheItemData != null) {
                foreach (KeyValuePair<int, object> item in _cacheItemData) {
                    IDisposable disposableItem = (object)item as IDisposable;
                    if (disposableItem != null) {
                        disposableItem.Dispose();
                    }
                }
                IDisposable disposableData = (object)_cacheItemData as IDisposable;
                if (disposableData != null) {
                    disposableData.Dispose();
                }
            }
        }
        /// <summary>
        /// A duplicate index makes Dictionary.Add throw ArgumentException, which is rethrown as an
        /// ILException carrying only the message.
        /// </summary>
        public void AddValue(int index, object val) {
            try {
                _cacheItemData.Add(index, val);
            } catch (Exception ex) {
                throw new ILException(ex.Message);
            }
        }
        /// <summary>
        /// Replaces only an existing index and returns false otherwise, without adding it.
        /// </summary>
        public bool SetValue(int index, object val) {
            if (_cacheItemData.ContainsKey(index)) {
                _cacheItemData[index] = val;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns null both for an absent index and for a stored null, so callers cannot tell the
        /// two apart.
        /// </summary>
        public object GetValue(int index) {
            foreach (KeyValuePair<int, object> item in _cacheItemData) {
                if (item.Key == index) {
                    return item.Value;
                }
            }
            return null;
        }
        public int GetCount() {
            return _cacheItemData == null ? 0 : _cacheItemData.Count;
        }
        /// <summary>
        /// Only the disposing path releases the stored values.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (disposing) {
                ReleaseItemData();
            }
        }
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// A list of DataCacheItem objects; in LoadData one list stands for one row, and its positions
    /// match column numbers.
    /// </summary>
    public class DataCacheList : IDisposable {
        private List<DataCacheItem> _cacheItemList;

        /// <summary>
        /// Each item gets a single entry keyed by its own position with a null value, so for size
        /// 3, item 2 answers GetValue(2) with null and SetValue(2, x) with true.
        /// </summary>
        public DataCacheList(int size) {
            _cacheItemList = new List<DataCacheItem>();
            for (int i = 0; i < size; i++) {
                DataCacheItem cacheItem = new DataCacheItem();
                cacheItem.AddValue(i, null);
                _cacheItemList.Add(cacheItem);
            }
        }
        public DataCacheList() {
            _cacheItemList = new List<DataCacheItem>();
        }
        private void ReleaseItemList() {
            if (_cacheItemList != null) {
                foreach (DataCacheItem cacheItem in _cacheItemList) {
                    if (cacheItem != null) {
                        cacheItem.Dispose();
                    }
                }
                IDisposable disposableList = (object)_cacheItemList as IDisposable;
                if (disposableList != null) {
                    disposableList.Dispose();
                }
            }
        }
        public void AddCache(DataCacheItem cacheItem) {
            _cacheItemList.Add(cacheItem);
        }
        /// <summary>
        /// An index outside the list throws ArgumentOutOfRangeException, which is rethrown as
        /// ILException with the same message.
        /// </summary>
        public DataCacheItem GetCache(int index) {
            DataCacheItem cacheItem = null;
            try {
                cacheItem = _cacheItemList[index];
            } catch (Exception ex) {
                throw new ILException(ex.Message);
            }
            return cacheItem;
        }
        /// <summary>
        /// Removing shifts every later item down by one position, and the removed item is not
        /// disposed here.
        /// </summary>
        public void DeleteCache(int index) {
            try {
                _cacheItemList.RemoveAt(index);
            } catch (Exception ex) {
                throw new ILException(ex.Message);
            }
        }
        public int GetItemCount() {
            return _cacheItemList == null ? 0 : _cacheItemList.Count;
        }
        protected virtual void Dispose(bool disposing) {
            if (disposing) {
                ReleaseItemList();
            }
        }
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// A block of cached rows covering the inclusive row range from the low index to the high index
    /// of the recordset.
    /// </summary>
    public class Page : IDisposable {
        private List<DataCacheList> _cacheRows;
        private int _pageIndex;
        private int _lowIndex;
        private int _highIndex;

        public Page(int pageIndex, int lowIndex, int highIndex) {
            _pageIndex = pageIndex;
            _lowIndex = lowIndex;
            _highIndex = highIndex;
            _cacheRows = new List<DataCacheList>();
        }
        private void ReleaseCacheRows() {
            if (_cacheRows != null) {
                int count = _cacheRows.Count;
                for (int i = 0; i < count; i++) {
                    if (_cacheRows[i] != null) {
                        IDisposable cacheRow = _cacheRows[i];
                        if (cacheRow != null) {
                            cacheRow.Dispose();
                        }
                    }
                }
                IDisposable disposableRows = (object)_cacheRows as IDisposable;
                if (disposableRows != null) {
                    disposableRows.Dispose();
                }
            }
        }
        public void AddCacheRow(DataCacheList cacheRow) {
            _cacheRows.Add(cacheRow);
        }
        /// <summary>
        /// Takes a position inside the page, not a recordset row: position 0 holds the low index
        /// row. A position at or past the count returns null, and a negative one throws and is
        /// rethrown as ILException.
        /// </summary>
        public DataCacheList GetCacheRow(int index) {
            try {
                if (_cacheRows.Count > index) {
                    return _cacheRows[index];
                }
                return null;
            } catch (Exception ex) {
                throw new ILException(ex.Message);
            }
        }
        public int GetRowCount() {
            return _cacheRows == null ? 0 : _cacheRows.Count;
        }
        public int GetIndex() {
            return _pageIndex;
        }
        public int GetLowIndex() {
            return _lowIndex;
        }
        public int GetHighIndex() {
            return _highIndex;
        }
        /// <summary>
        /// Both bounds are inclusive: with low 100 and high 199, row 199 is in the page and row 200
        /// is not.
        /// </summary>
        public bool IsRowInPage(int rowIndex) {
            return rowIndex >= _lowIndex && rowIndex <= _highIndex;
        }
        protected virtual void Dispose(bool disposing) {
            if (disposing) {
                ReleaseCacheRows();
            }
        }
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Loads one page from the native recordset; another thread can wait on _loadDataEvent for
    /// loading to end.
    /// </summary>
    public class DataThread : IDisposable {
        private unsafe CFDRecordset* _pRecordset;
        private Page _page;
        private int _pageIndex;
        private int _lowIndex;
        private int _highIndex;
        private DataCacheList _cacheRow;
        private DataCacheItem _cacheItem;
        /// <summary>
        /// Starts unsignaled; an AutoResetEvent releases one waiter per Set and then resets itself.
        /// </summary>
        public AutoResetEvent _loadDataEvent;
        /// <summary>
        /// Counts only rows fully added to the page, so after a stop it equals the number of rows
        /// the page holds.
        /// </summary>
        public int _ReadRowCount;

        public unsafe DataThread(CFDRecordset* recordset, int pageIndex, int lowIndex, int highIndex) {
            _pRecordset = recordset;
            _pageIndex = pageIndex;
            _lowIndex = lowIndex;
            _highIndex = highIndex;
            _page = null;
            _loadDataEvent = new AutoResetEvent(false);
            _ReadRowCount = 0;
        }
        private void ReleaseLoadDataEvent() {
            if (_loadDataEvent != null) {
                _loadDataEvent.Close();
                IDisposable loadDataEvent = _loadDataEvent;
                if (loadDataEvent != null) {
                    loadDataEvent.Dispose();
                }
            }
        }
        public Page GetDataPage() {
            return _page;
        }
        /// <summary>
        /// Loads rows _lowIndex to _highIndex of the recordset into a new page, a DataCacheList per
        /// row with a DataCacheItem per field, and signals _loadDataEvent at the end, also when the
        /// loading is stopped.
        /// </summary>
        public unsafe void LoadData() {
            try {
                // The page is created before any row is read, so GetDataPage returns null before
                // LoadData runs and a partly filled page while it runs or after it is stopped.
                _page = new Page(_pageIndex, _lowIndex, _highIndex);
                for (int row = _lowIndex; row <= _highIndex; row++) {
                    _cacheRow = new DataCacheList();
                    // For example, low 100 and high 199 with 5 fields reads 100 rows of 5 values
                    // each.
                    for (int column = 0; column < _pRecordset->m_nFieldCount; column++) {
                        _cacheItem = new DataCacheItem();
                        // Each value goes into its own DataCacheItem keyed by the column,
                        // converted from the native variant by CFDVariant.ToObject.
                        _cacheItem.AddValue(column, CFDVariant.ToObject(_pRecordset->GetValue(row, column)));
                        _cacheRow.AddCache(_cacheItem);
                    }
                    _page.AddCacheRow(_cacheRow);
                    _ReadRowCount++;
                }
            } catch (ILException) {
                // AddValue wraps the abort of StopLoadData in an ILException; the abort goes on.
                if ((Thread.CurrentThread.ThreadState & ThreadState.AbortRequested) == 0) {
                    throw;
                }
            } finally {
                // Setting the event in finally wakes the waiter also when loading throws or is
                // aborted.
                _loadDataEvent.Set();
            }
        }
        protected virtual void Dispose(bool disposing) {
            if (disposing) {
                ReleaseLoadDataEvent();
            }
        }
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    public class TableColumn : IDisposable {
        private string _name;
        private string _sqlType;
        private int _dtType;
        private ColumnType _type;
        private bool _isReadOnly;
        private IlDataTypes _ilDataType;

        /// <summary>
        /// The column of a field: booleans as check boxes, binary values as images, dates and times
        /// as dates, the others as text; an autoincrement column is read only.
        /// </summary>
        public unsafe TableColumn(CFDFieldInfo* pFieldInfo) {
            _name = pFieldInfo->m_Object.m_strName.ToString();
            _sqlType = pFieldInfo->m_strSQLType.ToString();
            // The native type is kept both as its number and cast to IlDataTypes.
            _dtType = (int)pFieldInfo->m_nType;
            _ilDataType = (IlDataTypes)pFieldInfo->m_nType;
            _isReadOnly = pFieldInfo->m_bAutoIncrement;
            switch (pFieldInfo->m_nType) {
                case DataTypes.fdBoolean:
                    _type = ColumnType.CHECKBOX;
                    break;
                case DataTypes.fdBinary:
                    _type = ColumnType.IMAGE;
                    break;
                case DataTypes.fdDateTime:
                    _type = ColumnType.DATE;
                    break;
                default:
                    _type = ColumnType.TEXTBOX;
                    break;
            }
        }

        public string GetName() {
            return _name;
        }
        public string GetSqlType() {
            return _sqlType;
        }
        public int GetDataType() {
            return _dtType;
        }
        /// <summary>
        /// Hides object.GetType with new: a call through a TableColumn variable gets the column
        /// kind, while a call through an object reference still gets the System.Type.
        /// </summary>
        public new ColumnType GetType() {
            return _type;
        }
        public bool IsReadOnly() {
            return _isReadOnly;
        }
        /// <summary>
        /// Nothing to release; the column holds only managed values.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
        }
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    public partial class ILRecordset : IDisposable {
        private unsafe CFDFilterInfo* _filter;
        private unsafe CFDRecordset* _recordset;
        private DBTypes _dbType;
        private int _limit;
        /// <summary>
        /// Cached pages; the lookup methods below scan every entry by its low and high indices
        /// rather than relying on list order.
        /// </summary>
        private List<Page> _dataPages;
        private List<ILFieldInfo> _fieldsInfo;
        private List<TableColumn> _tableColumns;
        /// <summary>
        /// One-based page number of the last row looked up, at 100 rows per page.
        /// </summary>
        private int _currentPage;
        private Thread _loadDataThread;
        private string _tableName;
        private int _nPositionInRecordset;
        public unsafe CFDDatabaseConnectionInfo* _pConnectionInfo;

        /// <summary>
        /// Returns a cached page position chosen by low index. If the first page's low index is at
        /// most the row, it takes the page with the smallest low index; otherwise it takes the
        /// largest. For low indices 200, 400, 0 and row 450, the first low index 200 is not above
        /// 450, so the smallest wins and position 2 is returned. An empty list returns 0.
        /// </summary>
        private int GetFarthestPageIndex(int rowIndex) {
            int count = _dataPages == null ? 0 : _dataPages.Count;
            int searchCount = count;
            if (count == 0) {
                return 0;
            }
            // With more than three pages the last entry in the list is left out of the search;
            // with three or fewer, all are searched.
            if (count > 3) {
                searchCount = count - 1;
            }
            bool rowAboveFirstPage = true;
            int farthestIndex = 0;
            if (_dataPages[0].GetLowIndex() > rowIndex) {
                rowAboveFirstPage = false;
            }
            int farthestLowIndex = 0;
            for (int i = 0; i < searchCount; i++) {
                if (i == 0) {
                    farthestLowIndex = _dataPages[0].GetLowIndex();
                } else {
                    int lowIndex = _dataPages[i].GetLowIndex();
                    if (rowAboveFirstPage) {
                        if (lowIndex < farthestLowIndex) {
                            farthestLowIndex = lowIndex;
                            farthestIndex = i;
                        }
                    } else if (lowIndex > farthestLowIndex) {
                        farthestLowIndex = lowIndex;
                        farthestIndex = i;
                    }
                }
            }
            return farthestIndex;
        }
        /// <summary>
        /// Looks for a page whose low index is exactly 200 rows before or after the row and moves
        /// the row 100 away from it. For row 500, a page starting at 300 is returned and the row
        /// becomes 600, and a page starting at 700 makes it 400. Returns -1 with fewer than three
        /// pages, for row 0, or when neither low index is cached. The first match in list order
        /// wins.
        /// </summary>
        private unsafe int GetReplacePageIndexEx(int* rowIndex) {
            if (_dataPages == null) {
                return -1;
            }
            int count = _dataPages.Count;
            if (count == 0 || count < 3) {
                return -1;
            }
            int row = *rowIndex;
            if (row == 0) {
                return -1;
            }
            int replaceIndex = -1;
            int previousLowIndex = row - 200;
            int nextLowIndex = row + 200;
            for (int i = 0; i < count; i++) {
                int lowIndex = _dataPages[i].GetLowIndex();
                if (lowIndex == previousLowIndex) {
                    replaceIndex = i;
                    *rowIndex = *rowIndex + 100;
                    break;
                }
                if (lowIndex == nextLowIndex) {
                    replaceIndex = i;
                    *rowIndex = *rowIndex - 100;
                    break;
                }
            }
            return replaceIndex;
        }
        /// <summary>
        /// Returns the position of the first cached page whose inclusive range holds the row, or
        /// -1. It updates _currentPage first, even with no pages: row 250 gives 250 / 100 + 1 = 3.
        /// </summary>
        private int GetCachePageIndex(int rowIndex) {
            int count = _dataPages == null ? 0 : _dataPages.Count;
            _currentPage = rowIndex / 100 + 1;
            if (count == 0) {
                return -1;
            }
            for (int i = 0; i < count; i++) {
                if (_dataPages[i].IsRowInPage(rowIndex)) {
                    return i;
                }
            }
            return -1;
        }
        private int GetCachePageCount() {
            return _dataPages == null ? 0 : _dataPages.Count;
        }
        private int GetTableColumnCount() {
            return _tableColumns == null ? 0 : _tableColumns.Count;
        }
        public unsafe CFDRecordset* GetFdRecordset() {
            return _recordset;
        }
        /// <summary>
        /// True only for the MSSQL and Sybase database types.
        /// </summary>
        public bool MustGetNextRecordset() {
            return _dbType == DBTypes.MSSQL || _dbType == DBTypes.Sybase;
        }
        /// <summary>
        /// Runs WriteExample on a new thread and blocks the caller with Join until that thread
        /// ends, so the call returns only after the work is done.
        /// </summary>
        public void WriteExampleInThread() {
            Thread thread = new Thread(new ThreadStart(WriteExample));
            thread.Start();
            thread.Join();
        }
        /// <summary>
        /// Stores the native pointers and starts with empty page and column lists, no loading
        /// thread and a zero limit.
        /// </summary>
        public unsafe ILRecordset(CFDRecordset* recordset, DBTypes dbCoreType, CFDFilterInfo* pFilter, int bLimit, CFDDatabaseConnectionInfo* pConnectionInfo) {
            _filter = pFilter;
            _recordset = recordset;
            _dbType = dbCoreType;
            _pConnectionInfo = pConnectionInfo;
            _loadDataThread = null;
            _limit = 0;
            _dataPages = new List<Page>();
            _tableColumns = new List<TableColumn>();
        }
        ~ILRecordset() {
            Dispose(false);
        }
        private void FinalizeRecordset() {
            ((IDisposable)this).Dispose();
        }
        public List<TableColumn> GetTableCollumns() {
            return _tableColumns;
        }
        public List<ILFieldInfo> GetFieldsInfo() {
            return _fieldsInfo;
        }
        /// <summary>
        /// A number outside the field list throws ArgumentOutOfRangeException.
        /// </summary>
        public IlDataTypes GetDataTypeByCollumnNum(int num) {
            return _fieldsInfo[num].GetDataType;
        }
        /// <summary>
        /// Aborts the loading thread if it is still running, and LoadData's finally then signals
        /// its event. The field is cleared so a second call does nothing.
        /// </summary>
        public void StopLoadData() {
            if (_loadDataThread != null) {
                if (_loadDataThread.IsAlive) {
                    _loadDataThread.Abort();
                }
                _loadDataThread = null;
            }
        }
        public void WriteLogTested(int nPos, int pageIndex, int lowIndex, int highIndex) {
        }
        /// <summary>
        /// Same as calling Dispose through the IDisposable interface.
        /// </summary>
        public void Kill() {
            ((IDisposable)this).Dispose();
        }
        /// <summary>
        /// Page number set by the last GetCachePageIndex call.
        /// </summary>
        public int GetCurrentPageIndex { get { return _currentPage; } }

        /// <summary>
        /// The attribute lets corrupted-state exceptions such as access violations be caught within
        /// this method on .NET Framework.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing) {
            // An explicit Dispose releases the recordset through ReleaseRecordset; the finalizer's
            // call takes the other branch.
            if (disposing) {
                ReleaseRecordset();
            } else {
                FinalizeRecordset();
            }
        }
        /// <summary>
        /// SuppressFinalize keeps the finalizer from running after an explicit Dispose.
        /// </summary>
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
