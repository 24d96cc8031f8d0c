using System.Runtime.InteropServices;
using System;
using System.Windows.Forms;
using System.Runtime.ExceptionServices;

namespace Interlayer
{/// <summary>
/// Класс для обработки сообщений и ошибок, возникающих в работе компонента
/// </summary>
    public class InterlayerMessageSender
    {
        /// <summary>
        /// Делегат для обработки сообщений об ошибках, генерируемых некоторыми объектами.
        /// </summary>       
        /// <param name="strErrorString">Сообщение об ошибке.</param>
        /// <param name="type">Тип сообщения.</param>
        /// <returns>Ответ  на диалоговые сообщения для обрабатываемых сообщений.</returns>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public unsafe delegate MessageResult MessageSenderDelegateCLI(ATL.CString* strErrorString, MessageType type);

        /// <summary>
        /// Делегат для вывода сообщения пользователю.
        /// </summary>
        /// <param name="text">Текст сообщения.</param>
        /// <param name="type">Значок сообщения.</param>
        /// <returns>Ответ пользователя.</returns>
        public delegate Enum MessageSenderEventHandler(string text, Enum type);

        /// <summary>
		/// Делегат для обработки сообщений об ошибках, генерируемых несколькими. 
		/// </summary>		
        public static MessageSenderDelegateCLI _messageSenderDelegate;

        /// <summary>
        /// Событие, возникающее при необходимости вывести сообщение пользователю.
        /// </summary>
        public static event MessageSenderEventHandler MessageSenderEvent;

        /// <summary>
        /// Передает сообщение обработчикам события и преобразует ответ пользователя.
        /// </summary>
        /// <param name="strErrorString">Сообщение об ошибке.</param>
        /// <param name="type">Тип сообщения.</param>
        /// <returns>Ответ на сообщение.</returns>
        public static unsafe MessageResult MessageSenderFunk(ATL.CString* strErrorString, MessageType type)
        {
            MessageResult result = default(MessageResult);
            MessageBoxIcon icon = default(MessageBoxIcon);
            // Maps the message type to a message box icon. An unknown type leaves the icon at
            // MessageBoxIcon.None.
            if (type == MessageType.Error)
            {
                icon = MessageBoxIcon.Hand;
            }
            else if (type == MessageType.Question)
            {
                icon = MessageBoxIcon.Question;
            }
            else if (type == MessageType.Warning)
            {
                icon = MessageBoxIcon.Exclamation;
            }
            else if (type == MessageType.Information)
            {
                icon = MessageBoxIcon.Asterisk;
            }

            // The native text is copied into a managed string before any handler sees it.
            string text = new string(strErrorString->GetString());
            // Copying the event to a local keeps it from turning null between the check and the
            // call.
            MessageSenderEventHandler handler = MessageSenderEvent;
            // With no subscriber, answer is null and none of the checks below match.
            Enum answer = handler != null ? handler(text, icon) : null;

            // Only Cancel, OK, Yes and No are converted. Any other answer, or an enum of another
            // type, leaves result at default(MessageResult).
            if (DialogResult.Cancel.Equals(answer))
            {
                result = MessageResult.Cancel;
            }
            if (DialogResult.OK.Equals(answer))
            {
                result = MessageResult.OK;
            }
            if (DialogResult.Yes.Equals(answer))
            {
                result = MessageResult.Yes;
            }
            if (DialogResult.No.Equals(answer))
            {
                result = MessageResult.No;
            }
            return result;
        }
    }
}
