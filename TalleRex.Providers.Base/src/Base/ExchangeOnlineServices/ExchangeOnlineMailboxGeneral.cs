/*
 * Extends the short general mailbox fields with a list of custom attribute strings.
 */
using System.Collections.Generic;

namespace TalleRex.Providers.Base.ExchangeOnlineServices
{
    public class ExchangeOnlineMailboxGeneral : ExchangeOnlineMailboxShortGeneral
    {
        public List<string> CustomAttributes { get; set; }
    }
}
