/*
 * Carries a message, its MessageBoxType and an optional exception to event handlers.
 */
namespace TalleRex.Portal.ExchangeOnline.UserControls
{
    using System;

    public class MessageEventArgs : EventArgs
    {
        public MessageBoxType Type { get; set; }

        public string Message { get; set; }

        public Exception Exception { get; set; }
    }
}
