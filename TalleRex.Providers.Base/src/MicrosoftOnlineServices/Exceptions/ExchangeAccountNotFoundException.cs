/*
 * ApplicationException whose message is the fixed not-found text, a space, then the caller's
 * suffix. A null suffix leaves only the trailing space.
 */
using System;

namespace TalleRex.Providers.MicrosoftOnlineServices.Exceptions
{
    public class ExchangeAccountNotFoundException : ApplicationException
    {
        public const string ExchangeAccountIsNotFoundMessage =
            "Exchange account is not found. " +
            "This is possible if no mailbox has been created yet " +
            "or the default domain is incorrect for organization.";

        public ExchangeAccountNotFoundException(string messageSuffix)
            : base($"{ExchangeAccountIsNotFoundMessage} {messageSuffix}")
        {
        }
    }
}
