/*
 * Firewall toggles in pairs per network kind: each even value disables and the next odd value
 * enables (public networks: 2, 3).
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Base
{
    public enum FirewallCommand
    {
        DisableDomainNetworks = 0,
        EnableDomainNetworks = 1,
        DisablePublicNetworks = 2,
        EnablePublicNetworks = 3,
        DisablePrivateNetworks = 4,
        EnablePrivateNetworks = 5
    }
}
