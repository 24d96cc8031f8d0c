using System;
using System.Runtime.InteropServices;

/// <summary>
/// The native half's functions that the managed code calls by name.
/// </summary>
internal static unsafe partial class NativeMethods
{
    /// <summary>
    /// The native new: a zeroed block of size bytes on the native heap.
    /// </summary>
    public static void* New(uint size)
    {
        byte* block = (byte*)Marshal.AllocHGlobal((int)size);
        for (uint i = 0; i < size; i++)
        {
            block[i] = 0;
        }
        return block;
    }

    /// <summary>
    /// The native delete; a null pointer is ignored.
    /// </summary>
    public static void Delete(void* block)
    {
        if (block != null)
        {
            Marshal.FreeHGlobal((IntPtr)block);
        }
    }
}
