using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.DnsServers
{
    /// <summary>
    /// The SPF verdict (RFC 7208: pass, fail, softfail, neutral, none, permerror, temperror, or invalid-input) for one
    /// sending IP and MAIL FROM domain, with the deciding mechanism, the lookups spent and a trace.
    /// </summary>
    public class SpfCheckResult
    {
        public string Domain { get; set; }
        public string SenderIp { get; set; }
        public string Result { get; set; }
        public string Explanation { get; set; }
        public string MatchedMechanism { get; set; }
        public string MatchedDomain { get; set; }
        public string Record { get; set; }
        public int LookupCount { get; set; }
        public int VoidLookupCount { get; set; }
        public List<string> Trace { get; set; } = new List<string>();
    }
}
