using System;
using Microsoft.Azure.Devices.Shared;
using NetFwTypeLib;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;

namespace TalleRex.Desktop.Agent.Common.Service.Services
{
    /// <summary>
    /// Turns the Windows firewall on or off per network profile through its COM policy object
    /// (HNetCfg.FwPolicy2). Where that object does not exist (not Windows) nothing is changed.
    /// </summary>
    public class FirewallService : Singleton<FirewallService>
    {
        private FirewallService()
        {
        }

        public void SetFirewallStatus(FirewallCommand command)
        {
            switch (command)
            {
                case FirewallCommand.DisableDomainNetworks: SetProfile(NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_DOMAIN, false); break;
                case FirewallCommand.EnableDomainNetworks: SetProfile(NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_DOMAIN, true); break;
                case FirewallCommand.DisablePublicNetworks: SetProfile(NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PUBLIC, false); break;
                case FirewallCommand.EnablePublicNetworks: SetProfile(NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PUBLIC, true); break;
                case FirewallCommand.DisablePrivateNetworks: SetProfile(NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PRIVATE, false); break;
                case FirewallCommand.EnablePrivateNetworks: SetProfile(NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PRIVATE, true); break;
            }
        }

        /// <summary>
        /// Only an enforced organisation setting changes the firewall.
        /// </summary>
        public void SetFirewall(FirewallSettings settings)
        {
            if (settings == null || !settings.EnforceFirewall)
                return;
            SetProfile(NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_DOMAIN, settings.DomainNetworkEnabled);
            SetProfile(NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PRIVATE, settings.PrivateNetworkEnabled);
            SetProfile(NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PUBLIC, settings.PublicNetworkEnabled);
        }

        /// <summary>
        /// Applies the firewall states the twin asks for, under the names the agent reports them by.
        /// </summary>
        public void SetFirewallStatusIoT(TwinCollection desiredProperties)
        {
            SetFromTwin(desiredProperties, "FirewallDomainNetworksStatus", NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_DOMAIN);
            SetFromTwin(desiredProperties, "FirewallPrivateNetworksStatus", NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PRIVATE);
            SetFromTwin(desiredProperties, "FirewallPublicNetworksStatus", NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PUBLIC);
        }

        private void SetFromTwin(TwinCollection properties, string name, NET_FW_PROFILE_TYPE2_ profile)
        {
            if (properties != null && bool.TryParse(properties.Get(name), out bool enabled))
                SetProfile(profile, enabled);
        }

        private void SetProfile(NET_FW_PROFILE_TYPE2_ profile, bool enabled)
        {
            var policyType = Type.GetTypeFromProgID("HNetCfg.FwPolicy2");
            if (policyType == null)
            {
                Log.Warn($"Firewall policy object is not available; {profile} left as it is.");
                return;
            }
            var policy = (INetFwPolicy2)Activator.CreateInstance(policyType);
            policy[profile] = enabled;
            Log.Info($"Firewall {profile} enabled: {enabled}");
        }
    }
}
