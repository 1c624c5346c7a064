/*
 * Holds an organization's Microsoft 365 security settings with the same names and types as
 * EsOrganizationMicrosoft365SecuritySettingsModel, except that SafeLinksDoNotRewriteUrls is a
 * plain string list here.
 */
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.Azure;

namespace TalleRex.EnterpriseServer.Base.HostedSolution
{
    public class OrganizationMicrosoft365SecuritySettings
    {
        public bool SendUnifiedAuditLogReportEnabled { get; set; }

        public string SendUnifiedAuditLogReportEmailAddressToNotify { get; set; }

        public bool SafeLinksEnabled { get; set; }

        public List<string> SafeLinksDomains { get; set; }

        /// <summary>
        /// Only URL strings, so a per-entry IsGlobal flag has no place here.
        /// </summary>
        public List<string> SafeLinksDoNotRewriteUrls { get; set; }

        public bool SpamFilteringEnabled { get; set; }

        /// <summary>
        /// The spam filtering fields match EsEoSpamFilteringConfigs by type: an override flag plus
        /// three policy objects.
        /// </summary>
        public bool SpamFilteringOverrideGlobalPolicy { get; set; }

        public Microsoft365SecurityAntiMalwarePolicy SpamFilteringAntiMalwarePolicy { get; set; }

        public Microsoft365SecurityAntiPhishPolicy SpamFilteringAntiPhishPolicy { get; set; }

        public Microsoft365SecurityAntiSpamPolicy SpamFilteringAntiSpamPolicy { get; set; }

        public bool SendGlobalQuarantineReportEnabled { get; set; }

        public string SendGlobalQuarantineReportEmailAddressToNotify { get; set; }

        /// <summary>
        /// The standard protection arrays match the four arrays of
        /// EsEoStandardProtectionPolicyConfigs.
        /// </summary>
        public bool StandardProtectionEnabled { get; set; }

        public string[] StandardProtectionTargetedUsersToProtect { get; set; }

        public string[] StandardProtectionTargetedDomainsToProtect { get; set; }

        public string[] StandardProtectionExcludedSenders { get; set; }

        public string[] StandardProtectionExcludedDomains { get; set; }
    }
}
