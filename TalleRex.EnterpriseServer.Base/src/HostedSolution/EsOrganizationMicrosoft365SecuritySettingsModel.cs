/*
 * Holds an organization's Microsoft 365 security settings as flat properties: unified audit log
 * report, Safe Links, spam filtering, global quarantine report and standard protection, each with
 * an enable flag and its address or lists. The spam filtering fields share types with
 * EsEoSpamFilteringConfigs, and the standard protection arrays match
 * EsEoStandardProtectionPolicyConfigs.
 */
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.Azure;

namespace TalleRex.EnterpriseServer.Base.HostedSolution
{
    public class EsOrganizationMicrosoft365SecuritySettingsModel
    {
        public bool SendUnifiedAuditLogReportEnabled { get; set; }

        public string SendUnifiedAuditLogReportEmailAddressToNotify { get; set; }

        public bool SafeLinksEnabled { get; set; }

        public List<string> SafeLinksDomains { get; set; }

        /// <summary>
        /// Unlike OrganizationMicrosoft365SecuritySettings, which keeps plain URL strings here,
        /// each entry carries its Url with an IsGlobal flag.
        /// </summary>
        public List<EsSafeLinksDoNotRewriteUrlsModel> SafeLinksDoNotRewriteUrls { get; set; }

        public bool SpamFilteringEnabled { get; set; }

        public bool SpamFilteringOverrideGlobalPolicy { get; set; }

        public Microsoft365SecurityAntiMalwarePolicy SpamFilteringAntiMalwarePolicy { get; set; }

        public Microsoft365SecurityAntiPhishPolicy SpamFilteringAntiPhishPolicy { get; set; }

        public Microsoft365SecurityAntiSpamPolicy SpamFilteringAntiSpamPolicy { get; set; }

        public bool SendGlobalQuarantineReportEnabled { get; set; }

        public string SendGlobalQuarantineReportEmailAddressToNotify { get; set; }

        public bool StandardProtectionEnabled { get; set; }

        public string[] StandardProtectionTargetedUsersToProtect { get; set; }

        public string[] StandardProtectionTargetedDomainsToProtect { get; set; }

        public string[] StandardProtectionExcludedSenders { get; set; }

        public string[] StandardProtectionExcludedDomains { get; set; }
    }
}
