// Stand-in for COM's apartment initialization. There is no COM here: the stand-in keeps the
// per-thread initialization count and answers as COM does.
using System;

internal partial class Module1
{
    private const int S_OK = 0;
    private const int S_FALSE = 1;

    [ThreadStatic]
    private static int s_comInitCount;

    /// <summary>
    /// S_OK the first time on a thread, S_FALSE after.
    /// </summary>
    unsafe internal static int CoInitializeEx(void* pvReserved, int dwCoInit) => s_comInitCount++ == 0 ? S_OK : S_FALSE;

    unsafe internal static int CoInitialize(void* pvReserved) => CoInitializeEx(pvReserved, 2);

    internal static void CoUninitialize()
    {
        if (s_comInitCount > 0)
        {
            s_comInitCount--;
        }
    }
}
