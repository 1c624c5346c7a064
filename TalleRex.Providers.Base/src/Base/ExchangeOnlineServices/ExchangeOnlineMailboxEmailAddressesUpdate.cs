/*
 * Pairs a current list of email addresses with a NewEmailAddresses list; both start null.
 */
using System.Collections.Generic;

namespace TalleRex.Providers.Base.ExchangeOnlineServices
{
    public class ExchangeOnlineMailboxEmailAddressesUpdate
    {
        public List<string> NewEmailAddresses { get; set; }
        public List<string> EmailAddresses { get; set; }
    }
}
