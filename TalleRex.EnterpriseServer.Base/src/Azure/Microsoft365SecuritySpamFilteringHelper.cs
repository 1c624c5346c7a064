/*
 * Builds Exchange Online malware, anti-phishing and hosted content (spam) filter policy objects
 * and checks whether a policy read from a tenant matches one of them. Each policy kind has three
 * builders: a "_DefaultSettings" profile with an empty description, a fixed hardened profile, and
 * one built from a caller's settings object, where null settings fall back to the hardened
 * profile. Each Validate method builds its expected policy on every call and passes it with the
 * actual policy to a private Compare method. That method checks every field it lists: strings
 * ignore case and treat null as empty, and string arrays go through CompareArrayValues, which
 * ignores order and treats null as empty. Name, Description and IsDefault are compared too, so a
 * tenant policy only validates when it carries exactly the name and description text the chosen
 * builder writes.
 */
using TalleRex.Providers.Base.ExchangeOnlineServices;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.EnterpriseServer.Base.Azure
{
    /// <summary>
    /// Every member is static and the only shared data are the constants and the file type array
    /// below. Each Build method returns a new policy object on every call, and each Validate method
    /// rebuilds its expected policy instead of keeping one, so the order of calls has no effect on
    /// results.
    /// </summary>
    public static class Microsoft365SecuritySpamFilteringHelper
    {
        // Quarantine Policy Types taken from https://learn.microsoft.com/en-us/powershell/module/exchange/get-quarantinepolicy?view=exchange-ps
        const string MalwareFilterPolicy_QuartineTag = "AdminOnlyAccessPolicy";                     //AdminOnlyAccessPolicy 	    This quarantine policy enables messages to be released by the administrator only.	The quarantine policy doesn't allow users to self-release quarantined messages and suppresses sending them end-user notifications. Only users who are assigned the Quarantine Administrator RBAC role can release quarantined messages.

        /// <summary>
        /// The four anti-phish tags are separate constants that hold the same value, so one slot
        /// can be changed without touching the others. Only the two fixed anti-phish builders read
        /// them; the settings-based builder takes all four tags from the caller.
        /// </summary>
        const string AntiPhishPolicy_MailboxIntelligenceQuarantineTag = "DefaultFullAccessPolicy";  //DefaultFullAccessPolicy 	    This quarantine policy grants end-users Review, Preview, Release, and Delete permissions to their own messages. Messages that have been quarantined for more than 30 days aren't available for release. Only quarantined messages that are received after you assign this quarantine policy will have the permissions to release.
        const string AntiPhishPolicy_SpoofQuarantineTag = "DefaultFullAccessPolicy";                //DefaultFullAccessPolicy 	    This quarantine policy grants end-users Review, Preview, Release, and Delete permissions to their own messages. Messages that have been quarantined for more than 30 days aren't available for release. Only quarantined messages that are received after you assign this quarantine policy will have the permissions to release.
        const string AntiPhishPolicy_TargetedDomainQuarantineTag = "DefaultFullAccessPolicy";       //DefaultFullAccessPolicy 	    This quarantine policy grants end-users Review, Preview, Release, and Delete permissions to their own messages. Messages that have been quarantined for more than 30 days aren't available for release. Only quarantined messages that are received after you assign this quarantine policy will have the permissions to release.
        const string AntiPhishPolicy_TargetedUserQuarantineTag = "DefaultFullAccessPolicy";         //DefaultFullAccessPolicy 	    This quarantine policy grants end-users Review, Preview, Release, and Delete permissions to their own messages. Messages that have been quarantined for more than 30 days aren't available for release. Only quarantined messages that are received after you assign this quarantine policy will have the permissions to release.

        /// <summary>
        /// Tags for the five verdict slots of the content filter policy, of which only the
        /// high-confidence phish slot differs from the rest. The two fixed content filter builders
        /// use them, while the settings-based builder takes every tag from the caller.
        /// </summary>
        const string HostedContentFilterPolicy_BulkQuarantineTag = "DefaultFullAccessPolicy";                               //DefaultFullAccessPolicy 	    This quarantine policy grants end-users Review, Preview, Release, and Delete permissions to their own messages. Messages that have been quarantined for more than 30 days aren't available for release. Only quarantined messages that are received after you assign this quarantine policy will have the permissions to release.
        const string HostedContentFilterPolicy_HighConfidencePhishQuarantineTag = "AdminOnlyAccessPolicy";                  //AdminOnlyAccessPolicy 	    This quarantine policy enables messages to be released by the administrator only.	The quarantine policy doesn't allow users to self-release quarantined messages and suppresses sending them end-user notifications. Only users who are assigned the Quarantine Administrator RBAC role can release quarantined messages.
        const string HostedContentFilterPolicy_HighConfidenceSpamQuarantineTag = "DefaultFullAccessPolicy";                 //DefaultFullAccessPolicy 	    This quarantine policy grants end-users Review, Preview, Release, and Delete permissions to their own messages. Messages that have been quarantined for more than 30 days aren't available for release. Only quarantined messages that are received after you assign this quarantine policy will have the permissions to release.
        const string HostedContentFilterPolicy_PhishQuarantineTag = "DefaultFullAccessPolicy";                              //DefaultFullAccessPolicy 	    This quarantine policy grants end-users Review, Preview, Release, and Delete permissions to their own messages. Messages that have been quarantined for more than 30 days aren't available for release. Only quarantined messages that are received after you assign this quarantine policy will have the permissions to release.
        const string HostedContentFilterPolicy_SpamQuarantineTag = "DefaultFullAccessPolicy";                               //DefaultFullAccessPolicy 	    This quarantine policy grants end-users Review, Preview, Release, and Delete permissions to their own messages. Messages that have been quarantined for more than 30 days aren't available for release. Only quarantined messages that are received after you assign this quarantine policy will have the permissions to release.

        /// <summary>
        /// Shared blocked-extension list with 53 entries, written without a leading dot. All three
        /// malware builders assign this array directly, and the settings-based one also uses it
        /// when the caller's list is null. In comparison, order and letter case don't matter but
        /// the count does, so adding a duplicate entry makes tenant policies holding the list once
        /// stop matching.
        /// </summary>
        static readonly string[] MalwareFilterPolicy_FileTypes = new[] { "ani", "apk", "app", "appx", "arj", "bat", "cab", "cmd", "com", "deb", "dex", "dll", "docm", "elf", "exe", "hta", "img", "iso", "jar", "jnlp", "kext", "lha", "lib", "library", "lnk", "lzh", "macho", "msc", "msi", "msix", "msp", "mst", "pif", "ppa", "ppam", "reg", "rev", "scf", "scr", "sct", "sys", "uif", "vb", "vbe", "vbs", "vxd", "wsc", "wsf", "wsh", "xll", "xz", "z", "ace" };

        /// <summary>
        /// Expected malware policy for the "_DefaultSettings" check: file filtering and ZAP are
        /// off, every admin and custom notification is off with null addresses and texts, and the
        /// description is empty. File types, file type action, quarantine tag, name and IsDefault
        /// are the same as in the hardened profile, so a policy can match at most one of the two,
        /// since the description and the two switches differ.
        /// </summary>
        public static ExchangeOnlineMalwareFilterPolicy BuildMalwareFilterPolicy_DefaultSettings()
        {
            return new ExchangeOnlineMalwareFilterPolicy
            {
                Name = "Default",
                Description = "",

                // Dialoge 'Notifications'
                CustomExternalBody = null,
                CustomExternalSubject = null,
                CustomFromAddress = null,
                CustomFromName = null,
                CustomInternalBody = null,
                CustomInternalSubject = null,
                CustomNotifications = false,
                EnableExternalSenderAdminNotifications = false,
                EnableInternalSenderAdminNotifications = false,
                ExternalSenderAdminAddress = null,
                InternalSenderAdminAddress = null,

                //Dialoge 'Malware'
                EnableFileFilter = false,
                FileTypeAction = ExchangeOnlineMalwareFilterPolicyFileTypeActionEnum.DeleteAttachment,
                FileTypes = MalwareFilterPolicy_FileTypes,
                QuarantineTag = MalwareFilterPolicy_QuartineTag,
                ZapEnabled = false,


                IsDefault = true,
            };
        }

        /// <summary>
        /// Hardened fixed malware policy, used directly and as the fallback when settings are null.
        /// It differs from the "_DefaultSettings" profile only in turning on the file filter and
        /// ZAP and in writing the fixed description, which CompareMalwareFilterPolicy checks as
        /// well.
        /// </summary>
        public static ExchangeOnlineMalwareFilterPolicy BuildMalwareFilterPolicy()
        {
            return new ExchangeOnlineMalwareFilterPolicy
            {
                Name = "Default",
                Description = "Controlled by CYNEDEX",

                // Dialoge 'Notifications'
                CustomExternalBody = null,
                CustomExternalSubject = null,
                CustomFromAddress = null,
                CustomFromName = null,
                CustomInternalBody = null,
                CustomInternalSubject = null,
                CustomNotifications = false,
                EnableExternalSenderAdminNotifications = false,
                EnableInternalSenderAdminNotifications = false,
                ExternalSenderAdminAddress = null,
                InternalSenderAdminAddress = null,

                //Dialoge 'Malware'
                EnableFileFilter = true,
                FileTypeAction = ExchangeOnlineMalwareFilterPolicyFileTypeActionEnum.DeleteAttachment,
                FileTypes = MalwareFilterPolicy_FileTypes,
                QuarantineTag = MalwareFilterPolicy_QuartineTag,
                ZapEnabled = true,

                IsDefault = true,
            };
        }
        /// <summary>
        /// Maps caller settings onto a policy with the fixed name and description. Each admin
        /// address, and the custom sender address, is copied only when its enable flag is on, and
        /// is null otherwise. CompareMalwareFilterPolicy checks those addresses only under the same
        /// flags, so a stale address left in the settings changes neither the built policy nor the
        /// result.
        /// </summary>
        public static ExchangeOnlineMalwareFilterPolicy BuildMalwareFilterPolicy(Microsoft365SecurityAntiMalwarePolicy policySettings)
        {
            // Null settings make this overload, and so ValidateMalwareFilterPolicy with null
            // settings, use the hardened profile.
            if (policySettings == null)
                return BuildMalwareFilterPolicy();

            // Example: settings with EnableInternalSenderAdminNotifications false and an internal
            // address filled in produce a policy whose internal address is null. A null FileTypes
            // falls back to the shared list, but an empty array is kept as given, and a null,
            // empty or whitespace-only QuarantineTag falls back to the malware tag constant.
            // CustomFromName and the four subject and body texts are copied whatever
            // CustomNotifications says, and they are always compared.
            return new ExchangeOnlineMalwareFilterPolicy
            {
                Name = "Default",
                Description = "Controlled by CYNEDEX",
                ZapEnabled = policySettings.ZapEnabled,
                EnableFileFilter = policySettings.EnableFileFilter,
                FileTypeAction = policySettings.FileTypeAction,
                FileTypes = policySettings.FileTypes ?? MalwareFilterPolicy_FileTypes, // Fallback if null
                QuarantineTag = !string.IsNullOrWhiteSpace(policySettings.QuarantineTag) ? policySettings.QuarantineTag : MalwareFilterPolicy_QuartineTag,
                // Notification settings
                EnableInternalSenderAdminNotifications = policySettings.EnableInternalSenderAdminNotifications,
                InternalSenderAdminAddress = policySettings.EnableInternalSenderAdminNotifications ? policySettings.InternalSenderAdminAddress : null,
                EnableExternalSenderAdminNotifications = policySettings.EnableExternalSenderAdminNotifications,
                ExternalSenderAdminAddress = policySettings.EnableExternalSenderAdminNotifications ? policySettings.ExternalSenderAdminAddress : null,
                CustomNotifications = policySettings.CustomNotifications,
                CustomFromName = policySettings.CustomFromName,
                CustomFromAddress = policySettings.CustomNotifications ? policySettings.CustomFromAddress : null,
                CustomInternalSubject = policySettings.CustomInternalSubject,
                CustomInternalBody = policySettings.CustomInternalBody,
                CustomExternalSubject = policySettings.CustomExternalSubject,
                CustomExternalBody = policySettings.CustomExternalBody,

                IsDefault = true,
            };
        }

        /// <summary>
        /// Returns true only when every field CompareMalwareFilterPolicy checks agrees with the
        /// policy built from the settings. Null settings compare against the hardened profile.
        /// </summary>
        public static bool ValidateMalwareFilterPolicy(ExchangeOnlineMalwareFilterPolicy policy, Microsoft365SecurityAntiMalwarePolicy policySettings)
        {
            var comparePolicy = BuildMalwareFilterPolicy(policySettings);
            return CompareMalwareFilterPolicy(policy, comparePolicy);
        }

        /// <summary>
        /// Checks the tenant policy against the "_DefaultSettings" malware profile, so a policy
        /// that passes here fails ValidateMalwareFilterPolicy for the hardened profile.
        /// </summary>
        public static bool ValidateMalwareFilterPolicy_DefaultSettings(ExchangeOnlineMalwareFilterPolicy policy)
        {
            var comparePolicy = BuildMalwareFilterPolicy_DefaultSettings();
            return CompareMalwareFilterPolicy(policy, comparePolicy);
        }


        /// <summary>
        /// Both arguments are dereferenced, so neither may be null. Fields are checked in a single
        /// short-circuit conjunction, and the first mismatch ends it with false.
        /// </summary>
        private static bool CompareMalwareFilterPolicy(ExchangeOnlineMalwareFilterPolicy policy, ExchangeOnlineMalwareFilterPolicy comparePolicy)
        {
            // Name is compared without the null-to-empty step used for the other strings, so a
            // null name matches only another null name. Description, texts and the quarantine tag
            // treat null and empty as equal, and all string checks ignore case: a tenant
            // description differing from the expected text only in letter case still matches.
            if (string.Equals(policy.Name, comparePolicy.Name, StringComparison.InvariantCultureIgnoreCase) &&
                string.Equals(policy.Description ?? string.Empty, comparePolicy.Description ?? string.Empty, StringComparison.InvariantCultureIgnoreCase) &&
                string.Equals(policy.CustomExternalBody ?? string.Empty, comparePolicy.CustomExternalBody ?? string.Empty, StringComparison.InvariantCultureIgnoreCase) &&
                string.Equals(policy.CustomExternalSubject ?? string.Empty, comparePolicy.CustomExternalSubject ?? string.Empty, StringComparison.InvariantCultureIgnoreCase) &&
                string.Equals(policy.CustomFromName ?? string.Empty, comparePolicy.CustomFromName ?? string.Empty, StringComparison.InvariantCultureIgnoreCase) &&
                string.Equals(policy.CustomInternalBody ?? string.Empty, comparePolicy.CustomInternalBody ?? string.Empty, StringComparison.InvariantCultureIgnoreCase) &&
                string.Equals(policy.CustomInternalSubject ?? string.Empty, comparePolicy.CustomInternalSubject ?? string.Empty, StringComparison.InvariantCultureIgnoreCase) &&
                policy.CustomNotifications == comparePolicy.CustomNotifications &&
                policy.EnableExternalSenderAdminNotifications == comparePolicy.EnableExternalSenderAdminNotifications &&
                policy.EnableFileFilter == comparePolicy.EnableFileFilter &&
                policy.EnableInternalSenderAdminNotifications == comparePolicy.EnableInternalSenderAdminNotifications &&
                policy.FileTypeAction == comparePolicy.FileTypeAction &&
                CompareArrayValues(policy.FileTypes, comparePolicy.FileTypes) &&
                string.Equals(policy.QuarantineTag ?? string.Empty, comparePolicy.QuarantineTag ?? string.Empty, StringComparison.InvariantCultureIgnoreCase) &&
                policy.ZapEnabled == comparePolicy.ZapEnabled &&
                policy.IsDefault == comparePolicy.IsDefault)
            {
                // The enable flags have already been required to be equal above, so when the
                // expected policy has internal admin notifications off, any internal address on
                // the tenant policy is accepted. Only when the flag is on must the addresses
                // match, ignoring case, with null counted as empty.
                if (comparePolicy.EnableInternalSenderAdminNotifications)
                {
                    if (!string.Equals(policy.InternalSenderAdminAddress ?? string.Empty, comparePolicy.InternalSenderAdminAddress ?? string.Empty, StringComparison.InvariantCultureIgnoreCase))
                        return false;
                }

                // Same rule for the external admin address: it is checked only when the expected
                // policy enables external sender admin notifications.
                if (comparePolicy.EnableExternalSenderAdminNotifications)
                {
                    if (!string.Equals(policy.ExternalSenderAdminAddress ?? string.Empty, comparePolicy.ExternalSenderAdminAddress ?? string.Empty, StringComparison.InvariantCultureIgnoreCase))
                        return false;
                }

                // The custom sender address is checked only when custom notifications are on,
                // while CustomFromName was already compared unconditionally in the main condition.
                if (comparePolicy.CustomNotifications)
                {
                    if (!string.Equals(policy.CustomFromAddress ?? string.Empty, comparePolicy.CustomFromAddress ?? string.Empty, StringComparison.InvariantCultureIgnoreCase))
                        return false;
                }

                // Reached only after the main condition and all three conditional address checks
                // have passed.
                return true;
            }

            // Any mismatch in the main condition lands here, whatever the address fields hold.
            return false;
        }

        /// <summary>
        /// Expected anti-phish policy for the "_DefaultSettings" check. Mailbox intelligence, spoof
        /// intelligence, unauthenticated-sender marking and the via tag are on. Impersonation
        /// protection is disabled, every safety tip is off, and PhishThresholdLevel is 1. Its name
        /// differs from the "Default" name the malware and content filter builders use, and
        /// CompareAntiPhishPolicy checks it, so a tenant anti-phish policy must carry this exact
        /// name, ignoring case.
        /// </summary>
        public static ExchangeOnlineAntiPhishPolicy BuildAntiPhishPolicy_DefaultSettings()
        {
            // Recipient, target and exclusion lists are null here, and CompareArrayValues treats
            // them as equal to empty arrays, so a tenant policy with empty lists also matches.
            return new ExchangeOnlineAntiPhishPolicy
            {
                Name = "Office365 AntiPhish Default",
                Description = "",

                AuthenticationFailAction = ExchangeOnlineAntiPhishPolicyAuthenticationFailActionEnum.MoveToJmf,
                DmarcQuarantineAction = ExchangeOnlineAntiPhishPolicyDmarcQuarantineActionEnum.Quarantine,
                DmarcRejectAction = ExchangeOnlineAntiPhishPolicyDmarcRejectActionEnum.MoveToJmf,
                EnableFirstContactSafetyTips = false,
                EnableMailboxIntelligence = true,
                EnableMailboxIntelligenceProtection = false,
                EnableOrganizationDomainsProtection = false,
                EnableSimilarDomainsSafetyTips = false,
                EnableSimilarUsersSafetyTips = false,
                EnableSpoofIntelligence = true,
                EnableTargetedDomainsProtection = false,
                EnableTargetedUserProtection = false,
                EnableUnauthenticatedSender = true,
                EnableUnusualCharactersSafetyTips = false,
                EnableViaTag = true,
                ExcludedDomains = null,
                ExcludedSenders = null,
                HonorDmarcPolicy = false,
                ImpersonationProtectionState = ExchangeOnlineAntiPhishPolicyImpersonationProtectionStateEnum.Disabled,
                MailboxIntelligenceProtectionAction = ExchangeOnlineAntiPhishPolicyMailboxIntelligenceProtectionActionEnum.MoveToJmf,
                MailboxIntelligenceProtectionActionRecipients = null,
                MailboxIntelligenceQuarantineTag = AntiPhishPolicy_MailboxIntelligenceQuarantineTag,
                PhishThresholdLevel = 1,
                SpoofQuarantineTag = AntiPhishPolicy_SpoofQuarantineTag,
                TargetedDomainActionRecipients = null,
                TargetedDomainProtectionAction = ExchangeOnlineAntiPhishPolicyTargetedDomainProtectionActionEnum.MoveToJmf,
                TargetedDomainQuarantineTag = AntiPhishPolicy_TargetedDomainQuarantineTag,
                TargetedDomainsToProtect = null,
                TargetedUserActionRecipients = null,
                TargetedUserProtectionAction = ExchangeOnlineAntiPhishPolicyTargetedUserProtectionActionEnum.MoveToJmf,
                TargetedUserQuarantineTag = AntiPhishPolicy_TargetedUserQuarantineTag,
                TargetedUsersToProtect = null,

                IsDefault = true,
            };
        }

        /// <summary>
        /// Hardened fixed anti-phish policy, also the fallback for null settings. Compared with the
        /// "_DefaultSettings" profile it turns on organization domain protection, mailbox
        /// intelligence protection, first-contact, unusual-character and similar-domain safety
        /// tips, sets impersonation protection to automatic and raises PhishThresholdLevel to 2.
        /// Its mailbox intelligence and targeted domain actions are set to quarantine, while the
        /// targeted user action stays on the junk folder value.
        /// </summary>
        public static ExchangeOnlineAntiPhishPolicy BuildAntiPhishPolicy()
        {
            // Targeted domain and targeted user protection stay off with null target lists, yet
            // their actions and tags are still set. The compare method checks these fields whether
            // or not protection is on, so a tenant policy with a different action fails even while
            // that protection is disabled.
            return new ExchangeOnlineAntiPhishPolicy
            {
                Name = "Office365 AntiPhish Default",
                Description = "Controlled by CYNEDEX",

                // -------------------------------
                // Authentication Fail Behavior
                // -------------------------------
                AuthenticationFailAction = ExchangeOnlineAntiPhishPolicyAuthenticationFailActionEnum.MoveToJmf,

                // -------------------------------
                // DMARC Policy Actions
                // -------------------------------
                DmarcQuarantineAction = ExchangeOnlineAntiPhishPolicyDmarcQuarantineActionEnum.Quarantine,
                DmarcRejectAction = ExchangeOnlineAntiPhishPolicyDmarcRejectActionEnum.MoveToJmf,
                HonorDmarcPolicy = false,

                // -------------------------------
                // Protection Features
                // -------------------------------
                EnableOrganizationDomainsProtection = true,
                EnableMailboxIntelligence = true,
                EnableMailboxIntelligenceProtection = true,
                EnableSpoofIntelligence = true,
                EnableFirstContactSafetyTips = true,
                EnableViaTag = true,
                EnableUnauthenticatedSender = true,
                EnableUnusualCharactersSafetyTips = true,

                // -------------------------------
                // Targeted Domain Protection
                // -------------------------------
                EnableTargetedDomainsProtection = false,
                TargetedDomainsToProtect = null,
                TargetedDomainProtectionAction = ExchangeOnlineAntiPhishPolicyTargetedDomainProtectionActionEnum.Quarantine, // <- 3
                TargetedDomainQuarantineTag = AntiPhishPolicy_TargetedDomainQuarantineTag,
                TargetedDomainActionRecipients = null,

                // -------------------------------
                // Targeted User Protection
                // -------------------------------
                EnableTargetedUserProtection = false,
                TargetedUsersToProtect = null,
                TargetedUserProtectionAction = ExchangeOnlineAntiPhishPolicyTargetedUserProtectionActionEnum.MoveToJmf, // <- 3 for Quarantine
                TargetedUserQuarantineTag = AntiPhishPolicy_TargetedUserQuarantineTag,
                TargetedUserActionRecipients = null,

                // -------------------------------
                // Mailbox Intelligence Protection
                // -------------------------------
                MailboxIntelligenceProtectionAction = ExchangeOnlineAntiPhishPolicyMailboxIntelligenceProtectionActionEnum.Quarantine, // <- 3
                MailboxIntelligenceQuarantineTag = AntiPhishPolicy_MailboxIntelligenceQuarantineTag,
                MailboxIntelligenceProtectionActionRecipients = null,

                // -------------------------------
                // Safety Tips
                // -------------------------------
                EnableSimilarDomainsSafetyTips = true,
                EnableSimilarUsersSafetyTips = false,

                // -------------------------------
                // Impersonation (User Protection)
                // -------------------------------
                ImpersonationProtectionState = ExchangeOnlineAntiPhishPolicyImpersonationProtectionStateEnum.Automatic,

                // -------------------------------
                // Sensitivity Thresholds
                // -------------------------------
                PhishThresholdLevel = 2,
                SpoofQuarantineTag = AntiPhishPolicy_SpoofQuarantineTag,

                // -------------------------------
                // Exclusions
                // -------------------------------
                ExcludedDomains = null,
                ExcludedSenders = null,
                IsDefault = true
            };
        }

        /// <summary>
        /// Maps every anti-phish field from the settings one to one, under the fixed name and
        /// description. Quarantine tags are copied as given; a null or blank tag compares equal to
        /// an empty one, but not to the tag constants used by the fixed builders. The three
        /// action-recipient lists pass through SplitRecipients, which trims entries and yields null
        /// when nothing remains. Exclusion and target lists are copied as given.
        /// </summary>
        public static ExchangeOnlineAntiPhishPolicy BuildAntiPhishPolicy(Microsoft365SecurityAntiPhishPolicy policySettings)
        {
            // Null settings fall back to the hardened profile, so ValidateAntiPhishPolicy with
            // null settings checks against it.
            if (policySettings == null)
                return BuildAntiPhishPolicy();



            // PhishThresholdLevel and the enum actions are copied without a range check, so
            // whatever the settings hold becomes the expected value and must match the tenant
            // exactly.
            return new ExchangeOnlineAntiPhishPolicy
            {
                Name = "Office365 AntiPhish Default",
                Description = "Controlled by CYNEDEX",

                // Policy settings
                AuthenticationFailAction = policySettings.AuthenticationFailAction,
                DmarcQuarantineAction = policySettings.DmarcQuarantineAction,
                DmarcRejectAction = policySettings.DmarcRejectAction,
                EnableFirstContactSafetyTips = policySettings.EnableFirstContactSafetyTips,
                EnableMailboxIntelligence = policySettings.EnableMailboxIntelligence,
                EnableMailboxIntelligenceProtection = policySettings.EnableMailboxIntelligenceProtection,
                EnableOrganizationDomainsProtection = policySettings.EnableOrganizationDomainsProtection,
                EnableSimilarDomainsSafetyTips = policySettings.EnableSimilarDomainsSafetyTips,
                EnableSimilarUsersSafetyTips = policySettings.EnableSimilarUsersSafetyTips,
                EnableSpoofIntelligence = policySettings.EnableSpoofIntelligence,
                EnableTargetedDomainsProtection = policySettings.EnableTargetedDomainsProtection,
                EnableTargetedUserProtection = policySettings.EnableTargetedUserProtection,
                EnableUnauthenticatedSender = policySettings.EnableUnauthenticatedSender,
                EnableUnusualCharactersSafetyTips = policySettings.EnableUnusualCharactersSafetyTips,
                EnableViaTag = policySettings.EnableViaTag,
                ExcludedDomains = policySettings.ExcludedDomains,
                ExcludedSenders = policySettings.ExcludedSenders,
                HonorDmarcPolicy = policySettings.HonorDmarcPolicy,
                ImpersonationProtectionState = policySettings.ImpersonationProtectionState,
                MailboxIntelligenceProtectionAction = policySettings.MailboxIntelligenceProtectionAction,
                MailboxIntelligenceProtectionActionRecipients = SplitRecipients(policySettings.MailboxIntelligenceProtectionActionRecipients),
                MailboxIntelligenceQuarantineTag = policySettings.MailboxIntelligenceQuarantineTag,
                PhishThresholdLevel = policySettings.PhishThresholdLevel,
                SpoofQuarantineTag = policySettings.SpoofQuarantineTag,
                TargetedDomainActionRecipients = SplitRecipients(policySettings.TargetedDomainActionRecipients),
                TargetedDomainProtectionAction = policySettings.TargetedDomainProtectionAction,
                TargetedDomainQuarantineTag = policySettings.TargetedDomainQuarantineTag,
                TargetedDomainsToProtect = policySettings.TargetedDomainsToProtect,
                TargetedUserActionRecipients = SplitRecipients(policySettings.TargetedUserActionRecipients),
                TargetedUserProtectionAction = policySettings.TargetedUserProtectionAction,
                TargetedUserQuarantineTag = policySettings.TargetedUserQuarantineTag,
                TargetedUsersToProtect = policySettings.TargetedUsersToProtect,
                IsDefault = true
            };
        }

        /// <summary>
        /// Turns a separator-delimited recipient string into an array of trimmed, non-empty
        /// entries. Null, empty or whitespace-only input gives null.
        /// </summary>
        private static string[]? SplitRecipients(string? value)
        {
            // Input made only of separators, such as ",;", is not whitespace, so it passes here
            // and ends as an empty array rather than null. CompareArrayValues treats the two
            // alike.
            if (string.IsNullOrWhiteSpace(value))
                return null;

            return value
                .Split([',', ';'], StringSplitOptions.RemoveEmptyEntries)
                .Select(s => s.Trim())
                .Where(s => !string.IsNullOrEmpty(s))
                .ToArray();
        }

        // The anti-phish settings already hold their recipients as a list: the same trimming and null-for-empty rule.
        private static string[]? SplitRecipients(string[]? values) => values == null ? null : SplitRecipients(string.Join(",", values));

        /// <summary>
        /// Builds the expected anti-phish policy from the settings, falling back to the hardened
        /// profile when they are null, and returns whether every compared field of the tenant
        /// policy matches it.
        /// </summary>
        public static bool ValidateAntiPhishPolicy(ExchangeOnlineAntiPhishPolicy policy, Microsoft365SecurityAntiPhishPolicy policySettings)
        {
            var comparePolicy = BuildAntiPhishPolicy(policySettings);
            return CompareAntiPhishPolicy(policy, comparePolicy);
        }

        /// <summary>
        /// Checks the tenant anti-phish policy against the "_DefaultSettings" profile.
        /// </summary>
        public static bool ValidateAntiPhishPolicy_DefaultSettings(ExchangeOnlineAntiPhishPolicy policy)
        {
            var comparePolicy = BuildAntiPhishPolicy_DefaultSettings();
            return CompareAntiPhishPolicy(policy, comparePolicy);
        }

        /// <summary>
        /// Unlike CompareMalwareFilterPolicy there are no conditional checks: every listed field
        /// must match in one conjunction, including recipient lists and tags of protections that
        /// are turned off. Both arguments are dereferenced and must not be null. Enum values and
        /// the threshold must be equal, strings ignore case with null as empty, and arrays go
        /// through CompareArrayValues.
        /// </summary>
        private static bool CompareAntiPhishPolicy(ExchangeOnlineAntiPhishPolicy policy, ExchangeOnlineAntiPhishPolicy comparePolicy)
        {
            // Example: a tenant policy whose ExcludedDomains is empty while the expected one is
            // null passes this part, because CompareArrayValues treats both as empty. A tenant
            // policy with TargetedUsersToProtect holding one entry fails against either fixed
            // profile, since both expect no entries.
            if (string.Equals(policy.Name, comparePolicy.Name, StringComparison.InvariantCultureIgnoreCase) &&
                string.Equals(policy.Description ?? string.Empty, comparePolicy.Description ?? string.Empty, StringComparison.InvariantCultureIgnoreCase) &&
                policy.AuthenticationFailAction == comparePolicy.AuthenticationFailAction && // <- ExchangeOnlineAntiPhishPolicyAuthenticationFailActionEnum.MoveToJmf
                policy.DmarcQuarantineAction == comparePolicy.DmarcQuarantineAction && // <- ExchangeOnlineAntiPhishPolicyDmarcQuarantineActionEnum.Quarantine
                policy.DmarcRejectAction == comparePolicy.DmarcRejectAction && // <- ExchangeOnlineAntiPhishPolicyDmarcRejectActionEnum.MoveToJmf
                policy.EnableFirstContactSafetyTips == comparePolicy.EnableFirstContactSafetyTips &&
                policy.EnableMailboxIntelligence == comparePolicy.EnableMailboxIntelligence &&
                policy.EnableMailboxIntelligenceProtection == comparePolicy.EnableMailboxIntelligenceProtection &&
                policy.EnableOrganizationDomainsProtection == comparePolicy.EnableOrganizationDomainsProtection &&
                policy.EnableSimilarDomainsSafetyTips == comparePolicy.EnableSimilarDomainsSafetyTips &&
                policy.EnableSimilarUsersSafetyTips == comparePolicy.EnableSimilarUsersSafetyTips &&
                policy.EnableSpoofIntelligence == comparePolicy.EnableSpoofIntelligence &&
                policy.EnableTargetedDomainsProtection == comparePolicy.EnableTargetedDomainsProtection &&
                policy.EnableTargetedUserProtection == comparePolicy.EnableTargetedUserProtection &&
                policy.EnableUnauthenticatedSender == comparePolicy.EnableUnauthenticatedSender &&
                policy.EnableUnusualCharactersSafetyTips == comparePolicy.EnableUnusualCharactersSafetyTips &&
                policy.EnableViaTag == comparePolicy.EnableViaTag &&
                CompareArrayValues(policy.ExcludedDomains, comparePolicy.ExcludedDomains) &&
                CompareArrayValues(policy.ExcludedSenders, comparePolicy.ExcludedSenders) &&
                policy.HonorDmarcPolicy == comparePolicy.HonorDmarcPolicy &&
                policy.ImpersonationProtectionState == comparePolicy.ImpersonationProtectionState &&
                policy.MailboxIntelligenceProtectionAction == comparePolicy.MailboxIntelligenceProtectionAction &&
                CompareArrayValues(policy.MailboxIntelligenceProtectionActionRecipients, comparePolicy.MailboxIntelligenceProtectionActionRecipients) &&
                string.Equals(policy.MailboxIntelligenceQuarantineTag ?? string.Empty, comparePolicy.MailboxIntelligenceQuarantineTag ?? string.Empty, StringComparison.InvariantCultureIgnoreCase) &&
                policy.PhishThresholdLevel == comparePolicy.PhishThresholdLevel &&
                string.Equals(policy.SpoofQuarantineTag ?? string.Empty, comparePolicy.SpoofQuarantineTag ?? string.Empty, StringComparison.InvariantCultureIgnoreCase) &&
                CompareArrayValues(policy.TargetedDomainActionRecipients, comparePolicy.TargetedDomainActionRecipients) &&
                policy.TargetedDomainProtectionAction == comparePolicy.TargetedDomainProtectionAction &&
                string.Equals(policy.TargetedDomainQuarantineTag ?? string.Empty, comparePolicy.TargetedDomainQuarantineTag ?? string.Empty, StringComparison.InvariantCultureIgnoreCase) &&
                CompareArrayValues(policy.TargetedDomainsToProtect, comparePolicy.TargetedDomainsToProtect) &&
                CompareArrayValues(policy.TargetedUserActionRecipients, comparePolicy.TargetedUserActionRecipients) &&
                policy.TargetedUserProtectionAction == comparePolicy.TargetedUserProtectionAction &&
                string.Equals(policy.TargetedUserQuarantineTag ?? string.Empty, comparePolicy.TargetedUserQuarantineTag ?? string.Empty, StringComparison.InvariantCultureIgnoreCase) &&
                CompareArrayValues(policy.TargetedUsersToProtect, comparePolicy.TargetedUsersToProtect) &&
                policy.IsDefault == comparePolicy.IsDefault
                )
            {
                // Reached only when every field in the condition above matched.
                return true;
            }

            // Any single mismatch, from Name down to IsDefault, ends here.
            return false;
        }

        /// <summary>
        /// Expected content filter policy for the "_DefaultSettings" check. Spam, bulk,
        /// high-confidence spam and phish verdicts go to the junk folder while high-confidence
        /// phish is quarantined. BulkThreshold is 7, ZAP is on for spam and phish, and test mode is
        /// off. Every score-raising option is off, and of the mark-as-spam options only bulk mail
        /// is on. The description is empty and every sender, block and recipient list is null.
        /// </summary>
        public static ExchangeOnlineHostedContentFilterPolicy BuildHostedContentFilterPolicy_DefaultSettings()
        {
            // The name "Default" is the same as in the hardened content filter profile, so the
            // description decides which of the two validations a tenant policy can pass, as do the
            // options that differ between them.
            return new ExchangeOnlineHostedContentFilterPolicy
            {
                Name = "Default",
                Description = "",

                AddXHeaderValue = null,
                AllowedSenderDomains = null,
                AllowedSenders = null,
                BlockedSenderDomains = null,
                BlockedSenders = null,

                BulkQuarantineTag = HostedContentFilterPolicy_BulkQuarantineTag,
                BulkSpamAction = ExchangeOnlineHostedContentFilterPolicyBulkSpamActionEnum.MoveToJmf,
                BulkThreshold = 7,

                DownloadLink = false,
                EnableLanguageBlockList = false,
                EnableRegionBlockList = false,

                HighConfidencePhishAction = ExchangeOnlineHostedContentFilterPolicyHighConfidencePhishActionEnum.Quarantine,
                HighConfidencePhishQuarantineTag = HostedContentFilterPolicy_HighConfidencePhishQuarantineTag,
                HighConfidenceSpamAction = ExchangeOnlineHostedContentFilterPolicyHighConfidenceSpamActionEnum.MoveToJmf,
                HighConfidenceSpamQuarantineTag = HostedContentFilterPolicy_HighConfidenceSpamQuarantineTag,

                IncreaseScoreWithBizOrInfoUrls = ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum.Off,
                IncreaseScoreWithImageLinks = ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum.Off,
                IncreaseScoreWithNumericIps = ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum.Off,
                IncreaseScoreWithRedirectToOtherPort = ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum.Off,

                InlineSafetyTipsEnabled = true,
                LanguageBlockList = null,

                MarkAsSpamBulkMail = ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum.On,
                MarkAsSpamEmbedTagsInHtml = ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum.Off,
                MarkAsSpamEmptyMessages = ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum.Off,
                MarkAsSpamFormTagsInHtml = ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum.Off,
                MarkAsSpamFramesInHtml = ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum.Off,
                MarkAsSpamFromAddressAuthFail = ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum.Off,
                MarkAsSpamJavaScriptInHtml = ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum.Off,
                MarkAsSpamNdrBackscatter = ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum.Off,
                MarkAsSpamObjectTagsInHtml = ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum.Off,
                MarkAsSpamSensitiveWordList = ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum.Off,
                MarkAsSpamSpfRecordHardFail = ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum.Off,
                MarkAsSpamWebBugsInHtml = ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum.Off,

                ModifySubjectValue = null,
                PhishQuarantineTag = HostedContentFilterPolicy_PhishQuarantineTag,
                PhishSpamAction = ExchangeOnlineHostedContentFilterPolicyPhishSpamActionEnum.MoveToJmf,
                PhishZapEnabled = true,
                QuarantineRetentionPeriod = 15, //15 days

                RedirectToRecipients = null,
                RegionBlockList = null,

                SpamAction = ExchangeOnlineHostedContentFilterPolicySpamActionEnum.MoveToJmf,
                SpamQuarantineTag = HostedContentFilterPolicy_SpamQuarantineTag,
                SpamZapEnabled = true,

                TestModeAction = ExchangeOnlineHostedContentFilterTestModeActionEnum.TestMode_None,
                TestModeBccToRecipients = null,

                IsDefault = true
            };
        }

        /// <summary>
        /// Hardened fixed content filter policy, also used when settings are null. It keeps the
        /// verdict actions, tags, threshold and retention of the "_DefaultSettings" profile but
        /// turns on three of the four score-raising options, all but image links, plus the
        /// mark-as-spam checks for empty messages, sender authentication failure, JavaScript,
        /// backscatter, object tags and web bugs, and it uses a different test mode action.
        /// </summary>
        public static ExchangeOnlineHostedContentFilterPolicy BuildHostedContentFilterPolicy()
        {
            return new ExchangeOnlineHostedContentFilterPolicy
            {
                Name = "Default",
                Description = "Controlled by CYNEDEX",

                AddXHeaderValue = null,
                AllowedSenderDomains = null,
                AllowedSenders = null,
                BlockedSenderDomains = null,
                BlockedSenders = null,

                BulkQuarantineTag = HostedContentFilterPolicy_BulkQuarantineTag,
                BulkSpamAction = ExchangeOnlineHostedContentFilterPolicyBulkSpamActionEnum.MoveToJmf,
                BulkThreshold = 7,

                DownloadLink = false,
                EnableLanguageBlockList = false,
                EnableRegionBlockList = false,

                HighConfidencePhishAction = ExchangeOnlineHostedContentFilterPolicyHighConfidencePhishActionEnum.Quarantine,
                HighConfidencePhishQuarantineTag = HostedContentFilterPolicy_HighConfidencePhishQuarantineTag,
                HighConfidenceSpamAction = ExchangeOnlineHostedContentFilterPolicyHighConfidenceSpamActionEnum.MoveToJmf,
                HighConfidenceSpamQuarantineTag = HostedContentFilterPolicy_HighConfidenceSpamQuarantineTag,

                IncreaseScoreWithBizOrInfoUrls = ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum.On,
                IncreaseScoreWithImageLinks = ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum.Off,
                IncreaseScoreWithNumericIps = ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum.On,
                IncreaseScoreWithRedirectToOtherPort = ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum.On,

                InlineSafetyTipsEnabled = true,
                LanguageBlockList = null,

                MarkAsSpamBulkMail = ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum.On,
                MarkAsSpamEmbedTagsInHtml = ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum.Off,
                MarkAsSpamEmptyMessages = ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum.On,
                MarkAsSpamFormTagsInHtml = ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum.Off,
                MarkAsSpamFramesInHtml = ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum.Off,
                MarkAsSpamFromAddressAuthFail = ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum.On,
                MarkAsSpamJavaScriptInHtml = ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum.On,
                MarkAsSpamNdrBackscatter = ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum.On,
                MarkAsSpamObjectTagsInHtml = ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum.On,
                MarkAsSpamSensitiveWordList = ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum.Off,
                MarkAsSpamSpfRecordHardFail = ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum.Off,
                MarkAsSpamWebBugsInHtml = ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum.On,

                ModifySubjectValue = null,
                PhishQuarantineTag = HostedContentFilterPolicy_PhishQuarantineTag,
                PhishSpamAction = ExchangeOnlineHostedContentFilterPolicyPhishSpamActionEnum.MoveToJmf,
                PhishZapEnabled = true,
                QuarantineRetentionPeriod = 15, //15 days

                RedirectToRecipients = null,
                RegionBlockList = null,

                SpamAction = ExchangeOnlineHostedContentFilterPolicySpamActionEnum.MoveToJmf,
                SpamQuarantineTag = HostedContentFilterPolicy_SpamQuarantineTag,
                SpamZapEnabled = true,

                TestModeAction = ExchangeOnlineHostedContentFilterTestModeActionEnum.TestMode_BCCToRecipients,
                TestModeBccToRecipients = null,

                IsDefault = true
            };
        }


        /// <summary>
        /// Checks the tenant policy against the hardened content filter profile, just as the
        /// settings overload does when given null settings.
        /// </summary>
        public static bool ValidateHostedContentFilterPolicy(ExchangeOnlineHostedContentFilterPolicy policy)
        {
            var comparePolicy = BuildHostedContentFilterPolicy();
            return CompareHostedContentFilterPolicy(policy, comparePolicy);
        }

        /// <summary>
        /// Checks the tenant policy against the "_DefaultSettings" content filter profile.
        /// </summary>
        public static bool ValidateHostedContentFilterPolicy_DefaultSettings(ExchangeOnlineHostedContentFilterPolicy policy)
        {
            var comparePolicy = BuildHostedContentFilterPolicy_DefaultSettings();
            return CompareHostedContentFilterPolicy(policy, comparePolicy);
        }

        /// <summary>
        /// Maps caller settings onto a content filter policy under the fixed name and description.
        /// Header and subject values are trimmed, and blank ones become null. Redirect and test
        /// mode BCC recipients go through SplitRecipients. Language and region lists become null
        /// when empty, and DownloadLink is forced off whatever the settings say. Allowed and
        /// blocked sender lists, quarantine tags, threshold and retention period are copied as
        /// given.
        /// </summary>
        public static ExchangeOnlineHostedContentFilterPolicy BuildHostedContentFilterPolicy(Microsoft365SecurityAntiSpamPolicy policySettings)
        {
            // Null settings give the hardened profile, the same one
            // ValidateHostedContentFilterPolicy without settings compares against.
            if (policySettings == null)
                return BuildHostedContentFilterPolicy();

            // Example: an AddXHeaderValue of "  X-Spam  " becomes "X-Spam", which a tenant value
            // of "x-spam" matches because the comparison ignores case, while a tenant value still
            // holding the spaces does not. A language list of length zero becomes null, and a
            // tenant policy with an empty or null list matches it.
            return new ExchangeOnlineHostedContentFilterPolicy
            {
                Name = "Default",
                Description = "Controlled by CYNEDEX",

                // Policy settings
                AllowedSenders = policySettings.AllowedSenders,
                AllowedSenderDomains = policySettings.AllowedSenderDomains,
                BlockedSenders = policySettings.BlockedSenders,
                BlockedSenderDomains = policySettings.BlockedSenderDomains,
                BulkThreshold = policySettings.BulkThreshold,
                QuarantineRetentionPeriod = policySettings.QuarantineRetentionPeriod,
                SpamZapEnabled = policySettings.SpamZapEnabled,
                PhishZapEnabled = policySettings.PhishZapEnabled,
                InlineSafetyTipsEnabled = policySettings.InlineSafetyTipsEnabled,

                // Spam verdict actions
                SpamAction = policySettings.SpamAction,
                SpamQuarantineTag = policySettings.SpamQuarantineTag,
                HighConfidenceSpamAction = policySettings.HighConfidenceSpamAction,
                HighConfidenceSpamQuarantineTag = policySettings.HighConfidenceSpamQuarantineTag,
                PhishSpamAction = policySettings.PhishSpamAction,
                PhishQuarantineTag = policySettings.PhishQuarantineTag,
                HighConfidencePhishAction = policySettings.HighConfidencePhishAction,
                HighConfidencePhishQuarantineTag = policySettings.HighConfidencePhishQuarantineTag,
                BulkSpamAction = policySettings.BulkSpamAction,
                BulkQuarantineTag = policySettings.BulkQuarantineTag,

                // Test mode
                TestModeAction = policySettings.TestModeAction,

                // Spam filtering options
                IncreaseScoreWithBizOrInfoUrls = policySettings.IncreaseScoreWithBizOrInfoUrls,
                IncreaseScoreWithImageLinks = policySettings.IncreaseScoreWithImageLinks,
                IncreaseScoreWithNumericIps = policySettings.IncreaseScoreWithNumericIps,
                IncreaseScoreWithRedirectToOtherPort = policySettings.IncreaseScoreWithRedirectToOtherPort,
                MarkAsSpamBulkMail = policySettings.MarkAsSpamBulkMail,
                MarkAsSpamEmbedTagsInHtml = policySettings.MarkAsSpamEmbedTagsInHtml,
                MarkAsSpamEmptyMessages = policySettings.MarkAsSpamEmptyMessages,
                MarkAsSpamFormTagsInHtml = policySettings.MarkAsSpamFormTagsInHtml,
                MarkAsSpamFramesInHtml = policySettings.MarkAsSpamFramesInHtml,
                MarkAsSpamFromAddressAuthFail = policySettings.MarkAsSpamFromAddressAuthFail,
                MarkAsSpamJavaScriptInHtml = policySettings.MarkAsSpamJavaScriptInHtml,
                MarkAsSpamNdrBackscatter = policySettings.MarkAsSpamNdrBackscatter,
                MarkAsSpamObjectTagsInHtml = policySettings.MarkAsSpamObjectTagsInHtml,
                MarkAsSpamSensitiveWordList = policySettings.MarkAsSpamSensitiveWordList,
                MarkAsSpamSpfRecordHardFail = policySettings.MarkAsSpamSpfRecordHardFail,
                MarkAsSpamWebBugsInHtml = policySettings.MarkAsSpamWebBugsInHtml,

                // Header / subject modification
                AddXHeaderValue = string.IsNullOrWhiteSpace(policySettings.AddXHeaderValue)
                    ? null
                    : policySettings.AddXHeaderValue.Trim(),
                ModifySubjectValue = string.IsNullOrWhiteSpace(policySettings.ModifySubjectValue)
                    ? null
                    : policySettings.ModifySubjectValue.Trim(),
                RedirectToRecipients = SplitRecipients(policySettings.RedirectToRecipients),
                TestModeBccToRecipients = SplitRecipients(policySettings.TestModeBccToRecipients),

                // Language Block List
                EnableLanguageBlockList = policySettings.EnableLanguageBlockList,
                LanguageBlockList = policySettings.LanguageBlockList is { Length: > 0 }
                    ? policySettings.LanguageBlockList
                    : null,

                // Geographical Block List
                EnableRegionBlockList = policySettings.EnableRegionBlockList,
                RegionBlockList = policySettings.RegionBlockList is { Length: > 0 }
                    ? policySettings.RegionBlockList
                    : null,

                IsDefault = true,

                // Not settable at the policy level  (Microsoft recomends to Disable the Download link in Emails!) - https://learn.microsoft.com/en-us/answers/questions/1072523/set-the-option-id-step-dlinkalter-in-microsoft-act
                DownloadLink = false,
            };
        }

        /// <summary>
        /// Builds the expected content filter policy from the settings, or from the hardened
        /// profile when they are null, and returns whether the tenant policy matches it field by
        /// field.
        /// </summary>
        public static bool ValidateHostedContentFilterPolicy(ExchangeOnlineHostedContentFilterPolicy policy, Microsoft365SecurityAntiSpamPolicy policySettings)
        {
            var comparePolicy = BuildHostedContentFilterPolicy(policySettings);
            return CompareHostedContentFilterPolicy(policy, comparePolicy);
        }

        /// <summary>
        /// Checks every field listed below in one conjunction, with no fields skipped depending on
        /// enable flags, so block lists and recipients count even when their feature is off.
        /// DownloadLink is compared and every builder here sets it off, so a tenant policy with it
        /// on never validates. Both arguments are dereferenced and must not be null.
        /// </summary>
        private static bool CompareHostedContentFilterPolicy(ExchangeOnlineHostedContentFilterPolicy policy, ExchangeOnlineHostedContentFilterPolicy comparePolicy)
        {
            // Name is compared without the null-to-empty step, while the header, subject and tag
            // strings treat null and empty alike and ignore case. Sender lists, block lists and
            // recipient lists ignore order and case through CompareArrayValues.
            if (string.Equals(policy.Name, comparePolicy.Name, StringComparison.InvariantCultureIgnoreCase) &&
                string.Equals(policy.Description ?? string.Empty, comparePolicy.Description ?? string.Empty, StringComparison.InvariantCultureIgnoreCase) &&
                string.Equals(policy.AddXHeaderValue ?? string.Empty, comparePolicy.AddXHeaderValue ?? string.Empty, StringComparison.InvariantCultureIgnoreCase) &&
                CompareArrayValues(policy.AllowedSenderDomains, comparePolicy.AllowedSenderDomains) &&
                CompareArrayValues(policy.AllowedSenders, comparePolicy.AllowedSenders) &&
                CompareArrayValues(policy.BlockedSenderDomains, comparePolicy.BlockedSenderDomains) &&
                CompareArrayValues(policy.BlockedSenders, comparePolicy.BlockedSenders) &&
                string.Equals(policy.BulkQuarantineTag ?? string.Empty, comparePolicy.BulkQuarantineTag ?? string.Empty, StringComparison.InvariantCultureIgnoreCase) &&
                policy.BulkSpamAction == comparePolicy.BulkSpamAction &&
                policy.BulkThreshold == comparePolicy.BulkThreshold &&
                policy.DownloadLink == comparePolicy.DownloadLink &&
                policy.EnableLanguageBlockList == comparePolicy.EnableLanguageBlockList &&
                policy.EnableRegionBlockList == comparePolicy.EnableRegionBlockList &&
                policy.HighConfidencePhishAction == comparePolicy.HighConfidencePhishAction &&
                string.Equals(policy.HighConfidencePhishQuarantineTag ?? string.Empty, comparePolicy.HighConfidencePhishQuarantineTag ?? string.Empty, StringComparison.InvariantCultureIgnoreCase) &&
                policy.HighConfidenceSpamAction == comparePolicy.HighConfidenceSpamAction &&
                string.Equals(policy.HighConfidenceSpamQuarantineTag ?? string.Empty, comparePolicy.HighConfidenceSpamQuarantineTag ?? string.Empty, StringComparison.InvariantCultureIgnoreCase) &&
                policy.IncreaseScoreWithBizOrInfoUrls == comparePolicy.IncreaseScoreWithBizOrInfoUrls &&
                policy.IncreaseScoreWithImageLinks == comparePolicy.IncreaseScoreWithImageLinks &&
                policy.IncreaseScoreWithNumericIps == comparePolicy.IncreaseScoreWithNumericIps &&
                policy.IncreaseScoreWithRedirectToOtherPort == comparePolicy.IncreaseScoreWithRedirectToOtherPort &&
                policy.InlineSafetyTipsEnabled == comparePolicy.InlineSafetyTipsEnabled &&
                CompareArrayValues(policy.LanguageBlockList, comparePolicy.LanguageBlockList) &&
                policy.MarkAsSpamBulkMail == comparePolicy.MarkAsSpamBulkMail &&
                policy.MarkAsSpamEmbedTagsInHtml == comparePolicy.MarkAsSpamEmbedTagsInHtml &&
                policy.MarkAsSpamEmptyMessages == comparePolicy.MarkAsSpamEmptyMessages &&
                policy.MarkAsSpamFormTagsInHtml == comparePolicy.MarkAsSpamFormTagsInHtml &&
                policy.MarkAsSpamFramesInHtml == comparePolicy.MarkAsSpamFramesInHtml &&
                policy.MarkAsSpamFromAddressAuthFail == comparePolicy.MarkAsSpamFromAddressAuthFail &&
                policy.MarkAsSpamJavaScriptInHtml == comparePolicy.MarkAsSpamJavaScriptInHtml &&
                policy.MarkAsSpamNdrBackscatter == comparePolicy.MarkAsSpamNdrBackscatter &&
                policy.MarkAsSpamObjectTagsInHtml == comparePolicy.MarkAsSpamObjectTagsInHtml &&
                policy.MarkAsSpamSensitiveWordList == comparePolicy.MarkAsSpamSensitiveWordList &&
                policy.MarkAsSpamSpfRecordHardFail == comparePolicy.MarkAsSpamSpfRecordHardFail &&
                policy.MarkAsSpamWebBugsInHtml == comparePolicy.MarkAsSpamWebBugsInHtml &&
                string.Equals(policy.ModifySubjectValue ?? string.Empty, comparePolicy.ModifySubjectValue ?? string.Empty, StringComparison.InvariantCultureIgnoreCase) &&
                string.Equals(policy.PhishQuarantineTag ?? string.Empty, comparePolicy.PhishQuarantineTag ?? string.Empty, StringComparison.InvariantCultureIgnoreCase) &&
                policy.PhishSpamAction == comparePolicy.PhishSpamAction &&
                policy.PhishZapEnabled == comparePolicy.PhishZapEnabled &&
                policy.QuarantineRetentionPeriod == comparePolicy.QuarantineRetentionPeriod &&
                CompareArrayValues(policy.RedirectToRecipients, comparePolicy.RedirectToRecipients) &&
                CompareArrayValues(policy.RegionBlockList, comparePolicy.RegionBlockList) &&
                policy.SpamAction == comparePolicy.SpamAction &&
                string.Equals(policy.SpamQuarantineTag ?? string.Empty, comparePolicy.SpamQuarantineTag ?? string.Empty, StringComparison.InvariantCultureIgnoreCase) &&
                policy.SpamZapEnabled == comparePolicy.SpamZapEnabled &&
                policy.TestModeAction == comparePolicy.TestModeAction &&
                CompareArrayValues(policy.TestModeBccToRecipients, comparePolicy.TestModeBccToRecipients) &&
                policy.IsDefault == comparePolicy.IsDefault
                )
            {
                // Reached only when every field in the condition matched.
                return true;
            }

            // The first mismatching field short-circuits the condition and ends here.
            return false;
        }

        /// <summary>
        /// Order-independent, case-insensitive equality for two string arrays in which null stands
        /// for an empty list. Example: ["exe", "DLL"] and ["dll", "EXE"] have equal length, both
        /// sort with the d entry first, and the pairs match ignoring case, so the result is true.
        /// Duplicates count: ["a", "a"] against ["a", "b"] has equal length but differs after
        /// sorting, so the result is false.
        /// </summary>
        private static bool CompareArrayValues(string[]? array, string[]? arrayCompare)
        {
            // Both null counts as a match before any conversion.
            if (array == null && arrayCompare == null)
            {
                return true;
            }

            // From here on a single null side is treated as an empty array, so null against [] is
            // true, while null against ["x"] fails the length check below.
            if (array == null)
            {
                array = Array.Empty<string>();
            }
            if (arrayCompare == null)
            {
                arrayCompare = Array.Empty<string>();
            }

            // Different lengths end the comparison early with false, and with equal lengths the
            // comparison is exact, so ["a"] never matches ["a", "a"].
            if (array.Length == arrayCompare.Length)
            {
                // Sorts both arrays and compares them pair by pair ignoring case, so the order in
                // which the service returns entries doesn't matter. The inputs are left unchanged,
                // since OrderBy yields new sequences.
                return array.OrderBy(x => x).SequenceEqual(arrayCompare.OrderBy(x => x), StringComparer.InvariantCultureIgnoreCase);
            }

            // Reached only when the two lengths differ.
            return false;
        }
    }
}
