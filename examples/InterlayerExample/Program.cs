/*
 * Drives the library from a console, one feature at a time. It describes three connections and
 * clones one, converts a text to a numeric variant, and builds a two-field, three-row native
 * recordset that is loaded for the viewer and exported as CSV and XLSX into the temp folder. It
 * then shortens an Oracle structure's names through a tree, builds a filter and its preview query,
 * runs a two-pair migration job, relays an engine message and loads a scheduler trigger. Each
 * asynchronous step, an export or the job, is awaited on a ManualResetEvent that its completion
 * handler sets, and only then are its results printed.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using ExporterAPI;
using Interlayer;
using Interlayer.Connections;
using Interlayer.Options;
using Interlayer.Scheduler;
using Interlayer.Settings;

/// <summary>
/// Plays the host's part: runs each job of the library once and prints what comes back.
/// </summary>
internal static unsafe class Program
{
    /// <summary>
    /// Returns a block of unmanaged memory sized for T. AllocHGlobal does not clear what it hands
    /// out, so the default assignment zeroes every field before a native struct is built in the
    /// block.
    /// </summary>
    private static T* Alloc<T>() where T : unmanaged
    {
        T* block = (T*)Marshal.AllocHGlobal(sizeof(T));
        *block = default(T);
        return block;
    }

    private static void Main()
    {
        // A console host has no message loop, so the job's completion must not wait for one.
        WindowsFormsSynchronizationContext.AutoInstall = false;

        // Connections
        InterlayerConnections connections = new InterlayerConnections(IntPtr.Zero);
        InterlayerConnectionInfo mysql = connections.CreateInterlayerConnectionInfo("shop", DBTypes.DATABASE_MYSQL);
        InterlayerConnectionInfo oracle = connections.CreateInterlayerConnectionInfo("warehouse", DBTypes.DATABASE_ORACLE);
        InterlayerConnectionInfo dump = connections.CreateInterlayerConnectionInfo("backup", DBTypes.DATABASE_POSTGRESDUMP);
        // The host is set before Clone, so the clone starts from a source that has a field changed
        // after construction.
        mysql.Host = "localhost";
        InterlayerConnectionInfo clone = mysql.Clone();
        Console.WriteLine("Connections: {0} {1}, {2} {3}, {4} {5}", mysql.ConnectionName, mysql.ProductType, oracle.ConnectionName, oracle.ProductType, dump.ConnectionName, dump.ProductType);
        Console.WriteLine("Clone: {0}, equal: {1}", clone.GetType().Name, clone.CompareConnectionInfo(mysql));
        Console.WriteLine("MySQL copies to: {0}", string.Join(", ", mysql.GetCompatibilityDatabaseList()));
        Console.WriteLine("MySQL to Oracle: {0}; dump lists {1} engines", mysql.IsCompatibilityWithDatabase(ProductDatabase.oracle), dump.GetCompatibilityDatabaseList().Count);

        // Values
        CFDVariant* number = ILVariant.GetValue("1234", DataTypes.fdNumeric);
        Console.WriteLine("Value: \"1234\" -> {0} -> \"{1}\"", ILVariant.GetValueAsInt(number), ILVariant.GetValueAsString(number));

        // A recordset as the engine opens it, loaded for the viewer and exported
        CFDRecordset* native = CFDRecordset.New("people", 2, 3);
        // The quote in the second name and the comma in the third test how the delimited writer
        // qualifies text; with a double-quote qualifier the second name becomes "Bob ""B""".
        string[] names = { "Ann", "Bob \"B\"", "Cy, C" };
        CFDFieldInfo* id = CFDObjectInfo.New<CFDFieldInfo>("id", DBTypes.dbtMyODBC);
        id->m_nType = DataTypes.fdNumeric;
        CFDFieldInfo* name = CFDObjectInfo.New<CFDFieldInfo>("name", DBTypes.dbtMyODBC);
        name->m_nType = DataTypes.fdText;
        // Slot 0 is id and slot 1 is name, matching the column index that SetValue uses below.
        native->SetField(0, id);
        native->SetField(1, name);
        for (int row = 0; row < 3; row++)
        {
            // Ids run from 1 to 3 for rows 0 to 2.
            native->SetValue(row, 0, ILVariant.GetValue(row + 1, DataTypes.fdNumeric));
            native->SetValue(row, 1, ILVariant.GetValue(names[row], DataTypes.fdText));
        }
        ILRecordset recordset = new ILRecordset(native, DBTypes.dbtMyODBC, null, 0, null);
        recordset.WriteExampleInThread();
        Console.WriteLine("Viewer: page {0}, columns {1}", recordset.GetCurrentPageIndex, recordset.GetTableCollumns().Count);
        foreach (ILExporterFileFormats format in new[] { ILExporterFileFormats.Csv, ILExporterFileFormats.Xlsx })
        {
            ILExporterSettings settings = new ILExporterSettings();
            settings.SetFileFormat(format);
            // The file name comes from the lowercased enum name, so the two passes write
            // people.csv and people.xlsx in the temp folder.
            string outFile = Path.Combine(Path.GetTempPath(), "people." + format.ToString().ToLowerInvariant());
            ILExporter exporter = new ILExporter(recordset, settings, outFile);
            ManualResetEvent finished = new ManualResetEvent(false);
            // The handler prints the sender and sets the event; without the Set, the WaitOne below
            // would block for ever.
            exporter.ExportingFinished += (sender, args) => { Console.WriteLine("Export: {0}", sender); finished.Set(); };
            exporter.Start();
            // Waiting here keeps the copy on the next line from running before the worker has
            // written the temporary file.
            finished.WaitOne();
            // Arguments are evaluated left to right, so the copy runs before FileInfo reads the
            // output file's length.
            Console.WriteLine("Copied to {0}: {1}, {2} bytes", outFile, exporter.CopyTmpFileToOut(), new FileInfo(outFile).Length);
        }
        // Reads back the file written by the CSV pass of the loop.
        Console.Write(File.ReadAllText(Path.Combine(Path.GetTempPath(), "people.csv")));

        // A structure with a name cut for Oracle, and its tree node
        CFDDatabaseInfo* warehouse = CFDObjectInfo.New<CFDDatabaseInfo>("warehouse", DBTypes.dbtOracle);
        // A long table name, which CutAllName below is asked to shorten for the Oracle
        // destination.
        CFDTableInfo* table = CFDObjectInfo.New<CFDTableInfo>("customer_orders_of_the_last_ten_years", DBTypes.dbtOracle);
        warehouse->m_Tables.AddTail(table);
        TreeView tree = new TreeView();
        // The warehouse node holds the database object and its only child holds the table, so
        // node.Nodes[0] below is the table's node.
        CILTreeElement node = new CILTreeElement("warehouse", warehouse);
        node.Nodes.Add(new CILTreeElement("customer_orders_of_the_last_ten_years", table));
        // A node with a null object only groups others; CILTreeElement.Update leaves its text
        // unchanged.
        tree.Nodes.Add(new CILTreeElement("shop", null));
        tree.Nodes.Add(node);
        // Both structure pointers name the one warehouse object, and the connection infos give a
        // MySQL source and an Oracle destination.
        InterlayerSettings pairSettings = new InterlayerSettings { m_pStructureSrc = warehouse, m_pStructureDest = warehouse, m_InterLayerSourceConnectInfo = mysql, m_InterLayerDestConnectInfo = oracle };
        InterlayerDBOptions options = new InterlayerDBOptions();
        options.Load(node, pairSettings);
        options.CutAllName();
        options.Update();
        // The table node's text is the object's name as CILTreeElement.Update last copied it.
        Console.WriteLine("Cut for Oracle: {0}", node.Nodes[0].Text);

        // A filter and its preview query
        InterlayerFilter filter = new InterlayerFilter { m_pTableInfo = table, m_pFilterInfo = Alloc<CFDFilterInfo>(), m_nSrcDBType = DBTypes.dbtMSSQL };
        // The item, like the filter info above, lives in zeroed unmanaged memory from Alloc.
        CFDFilterItemInfo* item = Alloc<CFDFilterItemInfo>();
        item->m_strFieldName.SetString("name");
        item->m_nCondition = FilterCondition.fdNotEqualTo;
        // Copies the variant struct into the item by value.
        item->m_Value = *ILVariant.GetValue("Bob", DataTypes.fdText);
        filter.m_pFilterInfo->m_Items.AddTail(item);
        foreach (FilterItem condition in filter.GetFilterList())
        {
            Console.WriteLine("Filter: {0} {1} {2}", condition.Field.Name, condition.Condition.Name, condition.Value);
        }
        Console.WriteLine("Preview: {0}", filter.Preview_BuildQuery());

        // A migration job of two pairs
        InterlayerMigrationJob job = new InterlayerMigrationJob();
        // One pair per direction, and both pairs read the same warehouse structure.
        foreach (MigrationDirectionType direction in new[] { MigrationDirectionType.Convertation, MigrationDirectionType.Synchronization })
        {
            // Each pair gets its own config block and its own destination database, so the two
            // pairs never write to one object.
            job.SettingsList.Add(new InterlayerSettings { m_directType = direction, m_pStructureSrc = warehouse, m_pStructureConfig = Alloc<CFDConfigInfo>(),
                m_pStructureDest = CFDObjectInfo.New<CFDDatabaseInfo>("copy", DBTypes.dbtPostgre) });
        }
        ManualResetEvent complete = new ManualResetEvent(false);
        // The handler only sets the event; the WaitOne after OperationStart blocks until it has
        // run.
        job.CompleteHandleEvent += (sender, args) => complete.Set();
        job.OperationStart(true);
        complete.WaitOne();
        // Reads the first pair's destination only.
        Console.WriteLine("Job complete: each destination holds {0} table(s)", job.SettingsList[0].m_pStructureDest->m_Tables.m_nCount);

        // An engine message relayed to a handler
        InterlayerMessageSender.MessageSenderEvent += (text, icon) => { Console.WriteLine("Message ({0}): {1}", icon, text); return DialogResult.OK; };
        ATL.CString message = default(ATL.CString);
        message.SetString("The copy has finished.");
        // The message is passed by address; it is a local of Main, so the pointer stays valid for
        // the call.
        Console.WriteLine("Answer: {0}", InterlayerMessageSender.MessageSenderFunk(&message, MessageType.Information));

        // A trigger filled and the scheduler loaded
        _TASK_TRIGGER trigger = default(_TASK_TRIGGER);
        // The trigger and the service are locals whose addresses the dialog keeps, so those
        // pointers are valid only while Main runs.
        CSchedulerService service = default(CSchedulerService);
        InterlayerSchedulerDlg scheduler = new InterlayerSchedulerDlg { m_pWrapperTrigger = &trigger, m_pService = &service };
        // The first argument is the size of the trigger struct, cast to ushort.
        scheduler.SetWrapperTrigger((ushort)sizeof(_TASK_TRIGGER), 0, 2026, 12, 13, 0, 0, 0, 2, 30, 0, 0, 0, 1, 0, 0);
        scheduler.Load();
        // Prints the fields that SetWrapperTrigger and Load filled in the locals above.
        Console.WriteLine("Trigger: {0} at {1:00}:{2:00}; service handle {3}", trigger.TriggerType, trigger.wStartHour, trigger.wStartMinute, service.m_hService);
    }
}
