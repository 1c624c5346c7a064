/*
 * Builds the expected Exchange Online standard protection policy and checks an actual policy
 * against it. The builder marks the EOP rule, ATP rule and anti-phish policy as existing and the
 * two rules as enabled. It leaves every scope and identity field null and copies only the four
 * anti-phish target and exclusion lists from the configs. Validate compares the existence flags,
 * then the enabled flags, then each list through ArraysEqual, and returns false at the first
 * mismatch.
 */
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using System;
using System.Linq;

namespace TalleRex.EnterpriseServer.Base.Azure
{
    public static class Microsoft365SecurityStandardProtectionHelper
    {
        /// <summary>
        /// A null configs throws NullReferenceException when its lists are read.
        /// </summary>
        public static ExchangeOnlineStandardProtectionPolicy BuildStandardProtectionPolicy_DefaultSettings(EsEoStandardProtectionPolicyConfigs configs)
        {
            return new ExchangeOnlineStandardProtectionPolicy
            {
                EOPRuleExists = true,
                EOPRuleIdentity = null,
                EOPRuleEnabled = true,
                EOPSentTo = null,
                EOPSentToMemberOf = null,
                EOPRecipientDomainIs = null,
                EOPExceptIfSentTo = null,
                EOPExceptIfSentToMemberOf = null,
                EOPExceptIfRecipientDomainIs = null,

                ATPRuleExists = true,
                ATPRuleIdentity = null,
                ATPRuleEnabled = true,
                ATPSentTo = null,
                ATPSentToMemberOf = null,
                ATPRecipientDomainIs = null,
                ATPExceptIfSentTo = null,
                ATPExceptIfSentToMemberOf = null,
                ATPExceptIfRecipientDomainIs = null,

                AntiPhishPolicyExists = true,
                AntiPhishPolicyIdentity = null,
                TargetedUsersToProtect = configs.TargetedUsersToProtect,
                TargetedDomainsToProtect = configs.TargetedDomainsToProtect,
                ExcludedSenders = configs.ExcludedSenders,
                ExcludedDomains = configs.ExcludedDomains,
            };
        }

        /// <summary>
        /// Identity fields are never compared, and no anti-phish enabled flag is checked, so two
        /// policies that differ only in identities validate as equal. Both arguments must be
        /// non-null.
        /// </summary>
        public static bool Validate(ExchangeOnlineStandardProtectionPolicy actual, ExchangeOnlineStandardProtectionPolicy expected)
        {
            // Existence is checked first, so a missing rule fails even when all its list fields
            // happen to match.
            if (actual.EOPRuleExists != expected.EOPRuleExists ||
                actual.ATPRuleExists != expected.ATPRuleExists ||
                actual.AntiPhishPolicyExists != expected.AntiPhishPolicyExists)
                return false;

            // Enabled flags must match even when both policies mark a rule as not existing.
            if (actual.EOPRuleEnabled != expected.EOPRuleEnabled ||
                actual.ATPRuleEnabled != expected.ATPRuleEnabled)
                return false;

            // EOP rule arrays
            if (!ArraysEqual(actual.EOPSentTo, expected.EOPSentTo)) return false;
            if (!ArraysEqual(actual.EOPSentToMemberOf, expected.EOPSentToMemberOf)) return false;
            if (!ArraysEqual(actual.EOPRecipientDomainIs, expected.EOPRecipientDomainIs)) return false;
            if (!ArraysEqual(actual.EOPExceptIfSentTo, expected.EOPExceptIfSentTo)) return false;
            if (!ArraysEqual(actual.EOPExceptIfSentToMemberOf, expected.EOPExceptIfSentToMemberOf)) return false;
            if (!ArraysEqual(actual.EOPExceptIfRecipientDomainIs, expected.EOPExceptIfRecipientDomainIs)) return false;

            // ATP rule arrays
            if (!ArraysEqual(actual.ATPSentTo, expected.ATPSentTo)) return false;
            if (!ArraysEqual(actual.ATPSentToMemberOf, expected.ATPSentToMemberOf)) return false;
            if (!ArraysEqual(actual.ATPRecipientDomainIs, expected.ATPRecipientDomainIs)) return false;
            if (!ArraysEqual(actual.ATPExceptIfSentTo, expected.ATPExceptIfSentTo)) return false;
            if (!ArraysEqual(actual.ATPExceptIfSentToMemberOf, expected.ATPExceptIfSentToMemberOf)) return false;
            if (!ArraysEqual(actual.ATPExceptIfRecipientDomainIs, expected.ATPExceptIfRecipientDomainIs)) return false;

            // Anti-phishing policy arrays
            if (!ArraysEqual(actual.TargetedUsersToProtect, expected.TargetedUsersToProtect)) return false;
            if (!ArraysEqual(actual.TargetedDomainsToProtect, expected.TargetedDomainsToProtect)) return false;
            if (!ArraysEqual(actual.ExcludedSenders, expected.ExcludedSenders)) return false;
            if (!ArraysEqual(actual.ExcludedDomains, expected.ExcludedDomains)) return false;

            return true;
        }

        private static bool ArraysEqual(string[] a, string[] b)
        {
            // Normalize null (and whitespace) to an empty array so that
            // null and [] are treated as equivalent during comparison.
            var aNorm = (a ?? Array.Empty<string>())
                .Where(x => !string.IsNullOrWhiteSpace(x))
                .ToArray();
            var bNorm = (b ?? Array.Empty<string>())
                .Where(x => !string.IsNullOrWhiteSpace(x))
                .ToArray();

            // Counts are compared after blank entries are dropped, so duplicates stay significant:
            // ["a","a"] against ["a"] fails here, even though both hold the same distinct value.
            if (aNorm.Length != bNorm.Length) return false;

            // Both sides are sorted before the case-insensitive sequence check, so order and
            // letter case are ignored. For example, ["x","Y"] matches ["y","X"], and null matches
            // ["", " "] because both normalize to empty.
            return aNorm.OrderBy(x => x).SequenceEqual(bNorm.OrderBy(x => x), StringComparer.InvariantCultureIgnoreCase);
        }
    }
}
