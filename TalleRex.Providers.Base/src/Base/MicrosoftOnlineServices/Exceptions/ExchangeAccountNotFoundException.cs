/*
 * ApplicationException whose message is the fixed text below, then a space, then the caller's
 * suffix.
 */
using System;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Exceptions
{
    public class ExchangeAccountNotFoundException : ApplicationException
    {
        public const string ExchangeAccountIsNotFoundMessage = "Exchange account is not found. This is possible if no mailbox has been created yet or the default domain is incorrect for organization.";

        /// <summary>
        /// With the suffix "Tenant A" the message ends in "...for organization. Tenant A"; a null
        /// suffix leaves a trailing space.
        /// </summary>
        public ExchangeAccountNotFoundException(string messageSuffix) :
            base($"{ExchangeAccountIsNotFoundMessage} {messageSuffix}")
        {
        }
    }
}
