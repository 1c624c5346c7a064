using TalleRex.EnterpriseServer.Base.ConnectWise;

namespace TalleRex.EnterpriseServer.Base.DnsServers
{
    /// <summary>
    /// One way mail can reach the mailboxes around the e-mail security gateway, with what to do
    /// about it, as the routing bypass analyzer reports it.
    /// </summary>
    public class EmailRoutingBypassFinding
    {
        public EmailRoutingBypassFindingCode Code { get; set; }
        public ConnectWiseDomainEmailSecurityConfigType? IssueType { get; set; }
        public string Message { get; set; }
        public string Remediation { get; set; }
    }
}
