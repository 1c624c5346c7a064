/*
 * Serializable mailbox policy that pairs an Id with its dial plan object.
 */
using System;

namespace TalleRex.Providers.Base.ExchangeOnlineServices
{
    [Serializable]
    public class ExchangeOnlineUmMailboxPolicy
    {
        public string Id { get; set; }

        public ExchangeOnlineUmDialPlan UmDialPlan { get; set; }
    }
}
