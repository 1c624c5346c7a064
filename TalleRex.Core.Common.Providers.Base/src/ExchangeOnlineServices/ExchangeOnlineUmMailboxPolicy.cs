/*
 * Links a mailbox policy id to its dial plan object, which starts null.
 */
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices
{
    [AutoDataContract]
    public class ExchangeOnlineUmMailboxPolicy
    {
        public string Id { get; set; }
        public ExchangeOnlineUmDialPlan UmDialPlan { get; set; }
    }
}
