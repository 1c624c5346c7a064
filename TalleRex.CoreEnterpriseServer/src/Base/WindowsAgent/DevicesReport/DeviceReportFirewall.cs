/*
 * Holds firewall flags for each network profile and reduces them to a single status word.
 */
namespace TalleRex.CoreEnterpriseServer.Base.WindowsAgent.DevicesReport
{
    public class DeviceReportFirewall
    {
        /// <summary>
        /// Nullable, unlike the other two flags; GetFirewallStatus reads null as enabled.
        /// </summary>
        public bool? IsDomainNetworksEnabled { get; set; }

        public bool IsHomeOrWorkNetworksEnabled { get; set; }

        public bool IsPublicNetworksEnabled { get; set; }
        
        /// <summary>
        /// Returns "Ok" only when all three profiles are on, with a null domain flag counted as on.
        /// For example, domain null, home true and public true gives "Ok", but public false gives
        /// "Disabled".
        /// </summary>
        public string GetFirewallStatus()
        {
            var firewallStatus = string.Empty;
            var isDomainNetworksEnabled = !this.IsDomainNetworksEnabled.HasValue ||
                                          this.IsDomainNetworksEnabled.Value;
            var isNetworksEnabled = isDomainNetworksEnabled &&
                                    this.IsHomeOrWorkNetworksEnabled &&
                                    this.IsPublicNetworksEnabled;
            if (isNetworksEnabled)
            {
                firewallStatus = "Ok";
            }
            else
            {
                firewallStatus = "Disabled";
            }
            return firewallStatus;
        }
    }
}
