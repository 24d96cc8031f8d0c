/*
 * Wraps a native exporter and its unmanaged settings block for managed callers. ILExporterSettings
 * allocates the settings structure, frees it in its finalizer, and writes each option into it by
 * casting the managed enums to the native ones by value. ILExporter passes the recordset pointer,
 * the settings pointer, the output file and three function pointers made from managed delegates to
 * FDExporter.New. Native log, time-left and finish messages come back through those pointers and
 * are raised as the three events, with the message text as the sender.
 */
namespace ExporterAPI {
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using Interlayer;
    using Interlayer.Connections;

    public class ILExporterSettings {
        private unsafe FDExporterSettings* _fdSettings;

        public unsafe ILExporterSettings() {
            // Initialize runs on the raw block; if it throws, the block is freed here and the
            // exception propagates, so the field is set only once the structure is initialized.
            FDExporterSettings* settings = (FDExporterSettings*)Marshal.AllocHGlobal(136);
            bool constructed = false;
            try {
                settings->Initialize();
                constructed = true;
            } finally {
                if (!constructed) {
                    Marshal.FreeHGlobal((IntPtr)settings);
                }
            }
            _fdSettings = settings;
        }
        /// <summary>
        /// Frees the settings block once no exporter holds this object.
        /// </summary>
        unsafe ~ILExporterSettings() {
            Marshal.FreeHGlobal((IntPtr)_fdSettings);
        }
        /// <summary>
        /// The pointer is valid only while this object is reachable, because the finalizer frees
        /// the block; anything holding the pointer must also keep this object referenced.
        /// </summary>
        public unsafe FDExporterSettings* GetFdSettings() {
            return _fdSettings;
        }
        public unsafe void SetFileFormat(ILExporterFileFormats format) {
            FDExporterSettings* settings = _fdSettings;
            // The format is stored in the structure before ApplyFileFormat is called with the same
            // value.
            settings->FileFormat = (ExporterFileFormats)format;
            settings->ApplyFileFormat((ExporterFileFormats)format);
        }
        public unsafe ILExporterFileFormats GetFileFormat() {
            return (ILExporterFileFormats)_fdSettings->FileFormat;
        }
        public unsafe void SetIsAppendFlag(bool val) {
            _fdSettings->IsAppend = val;
        }
        public unsafe bool GetRangeModFlag() {
            return _fdSettings->RangeMode;
        }
        public unsafe void SetRange(List<int> recornRange) {
            // The list must hold at least two elements, from and to; a shorter list throws
            // ArgumentOutOfRangeException before any field changes. For example [10, 50] turns on
            // range mode with RangeFrom 10 and RangeTo 50.
            int fromRecord = recornRange[0];
            int toRecord = recornRange[1];
            _fdSettings->RangeMode = true;
            _fdSettings->RangeFrom = fromRecord;
            _fdSettings->RangeTo = toRecord;
        }
        public unsafe void SetIncludeFieldsTitleFlag(bool val) {
            _fdSettings->IncludeFieldsTitle = val;
        }
        public unsafe void SetRecordDelimeter(ILRecordDelimeters val) {
            _fdSettings->RecordDelimeter = (RecordDelimeters)val;
        }
        public unsafe void SetFieldDelimeter(ILFieldDelimeters val) {
            _fdSettings->FieldDelimeter = (FieldDelimeters)val;
        }
        public unsafe void SetTextQualifier(ILTextQualifiers val) {
            _fdSettings->TextQualifier = (TextQualifiers)val;
        }
        public unsafe void SetDbType(ProductDatabase productDb) {
            // The native database type comes from mapping the product through a new
            // InterlayerConnectionInfo.
            DBTypes dbType = new InterlayerConnectionInfo().GetDBType(productDb);
            _fdSettings->DbType = dbType;
        }
        public unsafe void SetDateOrder(ILDateOrders val) {
            _fdSettings->DateOrder = (DateOrders)val;
        }
        public unsafe bool GetAccessStatus(ILExporterSettingsParameterNames paramName) {
            return _fdSettings->GetAccessStatus((ExporterSettingsParameterNames)paramName);
        }
        public unsafe void SetUseXmlAtributesFormatFlag(bool val) {
            _fdSettings->UseXmlAtributesFormat = val;
        }
        public unsafe int GetCollumnListCount() {
            return _fdSettings->CollumnListCount;
        }
        /// <summary>
        /// Column number, name and work flag; ToString returns the name, so anything that formats
        /// the object as text shows the column name.
        /// </summary>
        public class CollumnInfo {
            public int Number;
            public string Name;
            public bool IsWork;
            public CollumnInfo(int number, string name, bool isWork) {
                Number = number;
                Name = name;
                IsWork = isWork;
            }
            public override string ToString() {
                return Name;
            }
        }
    }

    public class ILExporter {
        private unsafe FDExporter* _fdExporter;
        private unsafe FDExporterSettings* _fdExpSet;
        private ILRecordset _ilRecordset;
        /// <summary>
        /// Holding the settings object keeps it reachable, so its finalizer does not free the
        /// native block that the exporter was given.
        /// </summary>
        private ILExporterSettings _ilSettings;
        private IntPtr fnPointer;
        /// <summary>
        /// The three delegates are kept in fields so the garbage collector does not collect them
        /// while native code still holds the function pointers made from them.
        /// </summary>
        private WriteLogDelegate writeLogFnDelegate;
        private WriteTimeLeftStatusDelegate timeLeftStatusFnDelegate;
        private ExportingFinishedDelegate exportFinishFnDelegate;
        public List<int> _recordRange;

        /// <summary>
        /// Creates the native exporter over the recordset, the settings and the output file, and
        /// hands it the three callbacks.
        /// </summary>
        public unsafe ILExporter(ILRecordset recordset, ILExporterSettings settings, string outFile) {
            _ilRecordset = recordset;
            _ilSettings = settings;
            _fdExpSet = settings.GetFdSettings();
            _recordRange = new List<int>();
            writeLogFnDelegate = new WriteLogDelegate(WriteLog);
            timeLeftStatusFnDelegate = new WriteTimeLeftStatusDelegate(WriteTimeLeftLog);
            exportFinishFnDelegate = new ExportingFinishedDelegate(ExportingFinishedMessage);
            // Only the log callback's pointer is kept in a field; the other two pointers are made
            // inline in the call below, after their delegates exist.
            fnPointer = Marshal.GetFunctionPointerForDelegate(writeLogFnDelegate);
            _fdExporter = FDExporter.New(recordset.GetFdRecordset(), _fdExpSet, outFile, fnPointer,
                Marshal.GetFunctionPointerForDelegate(timeLeftStatusFnDelegate), Marshal.GetFunctionPointerForDelegate(exportFinishFnDelegate));
        }

        public event EventHandler ConvertationLogChanged;
        public event EventHandler TimeLeftStatusChanged;
        public event EventHandler ExportingFinished;

        public unsafe ILExporterFileTypes GetFileType() {
            return (ILExporterFileTypes)_fdExporter->GetFileType();
        }
        /// <summary>
        /// Native callback: copies the native string into a managed string and raises
        /// ConvertationLogChanged with that string as the sender and empty EventArgs. The handler
        /// is copied to a local so the null check and the call use the same delegate even if a
        /// subscriber detaches in between.
        /// </summary>
        public unsafe void WriteLog(ATL.CString* strLogString) {
            EventArgs args = new EventArgs();
            object logString = new string(strLogString->GetString());
            EventHandler handler = ConvertationLogChanged;
            if (handler != null) {
                handler(logString, args);
            }
        }
        /// <summary>
        /// Same pattern as WriteLog, raising TimeLeftStatusChanged.
        /// </summary>
        public unsafe void WriteTimeLeftLog(ATL.CString* strLogString) {
            EventArgs args = new EventArgs();
            object logString = new string(strLogString->GetString());
            EventHandler handler = TimeLeftStatusChanged;
            if (handler != null) {
                handler(logString, args);
            }
        }
        /// <summary>
        /// Same pattern, raising ExportingFinished with the native finish message as the sender.
        /// </summary>
        public unsafe void ExportingFinishedMessage(ATL.CString* strLogString) {
            EventArgs args = new EventArgs();
            object logString = new string(strLogString->GetString());
            EventHandler handler = ExportingFinished;
            if (handler != null) {
                handler(logString, args);
            }
        }
        /// <summary>
        /// Replaces the held settings, keeping the new object alive, and passes its native block to
        /// the exporter.
        /// </summary>
        public unsafe void SetSettings(ILExporterSettings setings) {
            _ilSettings = setings;
            _fdExporter->SetSettings(setings.GetFdSettings());
        }
        public unsafe bool CopyTmpFileToOut() {
            return _fdExporter->CopyTmpFileToOut();
        }
        public unsafe void Pause() {
            _fdExporter->Pause();
        }
        public unsafe void Resume() {
            _fdExporter->Resume();
        }
        public unsafe void Start() {
            _fdExporter->Start();
        }
        public unsafe void Abort() {
            _fdExporter->Abort();
        }
        /// <summary>
        /// Cdecl makes the function pointers marshalled from these delegates use the cdecl calling
        /// convention, which the native caller must match.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private unsafe delegate void ExportingFinishedDelegate(ATL.CString* strLogString);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private unsafe delegate void WriteLogDelegate(ATL.CString* strLogString);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private unsafe delegate void WriteTimeLeftStatusDelegate(ATL.CString* strLogString);
    }
}
