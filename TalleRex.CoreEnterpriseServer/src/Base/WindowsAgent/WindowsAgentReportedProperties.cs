/*
 * Names five property keys as string constants whose values match their identifiers, so callers
 * share one spelling instead of repeating string literals.
 */
namespace TalleRex.CoreEnterpriseServer.Base.WindowsAgent
{
    public class WindowsAgentReportedProperties
    {
        public const string FirewallDomainNetworksStatus = "FirewallDomainNetworksStatus";
        public const string FirewallPrivateNetworksStatus = "FirewallPrivateNetworksStatus";
        public const string FirewallPublicNetworksStatus = "FirewallPublicNetworksStatus";
        public const string LastHeartbeat = "LastHeartbeat";
        public const string Location = "Location";
    }
}
