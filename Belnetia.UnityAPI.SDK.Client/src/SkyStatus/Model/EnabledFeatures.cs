/*
 * Holds one boolean per protection feature of an endpoint, plus IsSilent, and is reached through
 * EndpointInfo.EnabledFeatures. Any flag left unset defaults to false, so an absent value reads
 * the same as disabled.
 */
using System.ComponentModel.DataAnnotations;

namespace Belnetia.UnityAPI.SDK.Client.SkyStatus.Model
{
    public class EnabledFeatures
    {
        public bool ProtectionEnabled { get; set; }
        public bool RootkitShieldEnabled { get; set; }

        public bool WebThreatShieldEnabled { get; set; }
        public bool USBShieldEnabled { get; set; }
        public bool OfflineShieldEnabled { get; set; }
        public bool FirewallEnabled { get; set; }
        public bool InfraredEnabled { get; set; }
        public bool IDShieldEnabled { get; set; }
        public bool PhishingShieldEnabled { get; set; }
        public bool IsSilent { get; set; }
    }
}
