/*
 * Summarizes Apple VPP token state: the token count, whether all are active, the earliest
 * expiration and the last update.
 */
using System;

namespace TalleRex.EnterpriseServer.Code.EmsComplianceReport
{
    public class EmsCompliancetIntuneAppleVppTokensState
    {
        public int TotalTokens { get; set; }
        public bool AllActive { get; set; }
        public DateTime? EarliestExpiration { get; set; }
        public DateTime? LastUpdated { get; set; }
    }
}
