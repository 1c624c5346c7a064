/*
 * ApplicationException for subscription failures that adds nothing beyond the message.
 */
using System;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Exceptions
{
    public class SubscriptionException : ApplicationException
    {
        public SubscriptionException(string message) : base(message)
        {
        }
    }
}
