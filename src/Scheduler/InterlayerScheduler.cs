/*
 * Supports the scheduling dialog. TriggersComboboxItem pairs a displayed trigger name with its
 * index for a combobox. InterlayerSchedulerDlg keeps a native scheduler service and a native
 * trigger, loads the service through native code, raises one parameterless event per day, week,
 * month or one-time dialog, and fills the trigger field by field from plain values, mapping an
 * integer to a trigger type.
 */
using System;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using Interlayer.Settings;
using System.Drawing.Imaging;

namespace Interlayer.Scheduler
{
    /// <summary>
    /// A combobox shows ToString, so _text is what the user sees while Value carries the index
    /// chosen.
    /// </summary>
    public class TriggersComboboxItem
    {
        public string _text;
        public int _index;
        
        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }

        public int Value
        {
            get { return _index; }
            set { _index = value ;}
        }

        public TriggersComboboxItem()
        {}

        public override string ToString()
        {
            return _text;
        }
    }

    public class InterlayerSchedulerDlg : IDisposable
    {
        /// <summary>
        /// Must point at a native service before Load, which hands it on unchanged.
        /// </summary>
        public unsafe CSchedulerService* m_pService;
        /// <summary>
        /// Must point at an allocated trigger before SetWrapperTrigger, which writes through it
        /// with no null check.
        /// </summary>
        public unsafe _TASK_TRIGGER* m_pWrapperTrigger;

        public event DayDlgEventHandler LoadDayDlg;
        /// <summary>
        /// Each raise_ method tests for subscribers first, because invoking an event with none
        /// attached would throw a NullReferenceException.
        /// </summary>
        protected void raise_LoadDayDlg()
        {
            if (LoadDayDlg != null)
            {
                LoadDayDlg();
            }
        }

        public event MonthDlgEventHandler LoadMonthDlg;
        protected void raise_LoadMonthDlg()
        {
            if (LoadMonthDlg != null)
            {
                LoadMonthDlg();
            }
        }

        public event WeekDlgEventHandler LoadWeekDlg;
        protected void raise_LoadWeekDlg()
        {
            if (LoadWeekDlg != null)
            {
                LoadWeekDlg();
            }
        }

        public event OnceDlgEventHandler LoadOnceDlg;
        protected void raise_LoadOnceDlg()
        {
            if (LoadOnceDlg != null)
            {
                LoadOnceDlg();
            }
        }

        /// <summary>
        /// The four delegates take no arguments, so subscribers learn only which dialog to load.
        /// </summary>
        public delegate void DayDlgEventHandler();
        public delegate void MonthDlgEventHandler();
        public delegate void WeekDlgEventHandler();
        public delegate void OnceDlgEventHandler();

        public void Load()
        {
            unsafe
            {
                NativeMethods.LoadSchedulerService(m_pService);
            }
        }

        /// <summary>
        /// Copies the given values into the native trigger, which must already be allocated.
        /// </summary>
        public void SetWrapperTrigger(
            ushort cbTriggerSize, 
            ushort Reserved1, 
            ushort wBeginYear, 
            ushort wBeginMonth, 
            ushort wBeginDay, 
            ushort wEndYear, 
            ushort wEndMonth, 
            ushort wEndDay, 
            ushort wStartHour, 
            ushort wStartMinute, 
            uint MinutesDuration, 
            uint MinutesInterval, 
            int rgFlags, 
            int TriggerType, 
            ushort Reserved2, 
            ushort wRandomMinutesInterval)
        {
            unsafe
            {
                // Values are stored as given, without range checks, so the caller supplies the
                // structure size in cbTriggerSize and dates the native scheduler accepts.
                m_pWrapperTrigger->Reserved1 = Reserved1;
                m_pWrapperTrigger->wBeginYear = wBeginYear;
                m_pWrapperTrigger->cbTriggerSize = cbTriggerSize;
                m_pWrapperTrigger->wBeginMonth = wBeginMonth;
                m_pWrapperTrigger->wBeginDay = wBeginDay;
                m_pWrapperTrigger->wEndYear = wEndYear;
                m_pWrapperTrigger->wEndMonth = wEndMonth;
                m_pWrapperTrigger->wEndDay = wEndDay;
                m_pWrapperTrigger->wStartHour = wStartHour;
                m_pWrapperTrigger->wStartMinute = wStartMinute;
                m_pWrapperTrigger->MinutesDuration = MinutesDuration;
                m_pWrapperTrigger->MinutesInterval = MinutesInterval;
                m_pWrapperTrigger->rgFlags = rgFlags;

                // TriggerType numbers follow the enum order: 0 once, 1 daily, 2 weekly, 3 monthly
                // by date, 4 monthly by day of week, 5 on idle, 6 at system start, 7 at logon. Any
                // other number, such as 8, leaves the trigger's previous type in place while every
                // other field is still overwritten.
                switch (TriggerType)
                {
                    case 0:
                        m_pWrapperTrigger->TriggerType = _TASK_TRIGGER_TYPE.TASK_TIME_TRIGGER_ONCE;
                        break;
                    case 1:
                        m_pWrapperTrigger->TriggerType = _TASK_TRIGGER_TYPE.TASK_TIME_TRIGGER_DAILY;
                        break;
                    case 2:
                        m_pWrapperTrigger->TriggerType = _TASK_TRIGGER_TYPE.TASK_TIME_TRIGGER_WEEKLY;
                        break;
                    case 3:
                        m_pWrapperTrigger->TriggerType = _TASK_TRIGGER_TYPE.TASK_TIME_TRIGGER_MONTHLYDATE;
                        break;
                    case 4:
                        m_pWrapperTrigger->TriggerType = _TASK_TRIGGER_TYPE.TASK_TIME_TRIGGER_MONTHLYDOW;
                        break;
                    case 5:
                        m_pWrapperTrigger->TriggerType = _TASK_TRIGGER_TYPE.TASK_EVENT_TRIGGER_ON_IDLE;
                        break;
                    case 6:
                        m_pWrapperTrigger->TriggerType = _TASK_TRIGGER_TYPE.TASK_EVENT_TRIGGER_AT_SYSTEMSTART;
                        break;
                    case 7:
                        m_pWrapperTrigger->TriggerType = _TASK_TRIGGER_TYPE.TASK_EVENT_TRIGGER_AT_LOGON;
                        break;
                }

                m_pWrapperTrigger->Reserved2 = Reserved2;
                m_pWrapperTrigger->wRandomMinutesInterval = wRandomMinutesInterval;
            }
        }

        protected virtual void Dispose(bool bDisposing)
        {
        }

        /// <summary>
        /// The virtual Dispose(bool) does nothing at this level; finalization is suppressed
        /// afterwards.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
