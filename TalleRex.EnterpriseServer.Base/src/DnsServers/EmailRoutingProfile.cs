using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.DnsServers
{
    /// <summary>
    /// How mail for one organization domain is routed: the email security route and its expected MX hosts against the
    /// live ones, the Exchange Online inbound connectors, and the ways around the gateway that were found.
    /// </summary>
    public class EmailRoutingProfile
    {
        public string Domain { get; set; }
        public int OrgItemId { get; set; }
        public bool DomainFound { get; set; }
        public bool SpamExpertsProtected { get; set; }
        public string EmailSecurityRouteName { get; set; }
        public List<string> RouteDestinations { get; set; } = new List<string>();
        public string SpamExpertsAdminContact { get; set; }
        public bool GatewayRoute { get; set; }
        public List<string> GatewayIps { get; set; } = new List<string>();
        public List<string> ExpectedMxHosts { get; set; } = new List<string>();
        public List<string> LiveMxHosts { get; set; } = new List<string>();
        public bool MxMatchesRoute { get; set; }
        public DnssecState Dnssec { get; set; }
        public List<string> InboundConnectors { get; set; } = new List<string>();
        public List<EmailRoutingConnector> ConnectorDetails { get; set; } = new List<EmailRoutingConnector>();
        public bool? DkimSigningEnabled { get; set; }
        public bool? DirectSendEnabled { get; set; }
        public List<EmailRoutingBypassFinding> BypassFindings { get; set; } = new List<EmailRoutingBypassFinding>();
        public List<string> Notes { get; set; } = new List<string>();
    }

    /// <summary>
    /// One Exchange Online inbound connector as the routing check judged it against the gateway's IPs.
    /// </summary>
    public class EmailRoutingConnector
    {
        public string Name { get; set; }
        public bool Enabled { get; set; }
        public bool RestrictedToSenderIps { get; set; }
        public List<string> SenderIPAddresses { get; set; } = new List<string>();
        public List<string> EnhancedFilteringSkipIps { get; set; } = new List<string>();
        public bool IsGatewayConnector { get; set; }
        public List<string> GatewayIpsCovered { get; set; } = new List<string>();
        public List<string> GatewayIpsMissing { get; set; } = new List<string>();
        public bool EnhancedFilteringCoversSenderIps { get; set; }
    }
}
