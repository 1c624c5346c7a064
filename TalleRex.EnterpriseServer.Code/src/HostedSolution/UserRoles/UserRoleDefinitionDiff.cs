/*
 * Reports how two UserRoleDefinition values differ, in two forms. Describe compares a before and
 * after version and returns text lines for a change log. Compare lines up a template against an
 * organization's copy and returns structured rows, which IsDifference can filter afterwards. Both
 * forms read boolean settings from the shared read-only Flags table. Both normalise text with
 * Clean (trim, null becomes empty) and compare case-insensitively. Compare works on the shapes
 * returned by UserRoleTemplateRules.ToTravelSafe and joins named sets through ByName.
 */
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles;
using TalleRex.Providers.Base.HostedSolution;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.UserRoles
{
    /// <summary>
    /// Human readable list of what differs between two template versions.
    /// </summary>
    public static class UserRoleDefinitionDiff
    {
        /// <summary>
        /// Each entry pairs a property name with a display label and a getter. Field becomes the
        /// row's Field and is checked against ExchangeOnlinePanelFields in Compare. Entry order
        /// sets the order of lines in Describe and of flag rows in Compare. A boolean setting added
        /// here shows up in both methods.
        /// </summary>
        private static readonly (string Field, string Label, Func<UserRoleDefinition, bool> Get)[] Flags =
        {
            (nameof(UserRoleDefinition.IsVip), "VIP", r => r.IsVip),
            (nameof(UserRoleDefinition.SendPasswordRequestToEmail), "Send password request by email", r => r.SendPasswordRequestToEmail),
            (nameof(UserRoleDefinition.SendPasswordRequestToMobile), "Send password request by text message", r => r.SendPasswordRequestToMobile),
            (nameof(UserRoleDefinition.PasswordNeverExpired), "Password never expires", r => r.PasswordNeverExpired),
            (nameof(UserRoleDefinition.UserMustChangePassword), "User must change password at next logon", r => r.UserMustChangePassword),
            (nameof(UserRoleDefinition.AutoRenewPassword), "Auto renew password", r => r.AutoRenewPassword),
            (nameof(UserRoleDefinition.SavePassword), "Save password in the password manager", r => r.SavePassword),
            (nameof(UserRoleDefinition.ExcludeFromInactivityReport), "Exclude from Inactivity Report", r => r.ExcludeFromInactivityReport),
            (nameof(UserRoleDefinition.ExcludeFromMailchimpSyncing), "Exclude from Mailchimp syncing", r => r.ExcludeFromMailchimpSyncing),
            (nameof(UserRoleDefinition.NewAzureAdUser), "Must be a Microsoft 365 (Entra ID) user", r => r.NewAzureAdUser),
            (nameof(UserRoleDefinition.ExcludeFromMfaCompliance), "Exclude from MFA compliance", r => r.ExcludeFromMfaCompliance),
            (nameof(UserRoleDefinition.ExcludeFromMailboxLogonBlocking), "Exclude from mailbox logon blocking", r => r.ExcludeFromMailboxLogonBlocking),
            (nameof(UserRoleDefinition.BlockLocalSignatures), "Block local signatures", r => r.BlockLocalSignatures)
        };

        /// <summary>
        /// Each helper appends a line only when its two values differ, so two equal definitions
        /// give an empty list. Lines come out in the fixed order of the calls below. Neither
        /// argument may be null, because both are dereferenced directly.
        /// </summary>
        public static List<string> Describe(UserRoleDefinition before, UserRoleDefinition after)
        {
            var lines = new List<string>();

            Text(lines, "Name", before.Name, after.Name);
            Text(lines, "Job Title", before.JobTitle, after.JobTitle);
            Text(lines, "Department", before.Department, after.Department);
            // Location and Service Level are compared as given, without Positive, so 0 against
            // null is reported as "0 -> (not set)".
            Value(lines, "Location", before.LocationId, after.LocationId);
            Value(lines, "Service Level", before.ServiceLevelId, after.ServiceLevelId);

            foreach (var flag in Flags)
            {
                Flag(lines, flag.Label, flag.Get(before), flag.Get(after));
            }

            // Positive turns zero and negative ids into null, so an id of 0 and an unset id count
            // as equal and produce no line.
            Value(lines, "Mailbox type", Positive(before.MailboxType), Positive(after.MailboxType));
            Value(lines, "Disclaimer", Positive(before.DeclaimerId), Positive(after.DeclaimerId));
            Value(lines, "New signature", Positive(before.EmailSignatureId), Positive(after.EmailSignatureId));
            Value(lines, "Reply signature", Positive(before.ReplySignatureId), Positive(after.ReplySignatureId));
            Value(lines, "Device Profile", Positive(before.DeviceProfileOverride), Positive(after.DeviceProfileOverride));

            Set(lines, "Security groups", before.SecurityGroups, after.SecurityGroups);
            Set(lines, "Distribution lists", before.DistributionLists, after.DistributionLists);
            Set(lines, "Microsoft 365 groups", before.Microsoft365Groups, after.Microsoft365Groups);
            Set(lines, "Shared folders", before.SharedFolders, after.SharedFolders);
            Text(lines, "Shared folder permission", before.SharedFoldersPermission, after.SharedFoldersPermission);

            Set(lines, "Licenses", before.LicensesOffers, after.LicensesOffers);
            Set(lines, "Full Access users", before.FullAccessUsers, after.FullAccessUsers);
            Set(lines, "Send As users", before.SendAsUsers, after.SendAsUsers);
            Set(lines, "Send on Behalf users", before.SendOnBehalfUsers, after.SendOnBehalfUsers);

            // Ids turns numeric ids into invariant-culture strings so Set can treat them like
            // names; their order is ignored.
            Set(lines, "RDS collections", Ids(before.RdsCollectionIds), Ids(after.RdsCollectionIds));
            Set(lines, "Applications", Ids(before.IntuneOrgApps), Ids(after.IntuneOrgApps));
            // Entries that are null or have no SiteList are dropped. Each remaining entry is shown
            // as its name, or its URL when the name is null, followed by the permission, for
            // example "Docs (Read)". A changed permission on the same list therefore reads as one
            // item removed and one added.
            Set(lines, "SharePoint lists",
                (before.SiteListPermissions ?? new List<SiteListPermission>())
                    .Where(p => p?.SiteList != null)
                    .Select(p => $"{p.SiteList.Name ?? p.SiteList.SiteUrl} ({p.Permission})")
                    .ToArray(),
                (after.SiteListPermissions ?? new List<SiteListPermission>())
                    .Where(p => p?.SiteList != null)
                    .Select(p => $"{p.SiteList.Name ?? p.SiteList.SiteUrl} ({p.Permission})")
                    .ToArray());

            return lines;
        }

        /// <summary>
        /// Lines up the template against the organization, setting by setting.
        /// </summary>
        /// <param name="template">The role as saved on the template.</param>
        /// <param name="resolvedTemplate">The effective template (inheritance applied). Compared rather than raw, so a value held on a parent isn't mistaken for a missing one.</param>
        /// <param name="copy">The organization's live copy.</param>
        /// <param name="licenseLabel">Names a license id for display.</param>
        public static List<UserRoleComparisonRow> Compare(UserRoleDefinition template, UserRoleDefinition resolvedTemplate, UserRoleDefinition copy, Func<string, string> licenseLabel = null)
        {
            // Compared on the travel-safe shape because that is all known about the organization's copy.
            var tpl = UserRoleTemplateRules.ToTravelSafe(template);
            // res supplies every compared value; tpl is used only for item sets, to spot names the
            // raw template holds that the resolved template lacks.
            var res = UserRoleTemplateRules.ToTravelSafe(resolvedTemplate);
            var teams = UserRoleTemplateRules.ToTravelSafe(copy);

            // A copy only carries the Entra fields and licenses when the role manages
            // an Entra user. Without that it never holds a value those settings could not reach.
            var managesAzureAd = res.NewAzureAdUser || teams.NewAzureAdUser;
            // Flags whose Field is in this ordinal set are skipped when neither side manages an
            // Entra user; the same flag drives the mailbox type and license rows.
            var exchangeFields = new HashSet<string>(UserRoleDefinition.ExchangeOnlinePanelFields, StringComparer.Ordinal);

            var rows = new List<UserRoleComparisonRow>();
            // Only Name passes listWhenEmpty, so a Name row is always produced, even when both
            // sides are blank.
            Single(rows, nameof(UserRoleDefinition.Name), "Name", res.Name, teams.Name, true);
            Single(rows, nameof(UserRoleDefinition.JobTitle), "Job Title", res.JobTitle, teams.JobTitle);
            Single(rows, nameof(UserRoleDefinition.Department), "Department", res.Department, teams.Department);

            foreach (var flag in Flags)
            {
                if (!managesAzureAd && exchangeFields.Contains(flag.Field)) continue;

                var t = flag.Get(res);
                var o = flag.Get(teams);
                // A flag always has a value on both sides, so its row is only ever Same or
                // Different, with values rendered as "True" or "False".
                rows.Add(new UserRoleComparisonRow
                {
                    Field = flag.Field,
                    Kind = UserRoleSettingKind.Flag,
                    Label = flag.Label,
                    TemplateValue = t.ToString(),
                    OrganizationValue = o.ToString(),
                    Status = t == o ? UserRoleComparisonStatus.Same : UserRoleComparisonStatus.Different
                });
            }

            if (managesAzureAd)
            {
                // MailboxTypeName returns null for null or non-positive values, so Single drops
                // the row when both sides are unset.
                Single(rows, nameof(UserRoleDefinition.MailboxType), "Mailbox type", MailboxTypeName(res.MailboxType), MailboxTypeName(teams.MailboxType));
            }

            // Each set is passed in raw-template, resolved-template and copy form; Items needs all
            // three to tell "missing in the organization" apart from "only on the organization".
            Items(rows, nameof(UserRoleDefinition.SecurityGroups), UserRoleSettingKind.SecurityGroup, "Security group", tpl.SecurityGroups, res.SecurityGroups, teams.SecurityGroups, null);
            Items(rows, nameof(UserRoleDefinition.DistributionLists), UserRoleSettingKind.DistributionList, "Distribution list", tpl.DistributionLists, res.DistributionLists, teams.DistributionLists, null);
            Items(rows, nameof(UserRoleDefinition.Microsoft365Groups), UserRoleSettingKind.Microsoft365Group, "Microsoft 365 group", tpl.Microsoft365Groups, res.Microsoft365Groups, teams.Microsoft365Groups, null);
            Items(rows, nameof(UserRoleDefinition.SharedFolders), UserRoleSettingKind.SharedFolder, "Shared folder", tpl.SharedFolders, res.SharedFolders, teams.SharedFolders, null);
            Single(rows, nameof(UserRoleDefinition.SharedFoldersPermission), "Shared folder permission", res.SharedFoldersPermission, teams.SharedFoldersPermission);

            if (managesAzureAd)
            {
                // licenseLabel is passed only for licenses; the other sets show their raw names.
                Items(rows, nameof(UserRoleDefinition.LicensesOffers), UserRoleSettingKind.License, "License", tpl.LicensesOffers, res.LicensesOffers, teams.LicensesOffers, licenseLabel);
            }

            return rows;
        }

        /// <summary>
        /// Whether a row counts as a difference. An item that cannot apply in the organization only
        /// counts when the organization still holds a value for it.
        /// </summary>
        public static bool IsDifference(UserRoleComparisonRow row)
        {
            // A Same row never counts. An OnlyInOrganization row counts only with a value on the
            // organization side. For example, a template group marked missing that the copy also
            // lacks has a null OrganizationValue and is not a difference.
            return row.Status != UserRoleComparisonStatus.Same
                && (row.Status != UserRoleComparisonStatus.OnlyInOrganization || !string.IsNullOrEmpty(row.OrganizationValue));
        }

        private static string MailboxTypeName(int? value)
        {
            // A positive number is cast to ExchangeAccountType and named. A number the enum does
            // not define prints as its digits, following Enum.ToString.
            return value.HasValue && value.Value > 0 ? ((ExchangeAccountType)value.Value).ToString() : null;
        }

        /// <summary>A single valued setting. Blank on both sides is no setting at all and is left out.</summary>
        private static void Single(List<UserRoleComparisonRow> rows, string field, string label, string templateValue, string copyValue, bool listWhenEmpty = false)
        {
            // Both sides go through Clean, so null, "" and "  " all become empty and are handled
            // alike.
            var template = Clean(templateValue);
            var copyText = Clean(copyValue);
            if (template.Length == 0 && copyText.Length == 0 && !listWhenEmpty) return;

            // The comparison ignores case, so "Sales" and " sales" are Same. Same is tested first,
            // so two blanks kept by listWhenEmpty give Same rather than one of the Only statuses.
            var same = string.Equals(template, copyText, StringComparison.OrdinalIgnoreCase);
            var status = same ? UserRoleComparisonStatus.Same
                : template.Length == 0 ? UserRoleComparisonStatus.OnlyInOrganization
                : copyText.Length == 0 ? UserRoleComparisonStatus.OnlyInTemplate
                : UserRoleComparisonStatus.Different;

            // Empty text is stored as null, so a consumer such as IsDifference sees one form of
            // "no value".
            rows.Add(new UserRoleComparisonRow
            {
                Field = field,
                Kind = UserRoleSettingKind.Value,
                Label = label,
                TemplateValue = template.Length == 0 ? null : template,
                OrganizationValue = copyText.Length == 0 ? null : copyText,
                Status = status
            });
        }

        /// <summary>
        /// Every item of a named set, lined up by name. The name is the join key because that is the
        /// only thing that stays stable across environments. An item the template names that the
        /// organization does not hold is flagged as such, since applying would quietly skip it.
        /// </summary>
        private static void Items(List<UserRoleComparisonRow> rows, string field, UserRoleSettingKind kind, string kindLabel, string[] templateItems, string[] resolvedItems, string[] copyItems, Func<string, string> label)
        {
            // All three maps are keyed case-insensitively on trimmed, de-duplicated names.
            var template = ByName(templateItems);
            var effective = ByName(resolvedItems);
            var copy = ByName(copyItems);

            // Keys come only from the raw template and the copy, sorted case-insensitively for
            // stable output. A name present only in the resolved set produces no row.
            foreach (var key in template.Keys.Union(copy.Keys, StringComparer.OrdinalIgnoreCase).OrderBy(n => n, StringComparer.OrdinalIgnoreCase))
            {
                var inTemplate = template.TryGetValue(key, out var templateName);
                var inEffective = effective.ContainsKey(key);
                var inCopy = copy.TryGetValue(key, out var copyName);

                var row = new UserRoleComparisonRow
                {
                    Field = field,
                    Kind = kind,
                    Label = label?.Invoke(templateName ?? copyName ?? key) ?? (templateName ?? copyName ?? key),
                    TemplateValue = inTemplate ? templateName : null,
                    OrganizationValue = inCopy ? copyName : null
                };

                // A name on the raw template but absent from the resolved set is treated as not
                // existing in the organization. For example, a template listing "Finance" whose
                // resolved set lacks it gets OnlyInOrganization plus a Reason. The row's
                // OrganizationValue still says whether the copy holds it.
                if (inTemplate && !inEffective)
                {
                    row.Status = UserRoleComparisonStatus.OnlyInOrganization;
                    row.Reason = kindLabel + " '" + key + "' does not exist in this organization, so a push leaves it out.";
                }
                else
                {
                    // Template and copy gives Same, template only gives OnlyInTemplate, and copy
                    // only gives OnlyInOrganization.
                    row.Status = inTemplate ? (inCopy ? UserRoleComparisonStatus.Same : UserRoleComparisonStatus.OnlyInTemplate) : UserRoleComparisonStatus.OnlyInOrganization;
                }

                rows.Add(row);
            }
        }

        private static int? Positive(int? value) { return value.HasValue && value.Value > 0 ? value : null; }

        /// <summary>
        /// A null id array yields an empty result.
        /// </summary>
        private static string[] Ids(int[] ids) { return (ids ?? Array.Empty<int>()).Select(i => i.ToString(global::System.Globalization.CultureInfo.InvariantCulture)).ToArray(); }

        /// <summary>Trimmed, empty rather than null, so comparisons and display share one rule.</summary>
        private static string Clean(string value) { return (value ?? string.Empty).Trim(); }

        /// <summary>The distinct non-blank names of a set, keyed case-insensitively.</summary>
        internal static Dictionary<string, string> ByName(string[] items)
        {
            // Case-insensitive keys mean "HR" and "hr" collapse to one entry.
            var map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var item in items ?? Array.Empty<string>())
            {
                var name = Clean(item);
                // Blank names are skipped. Only the first spelling of a name is kept, so ["HR",
                // "hr "] maps to {"HR": "HR"}.
                if (name.Length > 0 && !map.ContainsKey(name)) map[name] = name;
            }
            return map;
        }


        private static void Text(List<string> lines, string label, string before, string after)
        {
            // The comparison is trimmed and ignores case, so a change of case or surrounding
            // spaces alone writes no line.
            if (!string.Equals(Clean(before), Clean(after), StringComparison.OrdinalIgnoreCase))
            {
                // For example, a job title added reads "Job Title: (none) -> 'Manager'"; the
                // quotes mark the edges of the text.
                lines.Add($"{label}: {Quote(Clean(before))} -> {Quote(Clean(after))}");
            }
        }

        private static void Flag(List<string> lines, string label, bool before, bool after)
        {
            if (before != after)
            {
                // For example, "VIP: No -> Yes".
                lines.Add($"{label}: {(before ? "Yes" : "No")} -> {(after ? "Yes" : "No")}");
            }
        }

        private static void Value(List<string> lines, string label, int? before, int? after)
        {
            // A null shows as "(not set)"; numbers use invariant culture so the log reads the same
            // on every machine.
            string Display(int? value) => value.HasValue ? value.Value.ToString(global::System.Globalization.CultureInfo.InvariantCulture) : "(not set)";

            // Nullable comparison: null against null is equal, while 5 against null differs.
            if (before != after)
            {
                lines.Add($"{label}: {Display(before)} -> {Display(after)}");
            }
        }

        /// <summary>
        /// A set as added/removed, so the log reads the same way the role editor does.
        /// Positional diffs are useless for groups that re-order for free.
        /// </summary>
        private static void Set(List<string> lines, string label, string[] before, string[] after)
        {
            // Values are trimmed, blanks are dropped and duplicates merged case-insensitively, so
            // reordering or changing the case of an item reports nothing.
            var old = (before ?? Array.Empty<string>()).Select(Clean).Where(v => v.Length > 0).ToHashSet(StringComparer.OrdinalIgnoreCase);
            var now = (after ?? Array.Empty<string>()).Select(Clean).Where(v => v.Length > 0).ToHashSet(StringComparer.OrdinalIgnoreCase);

            // Both lists are sorted so the line is stable. For example, before {A, B} and after
            // {B, C} gives "added C; removed A".
            var added = now.Where(v => !old.Contains(v)).OrderBy(v => v, StringComparer.OrdinalIgnoreCase).ToList();
            var removed = old.Where(v => !now.Contains(v)).OrderBy(v => v, StringComparer.OrdinalIgnoreCase).ToList();

            // Sets with no membership change add no line.
            if (added.Count == 0 && removed.Count == 0) return;

            var parts = new List<string>();
            if (added.Count > 0) parts.Add("added " + string.Join(", ", added));
            if (removed.Count > 0) parts.Add("removed " + string.Join(", ", removed));

            lines.Add(label + ": " + string.Join("; ", parts));
        }

        private static string Quote(string value)
        {
            // Expects a value already run through Clean; empty shows as "(none)" without quotes.
            return value.Length == 0 ? "(none)" : "'" + value + "'";
        }
    }
}
