/*
 * Tests two things: the bridge that passes engine messages to a UI subscriber, and the scheduler
 * dialog that fills a native task trigger and loads a scheduler service. Send wraps the text in a
 * native string and subscribes the handler to the static event for one call only. The message
 * tests check how message types become MessageBoxIcon values and how DialogResult answers come
 * back as MessageResult. The scheduler tests point the dialog's trigger and service pointers at
 * locals on the test's stack, then check what the dialog wrote there and how the task record's
 * copy and destroy helpers behave.
 */
using System;
using System.Windows.Forms;
using Interlayer.Scheduler;
using Xunit;

namespace Interlayer.Tests
{
    public unsafe class MessagesAndSchedulerTests
    {
        /// <summary>
        /// The handler returns the UI's answer as an Enum. Passing null subscribes nothing, which
        /// is how a test sees the result when no UI is listening.
        /// </summary>
        private static MessageResult Send(string text, MessageType type, Func<string, Enum, Enum> handler)
        {
            // The string is a local struct, so its address stays fixed for the call without
            // pinning. The finally block empties it again after SetString filled it.
            ATL.CString message = default(ATL.CString);
            message.SetString(text);
            InterlayerMessageSender.MessageSenderEventHandler subscriber = handler == null ? null : new InterlayerMessageSender.MessageSenderEventHandler(handler);
            InterlayerMessageSender.MessageSenderEvent += subscriber;
            try
            {
                // Returning inside try means the finally still detaches the handler if the call
                // throws, so no subscriber leaks into the next test.
                return InterlayerMessageSender.MessageSenderFunk(&message, type);
            }
            finally
            {
                InterlayerMessageSender.MessageSenderEvent -= subscriber;
                message.Empty();
            }
        }

        [Fact]
        public void RelaysAnEngineMessageToTheUI()
        {
            string shown = null;
            Enum icon = null;

            // The lambda answers DialogResult.Yes, which the sender must turn into
            // MessageResult.Yes. The icon reaches the UI as a MessageBoxIcon, not as the engine's
            // own MessageType.
            MessageResult result = Send("Overwrite the table?", MessageType.Question, (text, type) => { shown = text; icon = type; return DialogResult.Yes; });

            Assert.Equal("Overwrite the table?", shown);
            Assert.Equal(MessageBoxIcon.Question, icon);
            Assert.Equal(MessageResult.Yes, result);
        }

        [Fact]
        public void MapsTypesToIconsAndAnswersToResults()
        {
            Enum icon = null;
            // Each of these lambdas returns the assigned icon as its answer; only the icon is
            // checked here, and the result is dropped.
            Send("m", MessageType.Error, (text, type) => icon = type);
            Assert.Equal(MessageBoxIcon.Hand, icon);
            Send("m", MessageType.Warning, (text, type) => icon = type);
            Assert.Equal(MessageBoxIcon.Exclamation, icon);
            Send("m", MessageType.Information, (text, type) => icon = type);
            Assert.Equal(MessageBoxIcon.Asterisk, icon);

            Assert.Equal(MessageResult.Cancel, Send("m", MessageType.Error, (text, type) => DialogResult.Cancel));
            Assert.Equal(MessageResult.OK, Send("m", MessageType.Error, (text, type) => DialogResult.OK));
            Assert.Equal(MessageResult.No, Send("m", MessageType.Error, (text, type) => DialogResult.No));
            // An answer with no MessageResult counterpart, such as Abort, comes back as None, and
            // so does a call with no subscriber at all.
            Assert.Equal(MessageResult.None, Send("m", MessageType.Error, (text, type) => DialogResult.Abort));
            Assert.Equal(MessageResult.None, Send("m", MessageType.Error, null));
        }

        /// <summary>
        /// Passes sixteen values in the same order as the struct's fields, so each assertion below
        /// matches one argument to one field; only the trigger type varies between calls. The
        /// struct is returned by value, copied through the dialog's pointer.
        /// </summary>
        private static _TASK_TRIGGER Fill(InterlayerSchedulerDlg dialog, int triggerType)
        {
            dialog.SetWrapperTrigger(40, 1, 2026, 12, 13, 2027, 1, 2, 18, 30, 60, 15, 4, triggerType, 5, 10);
            return *dialog.m_pWrapperTrigger;
        }

        [Fact]
        public void FillsASchedulerTrigger()
        {
            _TASK_TRIGGER trigger = default(_TASK_TRIGGER);
            // The dialog writes through m_pWrapperTrigger, so the pointer must reach a live
            // struct; here it is a stack local that lives as long as the test method.
            InterlayerSchedulerDlg dialog = new InterlayerSchedulerDlg { m_pWrapperTrigger = &trigger };

            Fill(dialog, 2);

            Assert.Equal(40, trigger.cbTriggerSize);
            Assert.Equal(1, trigger.Reserved1);
            Assert.Equal(2026, trigger.wBeginYear);
            Assert.Equal(12, trigger.wBeginMonth);
            Assert.Equal(13, trigger.wBeginDay);
            Assert.Equal(2027, trigger.wEndYear);
            Assert.Equal(1, trigger.wEndMonth);
            Assert.Equal(2, trigger.wEndDay);
            Assert.Equal(18, trigger.wStartHour);
            Assert.Equal(30, trigger.wStartMinute);
            Assert.Equal(60u, trigger.MinutesDuration);
            Assert.Equal(15u, trigger.MinutesInterval);
            Assert.Equal(4, trigger.rgFlags);
            // Index 2 becomes the weekly trigger type.
            Assert.Equal(_TASK_TRIGGER_TYPE.TASK_TIME_TRIGGER_WEEKLY, trigger.TriggerType);
            Assert.Equal(5, trigger.Reserved2);
            Assert.Equal(10, trigger.wRandomMinutesInterval);
            // The combobox item displays its Text, not its Value.
            Assert.Equal("Weekly", new TriggersComboboxItem { Text = "Weekly", Value = 2 }.ToString());
        }

        [Fact]
        public void EachTriggerIndexHasItsTypeAndOthersKeepThePrevious()
        {
            _TASK_TRIGGER trigger = default(_TASK_TRIGGER);
            InterlayerSchedulerDlg dialog = new InterlayerSchedulerDlg { m_pWrapperTrigger = &trigger };

            // Indexes 0 to 7 map straight onto the trigger type enum by cast.
            for (int index = 0; index <= 7; index++)
            {
                Assert.Equal((_TASK_TRIGGER_TYPE)index, Fill(dialog, index).TriggerType);
            }
            // Index 8 leaves TriggerType as the previous call set it, so after index 7 it still
            // reads at-logon.
            Assert.Equal(_TASK_TRIGGER_TYPE.TASK_EVENT_TRIGGER_AT_LOGON, Fill(dialog, 8).TriggerType);
        }

        [Fact]
        public void LoadsTheSchedulerService()
        {
            CSchedulerService service = default(CSchedulerService);
            InterlayerSchedulerDlg dialog = new InterlayerSchedulerDlg { m_pService = &service };

            // Load stores a nonzero service handle in the struct that m_pService points at.
            dialog.Load();

            Assert.NotEqual(0, service.m_hService);
            // Starting the service that was just loaded returns 1.
            Assert.Equal(1, Module1.SchedulerServiceStart(&service));
            // With m_pService unset, Load throws ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => new InterlayerSchedulerDlg().Load());
        }

        [Fact]
        public void SchedulerStructsCopyAndReleaseTheirContents()
        {
            CSchedulerTask source = default(CSchedulerTask);
            CSchedulerTask target = default(CSchedulerTask);
            source.m_strName.SetString("nightly");
            source.m_ApplicationInfo.m_strPath.SetString("/opt/app");
            source.m_AccountInfo.m_strAccountName.SetString("admin");
            source.m_Trigger.wStartHour = 3;

            // Assign gives the target its own copies of the strings. That is why, after Destroy
            // empties the source, the target still reads every string and the plain trigger field.
            CSchedulerTask.Assign(&target, &source);
            CSchedulerTask.Destroy(&source);

            Assert.Equal("", source.m_strName.ToString());
            Assert.Equal("", source.m_ApplicationInfo.m_strPath.ToString());
            Assert.Equal("nightly", target.m_strName.ToString());
            Assert.Equal("/opt/app", target.m_ApplicationInfo.m_strPath.ToString());
            Assert.Equal("admin", target.m_AccountInfo.m_strAccountName.ToString());
            Assert.Equal(3, target.m_Trigger.wStartHour);
        }
    }
}
