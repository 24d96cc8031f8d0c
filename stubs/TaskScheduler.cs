// Stand-in for the Windows Task Scheduler: its trigger types and the service that runs the tasks.
// There is no such service here: the stand-in opens a service handle for the scheduler's service
// struct and starts it, and does nothing more.
using System;
using System.Collections.Generic;

/// <summary>
/// The trigger kinds, with the values Windows declares.
/// </summary>
public enum _TASK_TRIGGER_TYPE
{
    TASK_TIME_TRIGGER_ONCE = 0,
    TASK_TIME_TRIGGER_DAILY = 1,
    TASK_TIME_TRIGGER_WEEKLY = 2,
    TASK_TIME_TRIGGER_MONTHLYDATE = 3,
    TASK_TIME_TRIGGER_MONTHLYDOW = 4,
    TASK_EVENT_TRIGGER_ON_IDLE = 5,
    TASK_EVENT_TRIGGER_AT_SYSTEMSTART = 6,
    TASK_EVENT_TRIGGER_AT_LOGON = 7
}

/// <summary>
/// A task's trigger, with the fields Windows declares that the library fills.
/// </summary>
public struct _TASK_TRIGGER
{
    public ushort cbTriggerSize;
    public ushort Reserved1;
    public ushort wBeginYear;
    public ushort wBeginMonth;
    public ushort wBeginDay;
    public ushort wEndYear;
    public ushort wEndMonth;
    public ushort wEndDay;
    public ushort wStartHour;
    public ushort wStartMinute;
    public uint MinutesDuration;
    public uint MinutesInterval;
    public int rgFlags;
    public _TASK_TRIGGER_TYPE TriggerType;
    public ushort Reserved2;
    public ushort wRandomMinutesInterval;
}

/// <summary>
/// The trigger's COM interface; only its address is handed on.
/// </summary>
public struct ITaskTrigger
{
}

internal static class TaskSchedulerService
{
    private static readonly Dictionary<int, bool> s_started = new Dictionary<int, bool>();
    private static int s_lastHandle;

    public static int Open()
    {
        lock (s_started)
        {
            s_started.Add(++s_lastHandle, false);
            return s_lastHandle;
        }
    }

    /// <summary>
    /// Starts the service of an open handle: nonzero on success, 0 for a handle that is not open.
    /// </summary>
    public static int Start(int handle)
    {
        lock (s_started)
        {
            if (!s_started.ContainsKey(handle))
            {
                return 0;
            }
            s_started[handle] = true;
            return 1;
        }
    }

    public static int Close(int handle)
    {
        lock (s_started)
        {
            return s_started.Remove(handle) ? 1 : 0;
        }
    }
}

internal static unsafe partial class NativeMethods
{
    /// <summary>
    /// Opens the scheduler service for the service struct; a null service is refused.
    /// </summary>
    public static void LoadSchedulerService(CSchedulerService* pService)
    {
        if (pService == null)
        {
            throw new ArgumentNullException(nameof(pService));
        }
        pService->m_hService = TaskSchedulerService.Open();
    }
}

internal partial class Module1
{
    internal static int StartServiceW(int hService, int dwNumServiceArgs, int lpServiceArgVectors) => TaskSchedulerService.Start(hService);

    internal static int CloseServiceHandle(int hService) => TaskSchedulerService.Close(hService);
}
