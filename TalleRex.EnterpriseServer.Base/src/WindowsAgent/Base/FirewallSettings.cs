/*
 * Holds a firewall enforcement switch plus separate enable flags for public, private and domain
 * networks.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Base
{
    public class FirewallSettings
    {
        public bool EnforceFirewall { get; set; }
        public bool PublicNetworkEnabled { get; set; }
        public bool PrivateNetworkEnabled { get; set; }
        public bool DomainNetworkEnabled { get; set; }
    }
}
