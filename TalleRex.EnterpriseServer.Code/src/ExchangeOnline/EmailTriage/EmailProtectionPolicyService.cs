/*
 * Reads a tenant's email protection configuration for a service desk view and turns it into result
 * objects. GetAntiSpamPolicies first checks whether the organization is a read-only tenant and, if
 * so, returns a result marked unavailable without reading anything. Otherwise it reads five policy
 * kinds one after another through the Exchange Online controller. Each read goes through Read, so
 * a failure is logged as a warning and added as a note on the result instead of stopping the
 * remaining reads. Each kind is mapped by its own ToInfo overload, and the quarantine overload
 * also decodes the recipient permission bits into flags and a plain-language summary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.EmailTriage;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.ExchangeOnlineServices.EmailTriage;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.ExchangeOnline.EmailTriage
{
    /// <summary>
    /// Lets a service desk technician look at a tenant's email protection policies: the anti-spam, anti-phishing, Safe Links and anti-malware policies,
    /// and what the quarantine policies let a recipient do with their own quarantined messages.
    /// </summary>
    /// <remarks>
    /// Only the tenant configuration is read; nothing is changed here.
    /// </remarks>
    public sealed class EmailProtectionPolicyService : IEmailProtectionPolicyService
    {
        // The permission bits the quarantine policies' EndUserQuarantinePermissions value is assembled from.
        private const int PermissionViewHeader = 0x80;
        private const int PermissionAllowSender = 0x20;
        private const int PermissionBlockSender = 0x10;
        private const int PermissionRequestRelease = 0x08;
        private const int PermissionRelease = 0x04;
        private const int PermissionPreview = 0x02;
        private const int PermissionDelete = 0x01;

        /// <summary>
        /// Used only after the read-only check has passed, so a read-only tenant never gets its
        /// Exchange Online controller requested.
        /// </summary>
        private readonly Defer<IExchangeOnlineController> _exchangeOnlineController;
        private readonly Defer<IOrganizationController> _organizationController;
        /// <summary>
        /// Used both by the read-only guard and by Read to write warnings for sections that failed.
        /// </summary>
        private readonly ITaskManager _taskManager;

        public EmailProtectionPolicyService(Defer<IExchangeOnlineController> exchangeOnlineController, Defer<IOrganizationController> organizationController, ITaskManager taskManager)
        {
            this._exchangeOnlineController = exchangeOnlineController;
            this._organizationController = organizationController;
            this._taskManager = taskManager;
        }

        /// <inheritdoc/>
        public AntiSpamPoliciesResult GetAntiSpamPolicies(int orgItemId)
        {
            // The result is created before the guard, so even an early return carries the
            // organization id the caller asked about.
            var result = new AntiSpamPoliciesResult
            {
                OrgItemId = orgItemId
            };

            // A read-only tenant gets Available set to false and a Reason, and all five policy
            // lists are left as the result object initialises them.
            if (ReadOnlyTenantGuard.IsReadOnlyTenant(this._organizationController.Value, this._taskManager, orgItemId, "Exchange Online email protection policies"))
            {
                result.Available = false;
                result.Reason = "Not available on a read-only tenant: its Microsoft 365 application has no Exchange Online access.";
                return result;
            }

            IExchangeOnlineController controller = this._exchangeOnlineController.Value;

            // Each lambda assigns its list only after the controller call and the mapping both
            // succeed, so a section that throws keeps the result's initial value for that list. A
            // null reply from the controller becomes an empty list rather than a failure.
            Read(result, "spam filter policies", () => result.SpamFilterPolicies =
                (controller.GetHostedContentFilterPolicies(orgItemId, null, true) ?? Array.Empty<ExchangeOnlineHostedContentFilterPolicy>()).Select(ToInfo).ToList());

            Read(result, "anti-phishing policies", () => result.AntiPhishPolicies =
                (controller.GetAntiPhishPolicies(orgItemId, null, true) ?? Array.Empty<ExchangeOnlineAntiPhishPolicy>()).Select(ToInfo).ToList());

            Read(result, "Safe Links policies (Defender for Office 365)", () => result.SafeLinksPolicies =
                (controller.GetSafeLinksPolicies(orgItemId, null, true) ?? Array.Empty<ExchangeOnlineSafeLinksPolicy>()).Select(ToInfo).ToList());

            Read(result, "anti-malware policies", () => result.MalwareFilterPolicies =
                (controller.GetMalwareFilterPolicies(orgItemId, null, true) ?? Array.Empty<ExchangeOnlineMalwareFilterPolicy>()).Select(ToInfo).ToList());

            // Unlike the other four controller calls, the quarantine call takes only the
            // organization id.
            Read(result, "quarantine policies", () => result.QuarantinePolicies =
                (controller.GetQuarantinePolicies(orgItemId) ?? Array.Empty<ExchangeOnlineQuarantinePolicy>()).Select(ToInfo).ToList());

            // The hint about matching a quarantined message to its policy is added only when at
            // least one quarantine policy came back. Without one there is nothing to look up
            // RecipientMayRelease on.
            if (result.QuarantinePolicies.Count > 0)
                result.Notes.Add("A quarantined message points at its quarantine policy by name (the QuarantinePolicyName of the quarantine search); " +
                    "RecipientMayRelease on that policy says whether the recipient can release it without an administrator.");

            return result;
        }

        /// <summary>
        /// Catches every exception from one section, so one failing read cannot stop the others or
        /// the method's return. The full exception goes to the task log, while the note on the
        /// result gets the text EmailTriageRules.PublicMessage builds from it with a limit argument
        /// of 200. The 'what' text is placed into both messages, so it should read as a plural noun
        /// phrase.
        /// </summary>
        private void Read(AntiSpamPoliciesResult result, string what, Action read)
        {
            try
            {
                read();
            }
            catch (Exception ex)
            {
                this._taskManager.WriteWarning(ex, $"Email protection policies: {what} could not be read for organization {result.OrgItemId}");
                result.Notes.Add($"The {what} could not be read: {EmailTriageRules.PublicMessage(ex, 200)}");
            }
        }

        /// <summary>
        /// Enum-like actions are turned into strings, with a null value staying null rather than
        /// becoming text. Sender and domain lists that come back null become empty arrays, so
        /// consumers can enumerate them without null checks.
        /// </summary>
        private static SpamFilterPolicyInfo ToInfo(ExchangeOnlineHostedContentFilterPolicy p)
            => new()
            {
                Name = p.Name,
                IsDefault = p.IsDefault,
                BulkThreshold = p.BulkThreshold,
                SpamAction = p.SpamAction?.ToString(),
                HighConfidenceSpamAction = p.HighConfidenceSpamAction?.ToString(),
                PhishSpamAction = p.PhishSpamAction?.ToString(),
                HighConfidencePhishAction = p.HighConfidencePhishAction?.ToString(),
                BulkSpamAction = p.BulkSpamAction?.ToString(),
                SpamZapEnabled = p.SpamZapEnabled,
                PhishZapEnabled = p.PhishZapEnabled,
                QuarantineRetentionPeriodDays = p.QuarantineRetentionPeriod,
                AllowedSenders = p.AllowedSenders ?? Array.Empty<string>(),
                AllowedSenderDomains = p.AllowedSenderDomains ?? Array.Empty<string>(),
                BlockedSenders = p.BlockedSenders ?? Array.Empty<string>(),
                BlockedSenderDomains = p.BlockedSenderDomains ?? Array.Empty<string>(),
                SpamQuarantineTag = p.SpamQuarantineTag,
                HighConfidenceSpamQuarantineTag = p.HighConfidenceSpamQuarantineTag,
                PhishQuarantineTag = p.PhishQuarantineTag,
                HighConfidencePhishQuarantineTag = p.HighConfidencePhishQuarantineTag,
                BulkQuarantineTag = p.BulkQuarantineTag
            };

        /// <summary>
        /// Same mapping rules as the spam filter overload: a null action stays null, and a null
        /// sender or domain list becomes an empty array.
        /// </summary>
        private static AntiPhishPolicyInfo ToInfo(ExchangeOnlineAntiPhishPolicy p)
            => new()
            {
                Name = p.Name,
                IsDefault = p.IsDefault,
                PhishThresholdLevel = p.PhishThresholdLevel,
                EnableSpoofIntelligence = p.EnableSpoofIntelligence,
                AuthenticationFailAction = p.AuthenticationFailAction?.ToString(),
                HonorDmarcPolicy = p.HonorDmarcPolicy,
                EnableMailboxIntelligence = p.EnableMailboxIntelligence,
                EnableMailboxIntelligenceProtection = p.EnableMailboxIntelligenceProtection,
                ImpersonationProtectionState = p.ImpersonationProtectionState?.ToString(),
                EnableTargetedUserProtection = p.EnableTargetedUserProtection,
                TargetedUsersToProtect = p.TargetedUsersToProtect ?? Array.Empty<string>(),
                TargetedUserProtectionAction = p.TargetedUserProtectionAction?.ToString(),
                EnableTargetedDomainsProtection = p.EnableTargetedDomainsProtection,
                TargetedDomainsToProtect = p.TargetedDomainsToProtect ?? Array.Empty<string>(),
                TargetedDomainProtectionAction = p.TargetedDomainProtectionAction?.ToString(),
                EnableOrganizationDomainsProtection = p.EnableOrganizationDomainsProtection,
                ExcludedSenders = p.ExcludedSenders ?? Array.Empty<string>(),
                ExcludedDomains = p.ExcludedDomains ?? Array.Empty<string>()
            };

        /// <summary>
        /// Safe Links policies are mapped without an IsDefault value, and only DoNotRewriteUrls
        /// needs a null guard.
        /// </summary>
        private static SafeLinksPolicyInfo ToInfo(ExchangeOnlineSafeLinksPolicy p)
            => new()
            {
                Name = p.Name,
                EnableSafeLinksForEmail = p.EnableSafeLinksForEmail,
                EnableSafeLinksForOffice = p.EnableSafeLinksForOffice,
                EnableSafeLinksForTeams = p.EnableSafeLinksForTeams,
                ScanUrls = p.ScanUrls,
                DeliverMessageAfterScan = p.DeliverMessageAfterScan,
                EnableForInternalSenders = p.EnableForInternalSenders,
                TrackClicks = p.TrackClicks,
                AllowClickThrough = p.AllowClickThrough,
                DisableUrlRewrite = p.DisableUrlRewrite,
                DoNotRewriteUrls = p.DoNotRewriteUrls ?? Array.Empty<string>()
            };

        /// <summary>
        /// Only the number of filtered file types is kept, not the types themselves, and a null
        /// list counts as 0.
        /// </summary>
        private static MalwareFilterPolicyInfo ToInfo(ExchangeOnlineMalwareFilterPolicy p)
            => new()
            {
                Name = p.Name,
                IsDefault = p.IsDefault,
                EnableFileFilter = p.EnableFileFilter,
                FileTypeAction = p.FileTypeAction?.ToString(),
                FileTypeCount = p.FileTypes?.Length ?? 0,
                ZapEnabled = p.ZapEnabled,
                QuarantineTag = p.QuarantineTag
            };

        /// <summary>
        /// Internal rather than private, so other code in the assembly can build the same
        /// permission flags and summary from a quarantine policy.
        /// </summary>
        internal static QuarantinePolicyInfo ToInfo(ExchangeOnlineQuarantinePolicy p)
        {
            // PermissionsValue keeps the raw permission bits; the flags below are decoded from them.
            int? permissions = p.EndUserQuarantinePermissionsValue;

            var info = new QuarantinePolicyInfo
            {
                Name = p.Name,
                PolicyType = p.PolicyType,
                PermissionsValue = permissions,
                NotificationsEnabled = p.EsnEnabled
            };

            // With a value, each flag is set from one named bit. ViewHeader affects only the
            // summary and is not stored in a flag of its own. Bits without a named constant do not
            // affect any flag but stay visible in PermissionsValue.
            if (permissions.HasValue)
            {
                int value = permissions.Value;
                info.RecipientMayRelease = (value & PermissionRelease) != 0;
                info.RecipientMayRequestRelease = (value & PermissionRequestRelease) != 0;
                info.RecipientMayPreview = (value & PermissionPreview) != 0;
                info.RecipientMayDelete = (value & PermissionDelete) != 0;
                info.RecipientMayAllowSender = (value & PermissionAllowSender) != 0;
                info.RecipientMayBlockSender = (value & PermissionBlockSender) != 0;

                // The phrases are added in a fixed order, so the summary always lists actions in
                // the same sequence.
                var is_something = new List<string>();
                if (info.RecipientMayRelease)
                    is_something.Add("release the message themselves");
                if (info.RecipientMayRequestRelease)
                    is_something.Add("request its release from an administrator");
                if (info.RecipientMayPreview)
                    is_something.Add("preview it");
                if (info.RecipientMayDelete)
                    is_something.Add("delete it");
                if (info.RecipientMayAllowSender)
                    is_something.Add("allow the sender");
                if (info.RecipientMayBlockSender)
                    is_something.Add("block the sender");
                if ((value & PermissionViewHeader) != 0)
                    is_something.Add("view the header");

                // The ending depends on RecipientMayRelease. For example, a value of 0x0A has the
                // RequestRelease (0x08) and Preview (0x02) bits, giving "The recipient can request
                // its release from an administrator, preview it; only an administrator can release
                // it." A value of 0 gives the no-actions sentence.
                info.Summary = is_something.Count == 0
                    ? "The recipient has no actions on the message: only an administrator can release or delete it."
                    : "The recipient can " + string.Join(", ", is_something) + (info.RecipientMayRelease ? "." : "; only an administrator can release it.");
            }
            else if (string.Equals(p.PolicyType, "GlobalQuarantineTag", StringComparison.OrdinalIgnoreCase))
            {
                info.Summary = "The global quarantine policy: it sets the quarantine notifications, not what a recipient may do with a message.";
            }
            else
            {
                // When the permissions are missing, all Recipient flags stay at their defaults, so
                // the Summary is the only sign that they are unknown rather than denied.
                info.Summary = "Exchange Online did not return the permissions of this policy.";
            }

            return info;
        }
    }
}
