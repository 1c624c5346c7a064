/*
 * Lists the distribution groups a mailbox belongs to, as strings.
 */
using System.Collections.Generic;

namespace TalleRex.Providers.Base.ExchangeOnlineServices
{
    public class ExchangeOnlineMailboxMemberOf
    {
        public List<string> DistributionGroups { get; set; }
    }
}
