using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.HostedSolution
{
    /// <summary>
    /// Where mail of a deleted mailbox is forwarded.
    /// </summary>
    public class ExchangeMailForwarding
    {
        public int AccountId { get; set; }
        public string OldEmail { get; set; }
        public string NewEmail { get; set; }
    }
}
