/*
 * Holds a list of email address strings, null until set.
 */
using System.Collections.Generic;

namespace TalleRex.Providers.Base.ExchangeOnlineServices
{
    public class ExchangeOnlineMailboxEmailAddresses
    {
        public List<string> EmailAddresses { get; set; }
    }
}
