/*
 * Serializable holders for conferencing, external access, mobility and tenant federation settings,
 * whose boolean flags share names with the SkypeOnlineUserPlan flags that build its policy names.
 * ExternalAccessType, Domains and the FederationDomain members have no PsObjectProperty attribute.
 */
using TalleRex.Providers.Common.Attributes;
using System;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Skype4BOnline;

namespace TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline
{
    /// <summary>
    /// Policy objects read from the online PowerShell output via PsObjectProperty members.
    /// </summary>
    [Serializable]
    public class ConferencingPolicy
    {
        [PsObjectProperty]
        public bool AllowIPVideo { get; set; }
    }

    [Serializable]
    public class ExternalAccessPolicy
    {
        /// <summary>
        /// Declared federation first, then outside access, the same order as the digits of the
        /// plan's ExternalAccessPolicyName.
        /// </summary>
        [PsObjectProperty]
        public bool EnableFederationAccess { get; set; }

        [PsObjectProperty]
        public bool EnableOutsideAccess { get; set; }
    }

    /// <summary>
    /// ToString gives e.g. "Domain='x.com'; Status=..." for logs.
    /// </summary>
    [Serializable]
    public class FederationDomain
    {
        public string Domain { get; set; }

        public DomainStatus Status { get; set; }

        public override string ToString()
        {
            // Domain is quoted so an empty value stays visible; a null Domain prints as ''.
            return string.Format("Domain='{0}'; Status={1}", Domain, Status);
        }
    }

    [Serializable]
    public class MobilityPolicy
    {
        /// <summary>
        /// Outside voice comes first, then mobility, as in the plan's MobilityPolicyName.
        /// </summary>
        [PsObjectProperty]
        public bool EnableOutsideVoice { get; set; }

        [PsObjectProperty]
        public bool EnableMobility { get; set; }
    }

    [Serializable]
    public class TenantFederationSettings
    {
        public FederationExternalAccessType ExternalAccessType { get; set; }

        [PsObjectProperty]
        public bool AllowPublicUsers { get; set; }

        public FederationDomain[] Domains { get; set; }

        /// <summary>
        /// Starts with an empty array so Domains is never null after construction.
        /// </summary>
        public TenantFederationSettings()
        {
            Domains = new FederationDomain[0];
        }

        public override string ToString()
        {
            // Domains are left out of this text; only the access type and the public-users flag
            // appear.
            return string.Format("ExternalAccessType={0}; AllowPublicUsers={1}", ExternalAccessType, AllowPublicUsers);
        }
    }
}
