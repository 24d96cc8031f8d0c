/*
 * Native helpers over raw structure layouts, reached through byte offsets from the object pointer.
 * The list helpers share one layout: head node at +4, count at +12, free-node chain at +16 and
 * allocated block chain at +20, with each node's next pointer at node offset 0 and its payload at
 * node offset 8. Vector and string tidiers release heap storage and reset the fields to empty. A
 * resource manager tries its module handle at +4 before the one at +0. A layered byte cipher runs
 * alternating forward and backward passes over one block, and its decrypt side replays those
 * passes in reverse key order.
 */
using System;

internal partial class Module1
{
    /// <summary>
    /// The element count lives at offset 12; the RemoveAll helpers zero it and FreeNode decrements
    /// it, so this read tracks both.
    /// </summary>
    unsafe internal static int ItemListGetCount(CPtrList* e) => *(int*)((nint)e + 12);

    /// <summary>
    /// Iterator step for a node list: the position must point at a live node. It is advanced to
    /// that node's next pointer, and a pointer to the node's payload is returned, so the loop ends
    /// once the position becomes null after the tail.
    /// </summary>
    unsafe internal static CFDFieldInfo** FieldListGetNext(CFieldInfoList* e, __POSITION** rPosition)
    {
        // The position value is the node address itself; the node's first field is its next
        // pointer.
        CFieldInfoList.CNode* i = *(CFieldInfoList.CNode**)rPosition;
        *(int*)rPosition = *(int*)i;
        // Payload starts 8 bytes into the node, after the next and previous links.
        return (CFDFieldInfo**)((nint)i + 8);
    }

    /// <summary>
    /// Same stepping scheme as FieldListGetNext, but yields index-info payload pointers.
    /// </summary>
    unsafe internal static CFDIndexInfo** IndexListGetNext(CIndexInfoList* e, __POSITION** rPosition)
    {
        CIndexInfoList.CNode* i = *(CIndexInfoList.CNode**)rPosition;
        *(int*)rPosition = *(int*)i;
        return (CFDIndexInfo**)((nint)i + 8);
    }

    /// <summary>
    /// Destroys every string held in the list and then returns the list to its empty state,
    /// releasing all node storage at once rather than node by node.
    /// </summary>
    unsafe internal static void StringListRemoveAll(CStringList* e)
    {
        // Walk starts from the head node at offset 4; an empty list skips the loop.
        CStringList.CNode* p = *(CStringList.CNode**)((nint)e + 4);
        if (p != null)
        {
            do
            {
                // Each node's CString payload sits at offset 8 and must be destroyed before the
                // node memory goes away with the block chain.
                StringDestroy((ATL.CString*)((nint)p + 8));
                p = *(CStringList.CNode**)p;
            }
            while (p != null);
        }

        *(int*)((nint)e + 12) = 0;
        *(int*)((nint)e + 16) = 0;
        *(int*)((nint)e + 8) = 0;
        *(int*)((nint)e + 4) = 0;
        // Nodes are carved out of blocks chained from offset 20, so freeing that chain releases
        // every node in one call; the field is zeroed afterwards so a second RemoveAll frees
        // nothing twice.
        PlexFreeDataChain(*(int*)((nint)e + 20));

        *(int*)((nint)e + 20) = 0;
    }

    /// <summary>
    /// Forwards to the native delete; no destructor runs on the memory.
    /// </summary>
    unsafe internal static void DeletePointer(void* p) => NativeMethods.Delete(p);

    /// <summary>
    /// The exception's message string sits at its start, so destroying that string is its whole
    /// teardown.
    /// </summary>
    unsafe internal static void FilterExceptionDestroy(Interlayer.Options.InterlayerFilterException* e) => StringDestroy((ATL.CString*)e);

    /// <summary>
    /// Copies the message string from i into e and returns e, so assignments can be chained.
    /// </summary>
    unsafe internal static Interlayer.Options.InterlayerFilterException* FilterExceptionAssign(Interlayer.Options.InterlayerFilterException* e, Interlayer.Options.InterlayerFilterException* i)
    {
        StringAssign((ATL.CString*)e, (ATL.CString*)i);
        return e;
    }

    /// <summary>
    /// Deleting-destructor pattern: the object is always torn down, but its memory is released only
    /// when bit 0 of i is set. With i = 1 the object is freed; with i = 0 only its contents are
    /// destroyed, for objects whose storage is owned elsewhere.
    /// </summary>
    unsafe internal static void* FilterItemInfoDelete(CFDFilterItemInfo* e, uint i)
    {
        FilterItemInfoDestroy(e);
        // Only the lowest bit is tested, so i = 3 frees just as i = 1 does.
        if ((i & 1) == 0x1)
        {
            NativeMethods.Delete(e);
        }
        return e;
    }

    /// <summary>
    /// Returns a node to the list's free chain and decrements the count. When the count hits zero,
    /// the whole list is reset and its block chain freed, so the node pushed onto the free chain a
    /// moment earlier is released with it.
    /// </summary>
    unsafe internal static void NodeListFreeNode(CNodeList* e, CNodeList.CNode* i)
    {
        *(int*)i = *(int*)((nint)e + 16);
        *(int*)((nint)e + 16) = (int)i;
        *(int*)((nint)e + 12) = *(int*)((nint)e + 12) + -1;
        // Reaching zero means no node is in use, so the list resets fully rather than keeping idle
        // blocks.
        if (*(int*)((nint)e + 12) == 0)
        {
            CNodeList.CNode* n = *(CNodeList.CNode**)((nint)e + 4);
            if (n != null)
            {
                do
                {
                    n = *(CNodeList.CNode**)n;
                }
                while (n != null);
            }

            *(int*)((nint)e + 12) = 0;
            *(int*)((nint)e + 16) = 0;
            *(int*)((nint)e + 8) = 0;
            *(int*)((nint)e + 4) = 0;
            PlexFreeDataChain(*(int*)((nint)e + 20));

            *(int*)((nint)e + 20) = 0;
        }
    }

    /// <summary>
    /// Same node recycling as NodeListFreeNode, for a pointer list whose payloads need no
    /// destruction.
    /// </summary>
    unsafe internal static void ItemListFreeNode(CPtrList* e, CPtrList.CNode* i)
    {
        *(int*)i = *(int*)((nint)e + 16);
        *(int*)((nint)e + 16) = (int)i;
        *(int*)((nint)e + 12) = *(int*)((nint)e + 12) + -1;
        if (*(int*)((nint)e + 12) == 0)
        {
            CPtrList.CNode* n = *(CPtrList.CNode**)((nint)e + 4);
            if (n != null)
            {
                do
                {
                    n = *(CPtrList.CNode**)n;
                }
                while (n != null);
            }

            *(int*)((nint)e + 12) = 0;
            *(int*)((nint)e + 16) = 0;
            *(int*)((nint)e + 8) = 0;
            *(int*)((nint)e + 4) = 0;
            PlexFreeDataChain(*(int*)((nint)e + 20));

            *(int*)((nint)e + 20) = 0;
        }
    }

    /// <summary>
    /// Empties a pointer list: head, tail, count and free chain are zeroed and the block chain
    /// freed. Pointed-to objects are not deleted here; their owners must release them first.
    /// </summary>
    unsafe internal static void ItemListRemoveAll(CPtrList* e)
    {
        CPtrList.CNode* i = *(CPtrList.CNode**)((nint)e + 4);
        if (i != null)
        {
            do
            {
                i = *(CPtrList.CNode**)i;
            }
            while (i != null);
        }

        *(int*)((nint)e + 12) = 0;
        *(int*)((nint)e + 16) = 0;
        *(int*)((nint)e + 8) = 0;
        *(int*)((nint)e + 4) = 0;
        PlexFreeDataChain(*(int*)((nint)e + 20));

        *(int*)((nint)e + 20) = 0;
    }

    unsafe internal static void delete(void* e, void* i)
    {
    }

    /// <summary>
    /// Releases a vector of CString: each element from begin (offset 0) to end (offset 4) is
    /// destroyed, then the buffer is deleted. All three pointers, including capacity end at offset
    /// 8, are zeroed, so a second call finds begin zero and skips the release.
    /// </summary>
    unsafe internal static void StringVectorTidy(std.StringVector* e)
    {
        // A zero begin pointer means no buffer was ever allocated, so there is nothing to destroy
        // or delete.
        if (*(int*)e != 0)
        {
            // Iterators tied to the container are detached before the storage they point into is
            // freed.
            ContainerOrphanAll((std._Container_base0*)e);
            var i = *(ATL.CString**)((nint)e + 4);
            // Elements are 4 bytes apart, the size of one CString pointer field.
            for (ATL.CString* n = *(ATL.CString**)e; n != i; n = (ATL.CString*)((nint)n + 4))
            {
                StringDestroy(n);
            }

            // Elements are destroyed before the buffer is freed, so each string can still release
            // its own data.
            NativeMethods.Delete(*(void**)e);
        }

        *(int*)e = 0;
        *(int*)((nint)e + 4) = 0;
        *(int*)((nint)e + 8) = 0;
    }

    unsafe internal static void StringVectorDestroy(std.StringVector* e) => StringVectorTidy(e);

    /// <summary>
    /// Resets a small-buffer string to empty. Capacity is stored at offset 20 and size at 16. A
    /// capacity of 16 or more means the text lives on the heap behind the pointer at offset 0;
    /// below that, the characters are held inline. Example: capacity 15 deletes nothing; capacity
    /// 31 deletes the heap buffer.
    /// </summary>
    unsafe internal static void StdStringTidy(std.StdString* e)
    {
        // Capacity 15 is the inline limit, so only larger capacities own heap memory.
        if (16u <= (uint)*(int*)((nint)e + 20))
        {
            NativeMethods.Delete(*(void**)e);
        }

        *(int*)((nint)e + 20) = 0xf;
        *(int*)((nint)e + 16) = 0x0;
        *(byte*)e = 0x0;
    }

    /// <summary>
    /// Like StringVectorTidy, but the elements need no destruction, so only the buffer is freed
    /// before the three pointers are zeroed.
    /// </summary>
    unsafe internal static void VectorTidy(std.Vector* e)
    {
        if (*(int*)e != 0)
        {
            ContainerOrphanAll((std._Container_base0*)e);
            NativeMethods.Delete(*(void**)e);
        }

        *(int*)e = 0;
        *(int*)((nint)e + 4) = 0;
        *(int*)((nint)e + 8) = 0;
    }

    /// <summary>
    /// Both module handles start at zero, which every lookup treats as absent and
    /// ResourceManagerFree skips.
    /// </summary>
    unsafe internal static CResourceManager* ResourceManagerInit(CResourceManager* e)
    {
        *(int*)e = 0;
        *(int*)((nint)e + 4) = 0;
        return e;
    }

    /// <summary>
    /// Frees whichever of the two module handles is set. The fields keep their values afterwards,
    /// so a second call would free them again.
    /// </summary>
    unsafe internal static void ResourceManagerFree(CResourceManager* e)
    {
        var n = *(int*)e;
        if (n != 0)
        {
            FreeLibrary(n);
        }

        var i = *(int*)((nint)e + 4);
        if (i != 0)
        {
            FreeLibrary(i);
        }
    }

    /// <summary>
    /// Looks a resource up in the module at offset 4 first and falls back to the module at offset 0
    /// only when that lookup fails or that handle is zero. Returns null when neither module has it.
    /// </summary>
    unsafe internal static HRSRC__* ResourceManagerFindResource(CResourceManager* e, uint nIDResource, char* lpType)
    {
        HRSRC__* hResInfo = null;
        // Resource ids are passed as the low 16 bits, the integer-resource form FindResourceW
        // accepts in place of a name.
        var i = *(int*)((nint)e + 4);
        if (i != 0)
        {
            hResInfo = FindResourceW(i, (ushort)nIDResource, lpType);
            if (hResInfo != null)
            {
                return hResInfo;
            }
        }

        // Fallback module: reached when the first handle is zero or its lookup came back null.
        var n = *(int*)e;
        if (n != 0)
        {
            hResInfo = FindResourceW(n, (ushort)nIDResource, lpType);
        }

        return hResInfo;
    }

    /// <summary>
    /// Finds and loads a resource, preferring the module at offset 4. The result is returned at
    /// once only when both the find and the load there succeed; otherwise the module at offset 0 is
    /// searched and loaded from. Returns null when nothing loads.
    /// </summary>
    unsafe internal static void* ResourceManagerLoadResource(CResourceManager* e, uint nIDResource, char* lpType)
    {
        HRSRC__* hResInfo = null;
        void* r = null;
        var i = *(int*)((nint)e + 4);
        if (i != 0)
        {
            hResInfo = FindResourceW(i, (ushort)nIDResource, lpType);
            if (hResInfo != null)
            {
                // LoadResource must get the same module that FindResourceW searched, hence the
                // handle at offset 4 here.
                r = LoadResource(*(int*)((nint)e + 4), hResInfo);
                if (r != null)
                {
                    return r;
                }
            }
        }

        var n = *(int*)e;
        if (n != 0)
        {
            hResInfo = FindResourceW(n, (ushort)nIDResource, lpType);
        }

        if (hResInfo != null)
        {
            r = LoadResource(*(int*)e, hResInfo);
        }

        return r;
    }

    /// <summary>
    /// Loads an icon, trying the module at offset 4 first and the module at offset 0 second.
    /// Returns null if neither has it.
    /// </summary>
    unsafe internal static HICON__* ResourceManagerLoadIcon(CResourceManager* e, uint nIDResource)
    {
        HICON__* hResInfo = null;
        var i = *(int*)((nint)e + 4);
        if (i != 0)
        {
            hResInfo = LoadIconW(i, (ushort)nIDResource);
            if (hResInfo != null)
            {
                return hResInfo;
            }
        }

        var n = *(int*)e;
        if (n != 0)
        {
            hResInfo = LoadIconW(n, (ushort)nIDResource);
        }

        return hResInfo;
    }

    /// <summary>
    /// Bitmap counterpart of ResourceManagerLoadIcon, with the same module order and the same null
    /// result.
    /// </summary>
    unsafe internal static HBITMAP__* ResourceManagerLoadBitmap(CResourceManager* e, uint nIDResource)
    {
        HBITMAP__* hResInfo = null;
        var i = *(int*)((nint)e + 4);
        if (i != 0)
        {
            hResInfo = LoadBitmapW(i, (ushort)nIDResource);
            if (hResInfo != null)
            {
                return hResInfo;
            }
        }

        var n = *(int*)e;
        if (n != 0)
        {
            hResInfo = LoadBitmapW(n, (ushort)nIDResource);
        }

        return hResInfo;
    }

    /// <summary>
    /// Loads a string resource into lpBuffer, trying the module at offset 4 first. LoadStringW
    /// returns the character count, so a zero result, meaning the string was not found or is empty,
    /// moves on to the module at offset 0. The final count is returned, 0 if nothing loaded.
    /// </summary>
    unsafe internal static int ResourceManagerLoadString(CResourceManager* e, uint nIDResource, char* lpBuffer, int nBufferLen)
    {
        var r = 0;
        var i = *(int*)((nint)e + 4);
        if (i != 0)
        {
            r = LoadStringW(i, nIDResource, lpBuffer, nBufferLen);
            if (r != 0)
            {
                return r;
            }
        }

        var n = *(int*)e;
        if (n != 0)
        {
            r = LoadStringW(n, nIDResource, lpBuffer, nBufferLen);
        }

        return r;
    }

    /// <summary>
    /// Only disposes the string passed in; the object e is left untouched.
    /// </summary>
    unsafe internal static void ApplicationInfoSetPath(CSchedulerApplicationInfo* e, ATL.CString* strPath) => StringDestroy(strPath);

    /// <summary>
    /// As with ApplicationInfoSetPath, only the argument string is disposed.
    /// </summary>
    unsafe internal static void ApplicationInfoSetFilePath(CSchedulerApplicationInfo* e, ATL.CString* strFilePath) => StringDestroy(strFilePath);

    unsafe internal static CSchedulerTaskInfo* TaskInfoInit(CSchedulerTaskInfo* e) => e;

    unsafe internal static void TaskInfoDestroy(CSchedulerTaskInfo* e)
    {
    }

    unsafe internal static CSchedulerTriggerInfo* TriggerInfoInit(CSchedulerTriggerInfo* e) => e;

    unsafe internal static void TriggerInfoDestroy(CSchedulerTriggerInfo* e)
    {
    }

    unsafe internal static void TriggerInfoSetTrigger(CSchedulerTriggerInfo* e, _TASK_TRIGGER pTrigger)
    {
    }

    unsafe internal static void TriggerInfoSetDate(CSchedulerTriggerInfo* e, int nDay, int nMonth, int nYear)
    {
    }

    unsafe internal static void TriggerInfoSetTime(CSchedulerTriggerInfo* e, int nHour, int nMinute)
    {
    }

    unsafe internal static void TriggerInfoSetDuration(CSchedulerTriggerInfo* e, int nMinutes)
    {
    }

    unsafe internal static void TriggerInfoSetInterval(CSchedulerTriggerInfo* e, int nMinutes)
    {
    }

    unsafe internal static CSchedulerApplication* SchedulerApplicationInit(CSchedulerApplication* e) => e;

    unsafe internal static void SchedulerApplicationDestroy(CSchedulerApplication* e)
    {
    }

    /// <summary>
    /// Starts the service whose handle is stored at offset 28 and returns 1 on success. On failure
    /// the handle is closed and 0 returned, so the object's handle field is no longer usable after
    /// a 0 result.
    /// </summary>
    unsafe internal static int SchedulerServiceStart(CSchedulerService* e)
    {
        // No arguments are passed to the service: a count of 0 and a null argument vector.
        var r = StartServiceW(*(int*)((nint)e + 28), 0, 0);
        if (r == 0)
        {
            CloseServiceHandle(*(int*)((nint)e + 28));
            return 0;
        }
        return 1;
    }

    unsafe internal static int SchedulerServiceCheck(CSchedulerService* e) => 1;

    /// <summary>
    /// Equality is decided by the comparison function returning 0 against str2's character data.
    /// </summary>
    unsafe internal static bool StringsEqual(ATL.CString* str1, ATL.CString* str2) => StringCompare(str1, str2->GetString()) == 0;

    /// <summary>
    /// Destroys each scheduler task stored in the list's nodes, then resets the list and frees its
    /// blocks, like StringListRemoveAll.
    /// </summary>
    unsafe internal static void TaskListRemoveAll(CSchedulerTaskList* e)
    {
        CSchedulerTaskList.CNode* p = *(CSchedulerTaskList.CNode**)((nint)e + 4);
        if (p != null)
        {
            do
            {
                // Each task object sits at node offset 8 and needs its own teardown before node
                // memory is freed.
                SchedulerTaskDestroy((CSchedulerTask*)((nint)p + 8));
                p = *(CSchedulerTaskList.CNode**)p;
            }
            while (p != null);
        }

        *(int*)((nint)e + 12) = 0;
        *(int*)((nint)e + 16) = 0;
        *(int*)((nint)e + 8) = 0;
        *(int*)((nint)e + 4) = 0;
        PlexFreeDataChain(*(int*)((nint)e + 20));

        *(int*)((nint)e + 20) = 0;
    }

    /// <summary>
    /// Writes or reads nCount fixed 120-byte task records as raw bytes, in chunks. Bit 0 of the
    /// archive's flag word at offset 24 picks the direction: clear writes, set reads. A null array
    /// with a non-zero count throws before any I/O; a zero count does nothing.
    /// </summary>
    unsafe internal static void SerializeTasks(CArchive* ar, CSchedulerTask* pElements, int nCount)
    {
        // A null array is accepted only when there is nothing to transfer.
        if (nCount != 0 && pElements == null)
        {
            AfxThrowInvalidArgException();
        }

        // Bit 0 clear: store into the archive.
        if ((*(int*)((nint)ar + 24) & 1) == 0)
        {
            var i = (uint)nCount;
            for (CSchedulerTask* n = pElements; i > 0;)
            {
                uint s;
                // 17895697 records × 120 bytes = 2,147,483,640 bytes, the largest whole-record
                // count whose byte size still fits a signed 32-bit int.
                if (i < 17895697)
                {
                    s = i;
                }
                else
                {
                    s = 17895697;
                }
                // Example: nCount 3 gives one chunk of 360 bytes, and the loop ends after one
                // pass.
                var r = s * 120;
                ArchiveWrite(ar, n, r);
                i = i - s;
                // Advances by the bytes just written, so the next chunk starts at the following
                // record.
                n = (CSchedulerTask*)((int)r + (nint)n);
            }
            return;
        }
        var p = (uint)nCount;
        for (CSchedulerTask* t = pElements; p > 0;)
        {
            uint s;
            if (p < 17895697)
            {
                s = p;
            }
            else
            {
                s = 17895697;
            }
            var y = s * 120;
            // A short read means the archive ended before all records arrived.
            if (ArchiveRead(ar, t, y) != y)
            {
                // Throws an archive exception with cause 3; the return after it is not reached
                // when the call throws.
                AfxThrowArchiveException(3, 0);
                return;
            }
            p = p - s;
            t = (CSchedulerTask*)((int)y + (nint)t);
        }
    }

    /// <summary>
    /// Same chunked raw transfer as SerializeTasks, for an array of 4-byte trigger pointers. Only
    /// the pointer values themselves are written or read.
    /// </summary>
    unsafe internal static void SerializeTriggers(CArchive* ar, _TASK_TRIGGER** pElements, int nCount)
    {
        if (nCount != 0 && pElements == null)
        {
            AfxThrowInvalidArgException();
        }

        if ((*(int*)((nint)ar + 24) & 1) == 0)
        {
            var i = (uint)nCount;
            for (_TASK_TRIGGER** n = pElements; i > 0;)
            {
                uint s;
                // 536870911 × 4 = 2,147,483,644 bytes, the largest 4-byte element count that keeps
                // the byte size within a signed int.
                if (i < 536870911)
                {
                    s = i;
                }
                else
                {
                    s = 536870911;
                }
                ArchiveWrite(ar, n, s << 2);
                i = i - s;
                // Pointer advances by the chunk's byte size, 4 bytes per element.
                n = (_TASK_TRIGGER**)((int)(s << 2) + (nint)n);
            }
            return;
        }
        var p = (uint)nCount;
        for (_TASK_TRIGGER** t = pElements; p > 0;)
        {
            uint s;
            if (p < 536870911)
            {
                s = p;
            }
            else
            {
                s = 536870911;
            }
            var r = s << 2;
            // Any shortfall in the bytes read throws an archive exception, as in SerializeTasks.
            if (ArchiveRead(ar, t, r) != r)
            {
                AfxThrowArchiveException(3, 0);
                return;
            }
            p = p - s;
            t = (_TASK_TRIGGER**)((int)r + (nint)t);
        }
    }

    unsafe internal static void TaskSetAddTask(CSchedulerTaskSet* e, CSchedulerTaskInfo* pTaskInfo)
    {
    }

    unsafe internal static void TaskSetRemoveTask(CSchedulerTaskSet* e, int nIndex)
    {
    }

    unsafe internal static void TaskSetSetTaskInfo(CSchedulerTaskSet* e, int nIndex, CSchedulerTaskInfo* pTaskInfo)
    {
    }

    unsafe internal static void TaskSetSetApplicationInfo(CSchedulerTaskSet* e, int nIndex, CSchedulerApplicationInfo* pAppInfo)
    {
    }

    unsafe internal static void TaskSetSetTriggerInfo(CSchedulerTaskSet* e, int nIndex, CSchedulerTriggerInfo* pTriggerInfo)
    {
    }

    unsafe internal static void TaskSetSetAccountInfo(CSchedulerTaskSet* e, int nIndex, CSchedulerAccountInfo* pAccountInfo)
    {
    }

    /// <summary>
    /// Starts with no interface pointer attached.
    /// </summary>
    unsafe internal static CSchedulerTrigger* TriggerInit(CSchedulerTrigger* e)
    {
        *(int*)e = 0;
        return e;
    }

    /// <summary>
    /// Only clears the stored interface pointer; nothing is called on the pointer itself.
    /// </summary>
    unsafe internal static void TriggerRelease(CSchedulerTrigger* e) => *(int*)e = 0;

    /// <summary>
    /// Stores the interface pointer as a 32-bit value at offset 0; no reference is added.
    /// </summary>
    unsafe internal static void TriggerAttach(CSchedulerTrigger* e, ITaskTrigger* pTrigger) => *(int*)e = (int)pTrigger;

    /// <summary>
    /// The seed goes into both fields: offset 0 is the running state RandNext updates, and offset 4
    /// keeps the original seed.
    /// </summary>
    unsafe internal static CRand* RandInit(CRand* e, uint uiSeed)
    {
        *(int*)e = (int)uiSeed;
        *(int*)((nint)e + 4) = (int)uiSeed;
        return e;
    }

    /// <summary>
    /// Multiplicative generator: state = state × 599 mod 7146949, and the new state is returned.
    /// Starting from seed 1: 599, then 358801, then 513329 (358801 × 599 = 214921799, which minus
    /// 30 × 7146949 leaves 513329).
    /// </summary>
    unsafe internal static uint RandNext(CRand* e)
    {
        // The product is formed in int arithmetic and then reinterpreted as unsigned before the
        // modulo.
        var r = (uint)(*(int*)e * 599) % 7146949;
        *(int*)e = (int)r;
        return r;
    }

    /// <summary>
    /// XORs the first N bytes of pucBuff in place with the bytes at the same indexes of pucChain,
    /// where N is the int at offset 4. N of zero or less leaves the buffer unchanged.
    /// </summary>
    unsafe internal static void XorWithChain(IXOR256* e, byte* pucBuff, byte* pucChain)
    {
        var r = 0;
        if (0 < *(int*)((nint)e + 4))
        {
            // The distance between the two buffers lets one moving pointer reach the matching
            // chain byte at n + i.
            var i = (int)((nint)pucChain - (nint)pucBuff);
            var n = pucBuff;
            do
            {
                *(sbyte*)n = (sbyte)(*(byte*)(i + (nint)n) ^ *n);
                r++;
                n++;
            }
            while (r < *(int*)((nint)e + 4));
        }
    }

    /// <summary>
    /// Seed 1 rewrites both the running state and the saved seed.
    /// </summary>
    unsafe internal static void RandReset(CRand* e) => RandInit(e, 1);

    /// <summary>
    /// One forward encryption pass over a block of N bytes (offset 4), each byte mixed with L key
    /// bytes (offset 12). The first layer is (b ^ k ^ prev) + k, where prev is the previous output
    /// byte (0 for the first byte). Each further layer is (b ^ k) + k, all mod 256. The key pointer
    /// moves L bytes per block byte, so one pass uses N × L key bytes.
    /// </summary>
    unsafe internal static void EncryptForward(CXOR256_1* e, byte* pucBlock, byte* pucXOR256)
    {
        var r = (byte)0x0;
        var i = 0;
        if (0 < *(int*)((nint)e + 4))
        {
            do
            {
                // First key byte of this block byte's group: it also folds in the chain value.
                byte r2 = *pucXOR256;
                *(sbyte*)pucBlock = (sbyte)((*pucBlock ^ r2 ^ r) + r2);
                pucXOR256++;
                int r3;
                byte r4;
                // Remaining L − 1 layers; with L = 1 only the first layer applies.
                if ((r3 = 1) < *(int*)((nint)e + 12))
                {
                    do
                    {
                        r4 = (byte)((uint)(*pucBlock) ^ (uint)(*pucXOR256));
                        *pucBlock = r4;
                        *(sbyte*)pucBlock = (sbyte)(*pucXOR256 + r4);
                        r3++;
                        pucXOR256++;
                    }
                    while (r3 < *(int*)((nint)e + 12));
                }

                // The fully encrypted byte becomes the chain value, so each output depends on
                // every earlier output in this pass.
                r = *pucBlock;
                i++;
                pucBlock++;
            }
            while (i < *(int*)((nint)e + 4));
        }
    }

    /// <summary>
    /// Same layering and chaining as EncryptForward, but it walks the block from its last byte to
    /// its first, so the chain flows from the end toward the start. Key bytes are still consumed in
    /// ascending order.
    /// </summary>
    unsafe internal static void EncryptBackward(CXOR256_1* e, byte* pucBlock, byte* pucXOR256)
    {
        var r = (byte)0x0;
        var i = *(int*)((nint)e + 4);
        // Points at the block's last byte, N − 1 bytes past the start.
        pucBlock = (byte*)(i + (nint)pucBlock - 1);
        var n = 0;
        if (0 < i)
        {
            do
            {
                byte r2 = *pucXOR256;
                *(sbyte*)pucBlock = (sbyte)((*pucBlock ^ r2 ^ r) + r2);
                pucXOR256++;
                int r3;
                byte r4;
                if ((r3 = 1) < *(int*)((nint)e + 12))
                {
                    do
                    {
                        r4 = (byte)((uint)(*pucBlock) ^ (uint)(*pucXOR256));
                        *pucBlock = r4;
                        *(sbyte*)pucBlock = (sbyte)(*pucXOR256 + r4);
                        r3++;
                        pucXOR256++;
                    }
                    while (r3 < *(int*)((nint)e + 12));
                }

                r = *pucBlock;
                n++;
                pucBlock--;
            }
            while (n < *(int*)((nint)e + 4));
        }
    }

    /// <summary>
    /// Forward pass used for the final round. It differs from EncryptForward only in the chain
    /// value: it chains on the previous byte's plaintext (r3) rather than its ciphertext, which
    /// DecryptForwardFirst inverts.
    /// </summary>
    unsafe internal static void EncryptForwardLast(CXOR256_1* e, byte* pucBlock, byte* pucXOR256)
    {
        var r = (byte)0x0;
        var i = 0;
        if (0 < *(int*)((nint)e + 4))
        {
            do
            {
                // Chain value from the prior byte, 0 for the first.
                var r2 = r;
                byte r3 = *pucBlock;
                byte r4 = *pucXOR256;
                *(sbyte*)pucBlock = (sbyte)((r4 ^ r3 ^ r2) + r4);
                pucXOR256++;
                var r5 = 1;
                if (1 < *(int*)((nint)e + 12))
                {
                    do
                    {
                        byte r6 = (byte)((uint)(*pucBlock) ^ (uint)(*pucXOR256));
                        *pucBlock = r6;
                        *(sbyte*)pucBlock = (sbyte)(*pucXOR256 + r6);
                        r5++;
                        pucXOR256++;
                    }
                    while (r5 < *(int*)((nint)e + 12));
                }

                // The original input byte, captured before any layer was applied, feeds the next
                // byte's first layer.
                r = r3;
                i++;
                pucBlock++;
            }
            while (i < *(int*)((nint)e + 4));
        }
    }

    /// <summary>
    /// Backward twin of EncryptForwardLast: it walks from the last byte toward the first and chains
    /// on each byte's value before encryption.
    /// </summary>
    unsafe internal static void EncryptBackwardLast(CXOR256_1* e, byte* pucBlock, byte* pucXOR256)
    {
        var r = (byte)0x0;
        var i = *(int*)((nint)e + 4);
        pucBlock = (byte*)(i + (nint)pucBlock - 1);
        var n = 0;
        if (0 < i)
        {
            do
            {
                var r2 = r;
                byte r3 = *pucBlock;
                byte r4 = *pucXOR256;
                *(sbyte*)pucBlock = (sbyte)((r4 ^ r3 ^ r2) + r4);
                pucXOR256++;
                var r5 = 1;
                if (1 < *(int*)((nint)e + 12))
                {
                    do
                    {
                        byte r6 = (byte)((uint)(*pucBlock) ^ (uint)(*pucXOR256));
                        *pucBlock = r6;
                        *(sbyte*)pucBlock = (sbyte)(*pucXOR256 + r6);
                        r5++;
                        pucXOR256++;
                    }
                    while (r5 < *(int*)((nint)e + 12));
                }

                // Chains on the pre-encryption value, as in EncryptForwardLast.
                r = r3;
                n++;
                pucBlock--;
            }
            while (n < *(int*)((nint)e + 4));
        }
    }

    /// <summary>
    /// Inverts EncryptForward for one pass. Each byte's L key bytes are applied in reverse: each
    /// layer subtracts k mod 256 and then XORs k, and the last step undone also XORs the chain
    /// value. The chain is the previous byte's ciphertext, read before it is decrypted, which
    /// matches what the encrypt pass chained on.
    /// </summary>
    unsafe internal static void DecryptForward(CXOR256_1* e, byte* pucBlock, byte* pucXOR256)
    {
        var r = (byte)0x0;
        var i = 0;
        if (0 < *(int*)((nint)e + 4))
        {
            do
            {
                // The key pointer jumps to the end of this byte's L-byte group, so the group can
                // be walked downward to undo the layers last-first.
                var r2 = *(int*)((nint)e + 12);
                pucXOR256 = (byte*)(r2 + (nint)pucXOR256);
                // n starts at the group's last key byte, the one applied last during encryption.
                byte* n = pucXOR256 - 1;
                byte r3 = *pucBlock;
                int r4;
                // L − 1 inner layers, then the first layer is handled separately because it also
                // carries the chain value.
                if ((r4 = r2 - 1) > 0)
                {
                    do
                    {
                        byte r5 = *n;
                        byte r6 = *pucBlock;
                        // Modular subtraction b − k: when k > b, (byte)(~k + b) + 1 equals b − k +
                        // 256. Example: b = 3, k = 5 gives 250 + 3 + 1 = 254.
                        if (r5 <= r6)
                        {
                            *(sbyte*)pucBlock = (sbyte)(r6 - r5);
                        }
                        else
                        {
                            *(sbyte*)pucBlock = (sbyte)((byte)(~r5 + r6) + 1);
                        }

                        *(sbyte*)pucBlock = (sbyte)(*n ^ *pucBlock);
                        r4 = r4 - 1;
                        n--;
                    }
                    while (r4 > 0);
                }

                // First-layer key byte: after subtracting it, XOR with both k and the chain
                // recovers the plaintext.
                var r7 = *n;
                byte r8 = *pucBlock;
                if (r7 <= r8)
                {
                    *(sbyte*)pucBlock = (sbyte)(r8 - r7);
                }
                else
                {
                    *(sbyte*)pucBlock = (sbyte)((byte)(~r7 + r8) + 1);
                }

                *(sbyte*)pucBlock = (sbyte)(*n ^ *pucBlock ^ r);
                // Ciphertext saved before decryption is the chain for the next byte, mirroring
                // EncryptForward.
                r = r3;
                i++;
                pucBlock++;
            }
            while (i < *(int*)((nint)e + 4));
        }
    }

    /// <summary>
    /// Inverse of EncryptBackward: it walks the block from its last byte toward the first,
    /// consuming key groups in the same ascending order the encrypt pass used, and chains on the
    /// ciphertext.
    /// </summary>
    unsafe internal static void DecryptBackward(CXOR256_1* e, byte* pucBlock, byte* pucXOR256)
    {
        var r = (byte)0x0;
        var i = *(int*)((nint)e + 4);
        pucBlock = (byte*)(i + (nint)pucBlock - 1);
        var n = 0;
        if (0 < i)
        {
            do
            {
                var r2 = *(int*)((nint)e + 12);
                pucXOR256 = (byte*)(r2 + (nint)pucXOR256);
                byte* p = pucXOR256 - 1;
                byte r3 = *pucBlock;
                int r5;
                if ((r5 = r2 - 1) > 0)
                {
                    do
                    {
                        byte r6 = *p;
                        byte r7 = *pucBlock;
                        if (r6 <= r7)
                        {
                            *(sbyte*)pucBlock = (sbyte)(r7 - r6);
                        }
                        else
                        {
                            *(sbyte*)pucBlock = (sbyte)((byte)(~r6 + r7) + 1);
                        }

                        *(sbyte*)pucBlock = (sbyte)(*p ^ *pucBlock);
                        r5 = r5 - 1;
                        p--;
                    }
                    while (r5 > 0);
                }

                var r8 = *p;
                byte r9 = *pucBlock;
                if (r8 <= r9)
                {
                    *(sbyte*)pucBlock = (sbyte)(r9 - r8);
                }
                else
                {
                    *(sbyte*)pucBlock = (sbyte)((byte)(~r8 + r9) + 1);
                }

                *(sbyte*)pucBlock = (sbyte)(*p ^ *pucBlock ^ r);
                r = r3;
                n++;
                pucBlock--;
            }
            while (n < *(int*)((nint)e + 4));
        }
    }

    /// <summary>
    /// Inverse of EncryptForwardLast and the first pass run by DecryptBlock. The layers are undone
    /// as in DecryptForward, but the chain is the decrypted output byte, because the encrypt side
    /// chained on plaintext.
    /// </summary>
    unsafe internal static void DecryptForwardFirst(CXOR256_1* e, byte* pucBlock, byte* pucXOR256)
    {
        var r = (byte)0x0;
        var i = 0;
        if (0 < *(int*)((nint)e + 4))
        {
            do
            {
                var r2 = *(int*)((nint)e + 12);
                pucXOR256 = (byte*)(r2 + (nint)pucXOR256);
                byte* n = pucXOR256 - 1;
                int r3;
                if ((r3 = r2 - 1) > 0)
                {
                    do
                    {
                        byte r5 = *n;
                        byte r6 = *pucBlock;
                        if (r5 <= r6)
                        {
                            *(sbyte*)pucBlock = (sbyte)(r6 - r5);
                        }
                        else
                        {
                            *(sbyte*)pucBlock = (sbyte)((byte)(~r5 + r6) + 1);
                        }

                        *(sbyte*)pucBlock = (sbyte)(*n ^ *pucBlock);
                        r3 = r3 - 1;
                        n--;
                    }
                    while (r3 > 0);
                }

                var r7 = *n;
                byte r8 = *pucBlock;
                if (r7 <= r8)
                {
                    *(sbyte*)pucBlock = (sbyte)(r8 - r7);
                }
                else
                {
                    *(sbyte*)pucBlock = (sbyte)((byte)(~r7 + r8) + 1);
                }

                // The recovered plaintext byte is both stored and kept as the next chain value.
                var r9 = (byte)((uint)(*n) ^ (uint)(*pucBlock) ^ r);
                *pucBlock = r9;
                r = r9;
                i++;
                pucBlock++;
            }
            while (i < *(int*)((nint)e + 4));
        }
    }

    /// <summary>
    /// Backward inverse of EncryptBackwardLast: it processes bytes from the end toward the start
    /// and chains on each decrypted byte.
    /// </summary>
    unsafe internal static void DecryptBackwardFirst(CXOR256_1* e, byte* pucBlock, byte* pucXOR256)
    {
        var r = (byte)0x0;
        var i = *(int*)((nint)e + 4);
        pucBlock = (byte*)(i + (nint)pucBlock - 1);
        var n = 0;
        if (0 < i)
        {
            do
            {
                var r2 = *(int*)((nint)e + 12);
                pucXOR256 = (byte*)(r2 + (nint)pucXOR256);
                byte* p = pucXOR256 - 1;
                int r3;
                if ((r3 = r2 - 1) > 0)
                {
                    do
                    {
                        byte r5 = *p;
                        byte r6 = *pucBlock;
                        if (r5 <= r6)
                        {
                            *(sbyte*)pucBlock = (sbyte)(r6 - r5);
                        }
                        else
                        {
                            *(sbyte*)pucBlock = (sbyte)((byte)(~r5 + r6) + 1);
                        }

                        *(sbyte*)pucBlock = (sbyte)(*p ^ *pucBlock);
                        r3 = r3 - 1;
                        p--;
                    }
                    while (r3 > 0);
                }

                var r7 = *p;
                byte r8 = *pucBlock;
                if (r7 <= r8)
                {
                    *(sbyte*)pucBlock = (sbyte)(r8 - r7);
                }
                else
                {
                    *(sbyte*)pucBlock = (sbyte)((byte)(~r7 + r8) + 1);
                }

                // The decrypted byte feeds the chain, matching the plaintext chaining of
                // EncryptBackwardLast.
                var r9 = (byte)((uint)(*p) ^ (uint)(*pucBlock) ^ r);
                *pucBlock = r9;
                r = r9;
                n++;
                pucBlock--;
            }
            while (n < *(int*)((nint)e + 4));
        }
    }

    /// <summary>
    /// Encrypts a block in place over R rounds (offset 8), alternating forward and backward passes
    /// starting forward. Each round uses the next N × L bytes of the key table at offset 28, and
    /// the final round uses the Last variant in whichever direction comes next. Example: R = 3 runs
    /// Forward, Backward, then ForwardLast. Returns false without change when the block length is
    /// 0.
    /// </summary>
    unsafe internal static bool EncryptBlock(CXOR256_1* e, byte* pucBlock)
    {
        // A zero block length means there is nothing to encrypt; the caller sees false.
        if (0 == *(int*)((nint)e + 4))
        {
            return false;
        }

        // Key table start; the table must hold R × N × L bytes.
        var i = *(byte**)((nint)e + 28);
        var n = true;
        var r = 0;
        // R − 1 ordinary rounds; with R of 1 or less this loop is skipped and only the final pass
        // runs.
        while (r < (*(int*)((nint)e + 8) - 1))
        {
            if (n)
            {
                EncryptForward(e, pucBlock, i);
            }
            else
            {
                EncryptBackward(e, pucBlock, i);
            }

            n = !n;
            r++;
            // Steps past the N × L key bytes this round consumed.
            i = (byte*)(*(int*)((nint)e + 12) * *(int*)((nint)e + 4) + (nint)i);
        }

        // After the loop, n gives the direction of the final round: odd R ends forward and even R
        // ends backward.
        if (n)
        {
            EncryptForwardLast(e, pucBlock, i);
        }
        else
        {
            EncryptBackwardLast(e, pucBlock, i);
        }

        return true;
    }

    /// <summary>
    /// Undoes EncryptBlock by replaying its rounds in reverse, starting from the last round's key
    /// slice. The first pass is the First variant, the inverse of the encrypt side's Last pass, and
    /// each earlier round's key slice is stepped back to with alternating direction. Returns false
    /// for a zero block length.
    /// </summary>
    unsafe internal static bool DecryptBlock(CXOR256_1* e, byte* pucBlock)
    {
        var r = *(int*)((nint)e + 4);
        if (0 == r)
        {
            return false;
        }

        byte* i;
        var n = *(int*)((nint)e + 8);
        // Offset of the last round's key slice: (R − 1) × N × L bytes into the table.
        i = (n - 1) * r * *(int*)((nint)e + 12) + *(byte**)((nint)e + 28);
        bool r2;
        // Odd R means the final encrypt round ran forward. Example: R = 3 decrypts ForwardFirst,
        // then Backward, then Forward.
        if (1 == n % 2)
        {
            DecryptForwardFirst(e, pucBlock, i);
            r2 = false;
        }
        else
        {
            DecryptBackwardFirst(e, pucBlock, i);
            r2 = true;
        }

        // Moves back one round's worth of key bytes to the slice used by the previous encrypt
        // round.
        i = (byte*)((nint)i - *(int*)((nint)e + 12) * *(int*)((nint)e + 4));
        var r3 = 0;
        // The remaining R − 1 rounds, alternating direction as the encrypt rounds did, but in
        // reverse order.
        while (r3 < *(int*)((nint)e + 8) - 1)
        {
            if (r2)
            {
                DecryptForward(e, pucBlock, i);
            }
            else
            {
                DecryptBackward(e, pucBlock, i);
            }

            r2 = !r2;
            r3++;
            i = (byte*)((nint)i - *(int*)((nint)e + 12) * *(int*)((nint)e + 4));
        }

        return true;
    }

    unsafe internal static void SessionManagerExceptionDestroy(CA2MSessionManagerException* e) => StringDestroy((ATL.CString*)e);

    unsafe internal static CA2MSessionManagerException* SessionManagerExceptionAssign(CA2MSessionManagerException* e, CA2MSessionManagerException* i)
    {
        StringAssign((ATL.CString*)e, (ATL.CString*)i);
        return e;
    }

    /// <summary>
    /// Both list getters read through the current-sessions object at offset 20, which
    /// SessionManagerReset repoints.
    /// </summary>
    unsafe internal static CStringList* SessionManagerGetFirstList(CA2MSessionManager* e) => SessionsGetFirstList(*(int*)((nint)e + 20));

    unsafe internal static CStringList* SessionManagerGetSecondList(CA2MSessionManager* e) => SessionsGetSecondList(*(int*)((nint)e + 20));

    /// <summary>
    /// Resets the sessions object held at offset 24 and makes it the current one at offset 20, so
    /// later list lookups use the freshly reset set.
    /// </summary>
    unsafe internal static void SessionManagerReset(CA2MSessionManager* e)
    {
        SessionsReset(*(int*)((nint)e + 24));
        *(int*)((nint)e + 20) = *(int*)((nint)e + 24);
    }

    /// <summary>
    /// Chunked raw transfer of 16-byte session records, with the same direction bit, null check and
    /// short-read exception as SerializeTasks.
    /// </summary>
    unsafe internal static void SerializeSessions(CArchive* ar, CA2MSessionInfo* pElements, int nCount)
    {
        if (nCount != 0 && pElements == null)
        {
            AfxThrowInvalidArgException();
        }

        if ((*(int*)((nint)ar + 24) & 1) == 0)
        {
            var i = (uint)nCount;
            for (CA2MSessionInfo* n = pElements; i > 0;)
            {
                uint s;
                // 134217727 × 16 = 2,147,483,632 bytes, the largest 16-byte record count that
                // keeps the byte size within a signed int.
                if (i < 134217727)
                {
                    s = i;
                }
                else
                {
                    s = 134217727;
                }
                ArchiveWrite(ar, n, s << 4);
                i = i - s;
                n = (CA2MSessionInfo*)((int)(s << 4) + (nint)n);
            }
            return;
        }
        var p = (uint)nCount;
        for (CA2MSessionInfo* t = pElements; p > 0;)
        {
            uint s;
            if (p < 134217727)
            {
                s = p;
            }
            else
            {
                s = 134217727;
            }
            var r = s << 4;
            if (ArchiveRead(ar, t, r) != r)
            {
                AfxThrowArchiveException(3, 0);
                return;
            }
            p = p - s;
            t = (CA2MSessionInfo*)((int)r + (nint)t);
        }
    }

    /// <summary>
    /// VariantClear releases whatever the variant holds and leaves it empty.
    /// </summary>
    unsafe internal static void VariantDestroy(COleVariant* e) => VariantClear((tagVARIANT*)e);

    /// <summary>
    /// Converts a failing HRESULT into an MFC exception: one specific code becomes a memory
    /// exception, and every other value becomes an OLE exception carrying hr.
    /// </summary>
    unsafe internal static void ThrowOleError(int hr)
    {
        // Since the AfxThrow functions throw, this code never reaches the OLE exception below.
        if (hr == -2147024882)
        {
            AfxThrowMemoryException();
        }

        AfxThrowOleException(hr);
    }
}
