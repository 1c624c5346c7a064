/*
 * Builds a fixed recommended Safe Links policy and rule, and checks whether an existing policy or
 * rule matches them. Each Validate method calls its Build method to get the expected values, then
 * compares field by field. Names are compared ignoring case, descriptions and comments are not
 * compared, and list fields are compared ignoring order and case. The rule points at the policy
 * through its SafeLinksPolicy string, so the two name literals must stay in step.
 */
using System;
using System.Linq;
using TalleRex.Providers.Base.ExchangeOnlineServices;

namespace TalleRex.EnterpriseServer.Base.Azure
{
    public static class Microsoft365SecuritySafeLinksHelper
    {
        public static ExchangeOnlineSafeLinksPolicy BuildSafeLinksPolicy(string[] doNotRewriteUrls)
        {
            return new()
            {
                Name = "CYNEDEX Safe Links Policy",
                Description = "Controlled by CYNEDEX",
                EnableSafeLinksForEmail = true,
                EnableForInternalSenders = true,
                ScanUrls = true,
                DeliverMessageAfterScan = true,
                DisableUrlRewrite = false,
                EnableSafeLinksForTeams = true,
                EnableSafeLinksForOffice = true,
                TrackClicks = true,
                AllowClickThrough = true,
                EnableOrganizationBranding = true,
                CustomNotificationText = null,
                DoNotRewriteUrls = doNotRewriteUrls?
                    .Where(x => !string.IsNullOrWhiteSpace(x))
                    .Distinct()
                    .ToArray(),
            };
        }

        public static bool ValidateSafeLinksPolicy(ExchangeOnlineSafeLinksPolicy policy, string[] doNotRewriteUrls)
        {
            // Substituting an empty array keeps the recommended list non-null, so the Length and
            // OrderBy calls below cannot fail on it. The policy itself must not be null, since its
            // members are read directly.
            var recommendedPolicy = BuildSafeLinksPolicy(doNotRewriteUrls ?? Array.Empty<string>());
            return
                string.Equals(policy.Name, recommendedPolicy.Name, StringComparison.InvariantCultureIgnoreCase) &&
                policy.EnableSafeLinksForEmail == recommendedPolicy.EnableSafeLinksForEmail &&
                policy.EnableForInternalSenders == recommendedPolicy.EnableForInternalSenders &&
                policy.ScanUrls == recommendedPolicy.ScanUrls &&
                policy.DeliverMessageAfterScan == recommendedPolicy.DeliverMessageAfterScan &&
                policy.DisableUrlRewrite == recommendedPolicy.DisableUrlRewrite &&
                policy.EnableSafeLinksForTeams == recommendedPolicy.EnableSafeLinksForTeams &&
                policy.EnableSafeLinksForOffice == recommendedPolicy.EnableSafeLinksForOffice &&
                policy.TrackClicks == recommendedPolicy.TrackClicks &&
                policy.AllowClickThrough == recommendedPolicy.AllowClickThrough &&
                policy.EnableOrganizationBranding == recommendedPolicy.EnableOrganizationBranding &&
                string.Equals(policy.CustomNotificationText ?? string.Empty, recommendedPolicy.CustomNotificationText ?? string.Empty, StringComparison.InvariantCultureIgnoreCase) &&
                policy.DoNotRewriteUrls != null &&
                policy.DoNotRewriteUrls.Length == recommendedPolicy.DoNotRewriteUrls.Length &&
                policy.DoNotRewriteUrls.OrderBy(x => x).SequenceEqual(recommendedPolicy.DoNotRewriteUrls.OrderBy(x => x), StringComparer.InvariantCultureIgnoreCase);
        }

        public static ExchangeOnlineSafeLinksRule BuildSafeLinksRule(string[] recipientDomainIs)
        {
            return new()
            {
                Name = "CYNEDEX Safe Links Rule",
                Comments = "Controlled by CYNEDEX",
                SafeLinksPolicy = "CYNEDEX Safe Links Policy",
                Enabled = true,
                Priority = 0,
                RecipientDomainIs = recipientDomainIs,
                SentTo = null,
                SentToMemberOf = null,
                ExceptIfRecipientDomainIs = null,
                ExceptIfSentTo = null,
                ExceptIfSentToMemberOf = null,
            };
        }

        public static bool ValidateSafeLinksRule(ExchangeOnlineSafeLinksRule rule, string[] recipientDomainIs)
        {
            var recommendedRule = BuildSafeLinksRule(recipientDomainIs ?? Array.Empty<string>());
            return
                string.Equals(rule.Name, recommendedRule.Name, StringComparison.InvariantCultureIgnoreCase) &&
                string.Equals(rule.SafeLinksPolicy, recommendedRule.SafeLinksPolicy, StringComparison.InvariantCultureIgnoreCase) &&
                rule.Enabled == recommendedRule.Enabled &&
                rule.Priority == recommendedRule.Priority &&
                rule.RecipientDomainIs != null &&
                rule.RecipientDomainIs.Length == recommendedRule.RecipientDomainIs.Length &&
                rule.RecipientDomainIs.OrderBy(x => x).SequenceEqual(recommendedRule.RecipientDomainIs.OrderBy(x => x), StringComparer.InvariantCultureIgnoreCase) &&
                rule.SentTo == recommendedRule.SentTo &&
                rule.SentToMemberOf == recommendedRule.SentToMemberOf &&
                rule.ExceptIfRecipientDomainIs == recommendedRule.ExceptIfRecipientDomainIs &&
                rule.ExceptIfSentTo == recommendedRule.ExceptIfSentTo &&
                rule.ExceptIfSentToMemberOf == recommendedRule.ExceptIfSentToMemberOf;
        }
    }
}
