/*
 * Cleans up a user role definition in place and rejects it with a business error when a value
 * breaks a length limit. NormalizeAndValidate trims and bounds the name and the two condition
 * strings, then rebuilds each list through helpers that drop blanks, invalid entries and
 * duplicates. Non-positive ids become null, and template-only or mailbox-only settings are cleared
 * by flag. Each limit constant below feeds both a check and its error message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.SharePointOnline;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.UserRoles
{
    public static class UserRoleDefinitionRules
    {
        public const int NameMaxLength = 256;
        public const int ConditionMaxLength = 50;
        public const int GroupNameMaxLength = 50;
        public const int FolderNameMaxLength = 256;
        public const int FolderPermissionMaxLength = 36;
        public const int LicenseOfferMaxLength = 200;
        public const int DelegateMaxLength = 200;
        public const int SiteUrlMaxLength = 2000;

        /// <summary>
        /// Fields are rewritten as it goes, so a role that throws partway keeps the fields already
        /// normalized before the failing check.
        /// </summary>
        public static void NormalizeAndValidate(UserRoleDefinition role, bool isTemplate)
        {
            if (role == null) throw new ArgumentNullException(nameof(role));

            role.Name = (role.Name ?? String.Empty).Trim();
            if (role.Name.Length == 0)
                throw BusinessErrorCodes.Exception(-5319);
            if (role.Name.Length > NameMaxLength)
                throw BusinessErrorCodes.Exception(-5320,
                    $"The User Role name can be at most {NameMaxLength} characters long (it is {role.Name.Length}).");

            role.JobTitle = Condition(role.JobTitle, "Job Title");
            role.Department = Condition(role.Department, "Department");

            // Templates never carry a location; ordinary roles keep theirs.
            if (isTemplate)
            { role.LocationId = null; }
            if (!role.NewAzureAdUser)
            { role.ClearExchangeOnlinePanel(); }

            role.SecurityGroups = Names(role.SecurityGroups, GroupNameMaxLength, "Security group");
            role.DistributionLists = Names(role.DistributionLists, GroupNameMaxLength, "Distribution list");
            role.Microsoft365Groups = Names(role.Microsoft365Groups, GroupNameMaxLength, "Microsoft 365 group");
            role.SharedFolders = Names(role.SharedFolders, FolderNameMaxLength, "Shared folder");
            role.LicensesOffers = Names(role.LicensesOffers, LicenseOfferMaxLength, "License");
            role.FullAccessUsers = Names(role.FullAccessUsers, DelegateMaxLength, "Full Access user");
            role.SendAsUsers = Names(role.SendAsUsers, DelegateMaxLength, "Send As user");
            role.SendOnBehalfUsers = Names(role.SendOnBehalfUsers, DelegateMaxLength, "Send on Behalf user");
            // This must run after SharedFolders is rebuilt above, because only then is that array
            // non-null; with no shared folders any permission text is dropped, even if it would be
            // too long.
            role.SharedFoldersPermission = role.SharedFolders.Length == 0 ? String.Empty : (role.SharedFoldersPermission ?? String.Empty).Trim();
            if (role.SharedFoldersPermission.Length > FolderPermissionMaxLength)
                throw TooLong("Shared folder permission", FolderPermissionMaxLength);

            role.RdsCollectionIds = Ids(role.RdsCollectionIds);
            role.IntuneOrgApps = Ids(role.IntuneOrgApps);
            role.SiteListPermissions = SiteLists(role.SiteListPermissions);

            role.ServiceLevelId = Positive(role.ServiceLevelId);
            role.MailboxType = UserRoleMailboxType.Normalize(Positive(role.MailboxType));
            role.DeclaimerId = Positive(role.DeclaimerId);
            role.EmailSignatureId = Positive(role.EmailSignatureId);
            role.ReplySignatureId = Positive(role.ReplySignatureId);
            role.DeviceProfileOverride = Positive(role.DeviceProfileOverride);

            // A negative id is reset to 0, while zero and positive ids pass unchanged.
            if (role.Id < 0) role.Id = 0;
            // Only templates may keep self-service enabled.
            if (!isTemplate) role.AllowOrgSelfService = false;
        }

        /// <summary>
        /// Returns null rather than an empty string for a null or all-whitespace value, so an unset
        /// condition is always null.
        /// </summary>
        private static string Condition(string value, string what)
        {
            var normalized = value?.Trim();
            if (String.IsNullOrEmpty(normalized)) return null;
            if (normalized.Length > ConditionMaxLength)
                throw TooLong(what, ConditionMaxLength);
            return normalized;
        }

        /// <summary>
        /// Always returns a non-null array, empty for null input. Duplicates are compared
        /// case-insensitively after trimming, and the first spelling wins: " Sales ", "sales" and
        /// "" yield just "Sales".
        /// </summary>
        private static string[] Names(string[] values, int maxLength, string what)
        {
            var result = new List<string>();
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var value in values ?? Array.Empty<string>())
            {
                var normalized = value?.Trim();
                // A duplicate is skipped before the length check, but its first occurrence has
                // already passed or failed that check.
                if (String.IsNullOrEmpty(normalized) || !seen.Add(normalized))
                    continue;
                if (normalized.Length > maxLength)
                    throw TooLong(what, maxLength);
                result.Add(normalized);
            }
            return result.ToArray();
        }

        /// <summary>
        /// Drops zero and negative ids and repeats: 3, 0, -1, 3, 5 yields 3 and 5.
        /// </summary>
        private static int[] Ids(int[] values)
        {
            return (values ?? Array.Empty<int>()).Where(v => v > 0).Distinct().ToArray();
        }

        /// <summary>
        /// Treats zero and negatives as unset: 0 and -2 give null, 7 stays 7.
        /// </summary>
        private static int? Positive(int? value)
        {
            return value.HasValue && value.Value > 0 ? value : null;
        }

        private static List<SiteListPermission> SiteLists(List<SiteListPermission> values)
        {
            var result = new List<SiteListPermission>();
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // Entries are kept by reference, and their SiteList objects are edited in place.
            foreach (var permission in values ?? new List<SiteListPermission>())
            {
                var siteList = permission?.SiteList;
                // Entries without a site list, a non-blank address or a non-empty list id are
                // dropped silently.
                if (siteList == null || String.IsNullOrWhiteSpace(siteList.SiteUrl) || siteList.Id == Guid.Empty)
                    continue;

                siteList.SiteUrl = siteList.SiteUrl.Trim();
                if (siteList.SiteUrl.Length > SiteUrlMaxLength)
                    throw TooLong("SharePoint site address", SiteUrlMaxLength);
                // An over-long list name is cut to 50 characters instead of raising an error.
                if (siteList.Name != null && siteList.Name.Length > GroupNameMaxLength)
                    siteList.Name = siteList.Name.Substring(0, GroupNameMaxLength);

                // The URL is trimmed before the key is built, so " x" and "x" with the same list
                // id collide, ignoring case.
                var key = $"{siteList.SiteUrl}|{siteList.Id}";
                if (!seen.Add(key))
                    continue;

                result.Add(permission);
            }
            return result;
        }

        /// <summary>
        /// Returns the exception for the caller to throw; unlike the name error, the message omits
        /// the actual length.
        /// </summary>
        private static Exception TooLong(string what, int maxLength)
        {
            return BusinessErrorCodes.Exception(-5322,
                $"{what} can be at most {maxLength} characters long.");
        }
    }
}
