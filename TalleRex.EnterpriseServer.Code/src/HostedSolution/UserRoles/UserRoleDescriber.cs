/*
 * Turns compliance requirements for user roles into display text for findings. DisplayValue
 * resolves a raw stored value to a readable name through the directory lookups, and falls back to
 * the raw value when it cannot. DisplayExpected, DescribeTarget and Phrase build on it: they pick
 * a text template by family and setting kind, then fill it with resolved names. The only shared
 * state is the lookup object passed in at construction.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.UserRoles
{
    // The describer turns a checked requirement back into words.
    // A resolved id is shown as its display value. Anything it cannot name falls back
    // to the raw value rather than erasing it.
    internal sealed class UserRoleDescriber
    {
        /// <summary>
        /// Source of the id-to-name tables; each resolving case calls GetNames afresh for the given
        /// context.
        /// </summary>
        private readonly UserRoleDirectoryReads reads;

        public UserRoleDescriber(UserRoleDirectoryReads reads)
        {
            this.reads = reads;
        }

        /// <summary>
        /// Every path returns the raw value when parsing fails or no name is found, so for an
        /// RdsCollection, "12" with no entry gives "12" and "abc" gives "abc".
        /// </summary>
        internal string DisplayValue(ComplianceContext context, UserRoleSettingKind kind,
            string field, string value, SiteListPermission siteList)
        {
            switch (kind)
            {
                case UserRoleSettingKind.License:
                    // Only the part returned by OfferBase is looked up, but the fallback is the
                    // whole original value.
                    return reads.GetNames(context).Offers.GetValueOrDefault(UserRoleRequirements.OfferBase(value)) ?? value;

                case UserRoleSettingKind.RdsCollection:
                    return int.TryParse(value, out int group)
                        ? reads.GetNames(context).RdsCollections.GetValueOrDefault(group) ?? value
                        : value;

                case UserRoleSettingKind.IntuneApp:
                    return int.TryParse(value, out int app)
                        ? reads.GetNames(context).IntuneApps.GetValueOrDefault(app) ?? value
                        : value;

                case UserRoleSettingKind.SharePointPermission:
                    // The name comes from the supplied site list, not from value; a null site list
                    // or list name gives value.
                    return siteList?.SiteList?.Name ?? value;

                case UserRoleSettingKind.Flag:
                    // A flag shows its field title, whatever its value.
                    return UserRolesShared.FieldTitle(field);

                case UserRoleSettingKind.Value:
                    // SharedFoldersPermission values are returned unchanged even when numeric, so
                    // they never reach the id lookups below.
                    if (field == "SharedFoldersPermission" || !int.TryParse(value, out int id))
                    {
                        return value;
                    }
                    return field switch
                    {
                        "ServiceLevelId" => reads.GetNames(context).ServiceLevels.GetValueOrDefault(id) ?? value,
                        "MailboxType" => ((ExchangeAccountType)(UserRoleMailboxType.Normalize(id) ?? id)).ToString(),
                        "DeclaimerId" => reads.GetNames(context).Disclaimers.GetValueOrDefault(id) ?? value,
                        "EmailSignatureId" or "ReplySignatureId" => reads.GetNames(context).Signatures.GetValueOrDefault(id) ?? value,
                        _ => value,
                    };

                default:
                    return value;
            }
        }

        // The expected value in the form a sentence shows it.
        internal string DisplayExpected(ComplianceContext context, Requirement requirement)
        {
            // Flags always read as "True"; a null Expected becomes an empty string, and kinds not
            // listed give an empty string.
            return requirement.Kind switch
            {
                UserRoleSettingKind.Flag => bool.TrueString,
                UserRoleSettingKind.SharedFolder or UserRoleSettingKind.SharePointPermission =>
                    requirement.Expected ?? string.Empty,
                UserRoleSettingKind.Value => DisplayValue(context, requirement.Kind, requirement.Field, requirement.Expected ?? string.Empty, null),
                _ => string.Empty,
            };
        }

        // The resource a requirement is about, named by its display value where a
        // template exists, otherwise by the field's title.
        internal string DescribeTarget(ComplianceContext context, Requirement requirement)
        {
            // The name is resolved before the template is known, though only the template branch
            // uses it.
            var name = DisplayValue(context, requirement.Kind, requirement.Field, requirement.Target, requirement.SiteList);
            var key = "Target." + requirement.Kind;
            var template = UserRolesTexts.TryGet(key);

            // With no template for the kind, the lowercased field title stands in for the target.
            return template is null
                ? UserRolesShared.FieldTitle(requirement.Field).ToLowerInvariant()
                : string.Format(CultureInfo.CurrentCulture, template, name);
        }

        // One line per gap, in the role's own words, for the findings list.
        internal string Describe(ComplianceContext context, Requirement requirement)
        {
            // Findings always use the "Missing" family of texts.
            return Phrase("Missing", context, requirement);
        }

        // The sentence for a gap, taken from the given family of texts.
        internal string Phrase(string family, ComplianceContext context, Requirement requirement)
        {
            // Conflicts ignore the family for the text itself; only "Kept" changes how the
            // sentence starts.
            if (requirement.IsConflict)
            {
                var wants = requirement.Kind == UserRoleSettingKind.SharePointPermission
                    ? UserRolesTexts.Get("Conflict.TitleSharePoint", DisplayValue(context, requirement.Kind,
                        requirement.Field, requirement.Target, requirement.SiteList))
                    : requirement.Field == "SharedFoldersPermission"
                        ? UserRolesTexts.Get("Conflict.TitleFolder", UserRolesShared.FieldTitle(requirement.Field), requirement.Target)
                        : UserRolesShared.FieldTitle(requirement.Field);

                var conflict = UserRolesTexts.Get("Conflict.Sentence", wants, UserRolesShared.JoinNames(requirement.RoleNames));
                // The length check keeps conflict[0] from throwing on an empty sentence.
                return family == "Kept" && conflict.Length > 0
                    ? char.ToUpperInvariant(conflict[0]) + conflict[1..]
                    : conflict;
            }

            // Flag and Value gaps return here; every other kind goes on to the keyed template
            // below.
            switch (requirement.Kind)
            {
                case UserRoleSettingKind.Flag:
                    return UserRolesTexts.Get(family + ".Flag", UserRolesShared.FieldTitle(requirement.Field));

                case UserRoleSettingKind.Value:
                    return UserRolesTexts.Get(family + ".Value",
                        UserRolesShared.FieldTitle(requirement.Field), DisplayExpected(context, requirement));
            }

            var name = DisplayValue(context, requirement.Kind, requirement.Field, requirement.Target, requirement.SiteList);
            // For example, family "Missing" with a SharedFolder whose Expected is "Read" looks up
            // "Missing.SharedFolderWithPermission"; an empty Expected looks up
            // "Missing.SharedFolder".
            var key = requirement.Kind == UserRoleSettingKind.SharedFolder && !string.IsNullOrEmpty(requirement.Expected)
                ? "SharedFolderWithPermission"
                : requirement.Kind.ToString();

            // Templates receive the resolved name as {0} and the raw Expected as {1}.
            var template = UserRolesTexts.TryGet(family + "." + key);
            // A gap with no sentence of its own still names what is wrong.
            return template is null
                ? requirement.Key
                : string.Format(CultureInfo.CurrentCulture, template, name, requirement.Expected);
        }
    }
}
