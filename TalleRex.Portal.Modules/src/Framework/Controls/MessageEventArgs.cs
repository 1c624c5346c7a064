namespace TalleRex.Portal.ExchangeServer.UserControls
{
    using System;

    /// <summary>
    /// What the Exchange and organization controls hand their MessageEventHandler (this namespace's delegate): a
    /// message, its box type and the exception behind it, if any; the hosting module shows it in its message box.
    /// The same shape as ExchangeOnline.UserControls.MessageEventArgs.
    /// </summary>
    public class MessageEventArgs : EventArgs
    {
        public MessageBoxType Type { get; set; }

        public string Message { get; set; }

        public Exception Exception { get; set; }
    }
}
