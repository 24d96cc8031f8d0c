// Stand-ins for the outside code that Module1's own list, archive, resource, string and variant
// helpers call: MFC (CArchive, CPlex, Afx exceptions), the C++ library's containers, the Win32
// resource and OLE variant functions, and ATL's string operations. Nothing in the library reaches
// those helpers. The string operations work on ATL.CString; the rest would need a 32-bit Windows
// process and refuse with PlatformNotSupportedException.
using System;
using System.Runtime.InteropServices;

namespace std
{
    public struct _Container_base0 { }
    public struct StdString { }
    public struct StringVector { }
    public struct Vector { }
}

public struct CArchive { }
public struct HRSRC__ { }
public struct HICON__ { }
public struct HBITMAP__ { }
public struct tagVARIANT { }
public struct COleVariant { }

/// <summary>
/// A Windows message.
/// </summary>
public struct tagMSG
{
    public IntPtr hwnd;
    public uint message;
    public IntPtr wParam;
    public IntPtr lParam;
    public uint time;
    public int ptX;
    public int ptY;
}

internal partial class Module1
{
    private static PlatformNotSupportedException NotHere(string what) => new PlatformNotSupportedException(what + " needs the 32-bit Windows process.");

    unsafe internal static void StringDestroy(ATL.CString* str) => str->Empty();

    unsafe internal static void StringAssign(ATL.CString* target, ATL.CString* source) => target->SetString(source->ToString());

    unsafe internal static int StringCompare(ATL.CString* str, char* other) => string.CompareOrdinal(str->ToString(), new string(other));

    internal static void PlexFreeDataChain(int pBlocks) => throw NotHere("CPlex");

    unsafe internal static void ContainerOrphanAll(std._Container_base0* container) => throw NotHere("The C++ container");

    unsafe internal static void ArchiveWrite(CArchive* ar, void* lpBuf, uint nMax) => throw NotHere("CArchive");

    unsafe internal static uint ArchiveRead(CArchive* ar, void* lpBuf, uint nMax) => throw NotHere("CArchive");

    internal static void AfxThrowInvalidArgException() => throw new ArgumentException();

    internal static void AfxThrowArchiveException(int cause, int lpszArchiveName) => throw new System.IO.IOException("Archive error " + cause);

    internal static void AfxThrowMemoryException() => throw new OutOfMemoryException();

    internal static void AfxThrowOleException(int hr) => throw new COMException(null, hr);

    unsafe internal static int VariantClear(tagVARIANT* pvarg) => throw NotHere("OLE");

    internal static int FreeLibrary(int hModule) => throw NotHere("FreeLibrary");

    unsafe internal static HRSRC__* FindResourceW(int hModule, ushort id, char* lpType) => throw NotHere("FindResource");

    unsafe internal static void* LoadResource(int hModule, HRSRC__* hResInfo) => throw NotHere("LoadResource");

    unsafe internal static HICON__* LoadIconW(int hInstance, ushort id) => throw NotHere("LoadIcon");

    unsafe internal static HBITMAP__* LoadBitmapW(int hInstance, ushort id) => throw NotHere("LoadBitmap");

    unsafe internal static int LoadStringW(int hInstance, uint id, char* lpBuffer, int nBufferMax) => throw NotHere("LoadString");
}
