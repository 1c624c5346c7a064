/*
 * Carries Exchange Online security policy settings as plain settable properties: a list of URLs
 * that Safe Links is not to rewrite, plus anti-malware, anti-phish and anti-spam policy objects.
 */
using TalleRex.Providers.Base;

namespace TalleRex.EnterpriseServer.Code.Users
{
    public class GlobalExchangeOnlineSecurityPolicySettingsModel
    {
        public List<string> SafeLinksDoNotRewriteUrls { get; set; }

        public EnterpriseServer.Base.Azure.Microsoft365SecurityAntiMalwarePolicy AntiMalwarePolicy { get; set; }

        public EnterpriseServer.Base.Azure.Microsoft365SecurityAntiPhishPolicy AntiPhishPolicy { get; set; }

        public EnterpriseServer.Base.Azure.Microsoft365SecurityAntiSpamPolicy AntiSpamPolicy { get; set; }
    }
}
