/*
 * Holds the firewall state for each network profile and reduces it to an Ok or Disabled text.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesReport
{
    public class DeviceReportFirewall
    {
        public bool? IsDomainNetworksEnabled { get; set; }
        public bool IsHomeOrWorkNetworksEnabled { get; set; }
        public bool IsPublicNetworksEnabled { get; set; }

        /// <summary>
        /// Gives Ok only when the domain flag is null or true and both other profiles are on. For
        /// example, domain null, home true and public false yields Disabled.
        /// </summary>
        public string GetFirewallStatus()
        {
            var status = string.Empty;            
            if (!IsDomainNetworksEnabled.HasValue || IsDomainNetworksEnabled.Value == true)
            {
                if (IsHomeOrWorkNetworksEnabled && IsPublicNetworksEnabled)
                {
                    status = "Ok";
                }
                else
                {
                    status = "Disabled";
                }
            }
            else 
            {
                status = "Disabled";
            }
            return status;
        }
    }
}
