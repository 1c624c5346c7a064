/*
 * Firewall state per network profile. Only the domain flag is nullable, so it alone can stay
 * unset.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Infos
{
    public class DeviceInfo_Firewall
    {
        public bool? IsDomainNetworksEnabled { get; set; }
        public bool IsHomeOrWorkNetworksEnabled { get; set; }
        public bool IsPublicNetworksEnabled { get; set; }
    }
}
