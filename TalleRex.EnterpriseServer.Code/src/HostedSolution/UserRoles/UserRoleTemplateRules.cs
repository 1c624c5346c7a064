/*
 * Normalizes user role definitions and compares them while ignoring differences that carry no
 * meaning: surrounding whitespace, letter case, null versus empty lists, and the order or
 * repetition of names. ToTravelSafe produces the normalized clone that the hash, the comparisons
 * and the resolver start from. ComputeTravelSafeHash gives a stored fingerprint for detecting
 * local edits, and TravelSafeEquals gives a field-by-field comparison.
 * DifferenceMayBeMissingNamedItems tells whether two roles could differ only because some named
 * groups, lists or folders were left out.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using TalleRex.EnterpriseServer.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.UserRoles
{
    internal static class UserRoleTemplateRules
    {
        /// <summary>
        /// A missing or empty stored hash counts as changed. The comparison ignores case because
        /// the stored value is hexadecimal text.
        /// </summary>
        internal static bool HasLocalChanges(UserRoleDefinition copy, string storedHash)
        {
            return string.IsNullOrEmpty(storedHash)
                   || !string.Equals(storedHash, ComputeTravelSafeHash(copy), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Each compared field becomes a normalized string: text is trimmed and upper-cased, flags
        /// become 1 or 0, and name lists are deduplicated and sorted, so whitespace, case and list
        /// order do not change the digest. The Id is left out, so the hash describes content rather
        /// than identity.
        /// </summary>
        internal static string ComputeTravelSafeHash(UserRoleDefinition role)
        {
            var safe = ToTravelSafe(role);
            var parts = new[]
            {
                Key(safe.Name),
                Key(safe.JobTitle),
                Key(safe.Department),
                Flag(safe.IsVip),
                Flag(safe.SendPasswordRequestToEmail),
                Flag(safe.SendPasswordRequestToMobile),
                Flag(safe.PasswordNeverExpired),
                Flag(safe.UserMustChangePassword),
                Flag(safe.AutoRenewPassword),
                Flag(safe.SavePassword),
                Flag(safe.ExcludeFromInactivityReport),
                Flag(safe.ExcludeFromMailchimpSyncing),
                Flag(safe.NewAzureAdUser),
                Flag(safe.ExcludeFromMfaCompliance),
                Flag(safe.ExcludeFromMailboxLogonBlocking),
                Flag(safe.BlockLocalSignatures),
                UserRoleMailboxType.HashValue(safe.MailboxType).ToString(CultureInfo.InvariantCulture),
                Names(safe.LicensesOffers),
                Names(safe.SecurityGroups),
                Names(safe.DistributionLists),
                Names(safe.Microsoft365Groups),
                Names(safe.SharedFolders),
                Key(safe.SharedFoldersPermission)
            };
            // Fields are joined with the record-separator character and names within a list with
            // the unit separator, which keeps adjacent fields apart in the hashed input. The
            // SHA-256 digest is returned as uppercase hex.
            var bytes = Encoding.UTF8.GetBytes(string.Join("\u001e", parts));
            return Convert.ToHexString(SHA256.HashData(bytes));

            static string Flag(bool value) => value ? "1" : "0";
        }

        /// <summary>
        /// Builds a new object instead of editing the source. Only Name is trimmed here. Null name
        /// lists become empty arrays, while non-null lists are the same array instances as the
        /// source's, so callers replace arrays rather than edit them in place. The panel is cleared
        /// on the clone, so the source keeps its own values.
        /// </summary>
        internal static UserRoleDefinition ToTravelSafe(UserRoleDefinition source)
        {
            var target = new UserRoleDefinition
            {
                Id = source.Id,
                Name = source.Name?.Trim(),
                JobTitle = source.JobTitle,
                Department = source.Department,
                IsVip = source.IsVip,
                SendPasswordRequestToEmail = source.SendPasswordRequestToEmail,
                SendPasswordRequestToMobile = source.SendPasswordRequestToMobile,
                PasswordNeverExpired = source.PasswordNeverExpired,
                UserMustChangePassword = source.UserMustChangePassword,
                AutoRenewPassword = source.AutoRenewPassword,
                SavePassword = source.SavePassword,
                ExcludeFromInactivityReport = source.ExcludeFromInactivityReport,
                ExcludeFromMailchimpSyncing = source.ExcludeFromMailchimpSyncing,
                NewAzureAdUser = source.NewAzureAdUser,
                ExcludeFromMfaCompliance = source.ExcludeFromMfaCompliance,
                ExcludeFromMailboxLogonBlocking = source.ExcludeFromMailboxLogonBlocking,
                BlockLocalSignatures = source.BlockLocalSignatures,
                MailboxType = source.MailboxType,
                LicensesOffers = source.LicensesOffers ?? Array.Empty<string>(),
                SecurityGroups = source.SecurityGroups ?? Array.Empty<string>(),
                DistributionLists = source.DistributionLists ?? Array.Empty<string>(),
                Microsoft365Groups = source.Microsoft365Groups ?? Array.Empty<string>(),
                SharedFolders = source.SharedFolders ?? Array.Empty<string>(),
                SharedFoldersPermission = source.SharedFoldersPermission
            };
            if (!target.NewAzureAdUser)
            {
                target.ClearExchangeOnlinePanel();
            }
            return target;
        }

        /// <summary>
        /// Overwrites the target's content in place, keeps its Id, and returns the same target.
        /// Unlike ToTravelSafe, it does not trim or replace null lists, and it shares the source's
        /// arrays. The panel check reads the flag just copied from the source.
        /// </summary>
        internal static UserRoleDefinition CopyTravelSafe(UserRoleDefinition source, UserRoleDefinition target)
        {
            target.Name = source.Name;
            target.JobTitle = source.JobTitle;
            target.Department = source.Department;
            target.IsVip = source.IsVip;
            target.SendPasswordRequestToEmail = source.SendPasswordRequestToEmail;
            target.SendPasswordRequestToMobile = source.SendPasswordRequestToMobile;
            target.PasswordNeverExpired = source.PasswordNeverExpired;
            target.UserMustChangePassword = source.UserMustChangePassword;
            target.AutoRenewPassword = source.AutoRenewPassword;
            target.SavePassword = source.SavePassword;
            target.ExcludeFromInactivityReport = source.ExcludeFromInactivityReport;
            target.ExcludeFromMailchimpSyncing = source.ExcludeFromMailchimpSyncing;
            target.NewAzureAdUser = source.NewAzureAdUser;
            target.ExcludeFromMfaCompliance = source.ExcludeFromMfaCompliance;
            target.ExcludeFromMailboxLogonBlocking = source.ExcludeFromMailboxLogonBlocking;
            target.BlockLocalSignatures = source.BlockLocalSignatures;
            target.MailboxType = source.MailboxType;
            target.LicensesOffers = source.LicensesOffers;
            target.SecurityGroups = source.SecurityGroups;
            target.DistributionLists = source.DistributionLists;
            target.Microsoft365Groups = source.Microsoft365Groups;
            target.SharedFolders = source.SharedFolders;
            target.SharedFoldersPermission = source.SharedFoldersPermission;
            if (!target.NewAzureAdUser)
            {
                target.ClearExchangeOnlinePanel();
            }
            return target;
        }

        /// <summary>
        /// Text fields match when they are equal after trimming, ignoring case. Name lists match as
        /// sets, so order, duplicates, blanks and null lists do not matter. Id is not compared.
        /// </summary>
        internal static bool TravelSafeEquals(UserRoleDefinition a, UserRoleDefinition b)
        {
            return Same(a.Name, b.Name)
                   && Same(a.JobTitle, b.JobTitle)
                   && Same(a.Department, b.Department)
                   && a.IsVip == b.IsVip
                   && a.SendPasswordRequestToEmail == b.SendPasswordRequestToEmail
                   && a.SendPasswordRequestToMobile == b.SendPasswordRequestToMobile
                   && a.PasswordNeverExpired == b.PasswordNeverExpired
                   && a.UserMustChangePassword == b.UserMustChangePassword
                   && a.AutoRenewPassword == b.AutoRenewPassword
                   && a.SavePassword == b.SavePassword
                   && a.ExcludeFromInactivityReport == b.ExcludeFromInactivityReport
                   && a.ExcludeFromMailchimpSyncing == b.ExcludeFromMailchimpSyncing
                   && a.NewAzureAdUser == b.NewAzureAdUser
                   && a.ExcludeFromMfaCompliance == b.ExcludeFromMfaCompliance
                   && a.ExcludeFromMailboxLogonBlocking == b.ExcludeFromMailboxLogonBlocking
                   && a.BlockLocalSignatures == b.BlockLocalSignatures
                   && UserRoleMailboxType.AreEqual(a.MailboxType, b.MailboxType)
                   && NameSetEquals(a.LicensesOffers, b.LicensesOffers)
                   && NameSetEquals(a.SecurityGroups, b.SecurityGroups)
                   && NameSetEquals(a.DistributionLists, b.DistributionLists)
                   && NameSetEquals(a.Microsoft365Groups, b.Microsoft365Groups)
                   && NameSetEquals(a.SharedFolders, b.SharedFolders)
                   && Same(a.SharedFoldersPermission, b.SharedFoldersPermission);
        }

        /// <summary>
        /// Normalizes both sides first, so callers may pass raw definitions.
        /// </summary>
        internal static bool MatchesResolvedTemplate(UserRoleDefinition resolvedTemplate, UserRoleDefinition copy)
        {
            return TravelSafeEquals(ToTravelSafe(resolvedTemplate), ToTravelSafe(copy));
        }

        /// <summary>
        /// Returns true only when each of the four named lists in the copy is a subset of the
        /// template's. The copy's permission must also be blank, or equal to the template's
        /// ignoring case and whitespace. A blank permission is allowed because resolution clears it
        /// when no shared folder remains. After that, the copy's named lists and permission are
        /// laid over a clone of the template and all fields are compared. Example: template groups
        /// {A, B} and copy {A} with other fields equal gives true, while copy {A, C} gives false.
        /// License offers are outside this set and must still match.
        /// </summary>
        internal static bool DifferenceMayBeMissingNamedItems(UserRoleDefinition safeTemplate, UserRoleDefinition safeCopy)
        {
            var copyPermission = (safeCopy.SharedFoldersPermission ?? string.Empty).Trim();
            if (!NameSubsetOf(safeCopy.SecurityGroups, safeTemplate.SecurityGroups)
                || !NameSubsetOf(safeCopy.DistributionLists, safeTemplate.DistributionLists)
                || !NameSubsetOf(safeCopy.Microsoft365Groups, safeTemplate.Microsoft365Groups)
                || !NameSubsetOf(safeCopy.SharedFolders, safeTemplate.SharedFolders)
                || (copyPermission.Length > 0
                    && !string.Equals(copyPermission, (safeTemplate.SharedFoldersPermission ?? string.Empty).Trim(), StringComparison.OrdinalIgnoreCase)))
            {
                return false;
            }

            // A fresh clone keeps the caller's template unchanged when its lists are replaced.
            var template = ToTravelSafe(safeTemplate);
            template.SecurityGroups = safeCopy.SecurityGroups;
            template.DistributionLists = safeCopy.DistributionLists;
            template.Microsoft365Groups = safeCopy.Microsoft365Groups;
            template.SharedFolders = safeCopy.SharedFolders;
            template.SharedFoldersPermission = safeCopy.SharedFoldersPermission;

            return TravelSafeEquals(template, safeCopy);
        }

        /// <summary>
        /// Used for hashing: turns null into empty, trims, and upper-cases with the invariant
        /// culture.
        /// </summary>
        internal static string Key(string value)
        {
            return (value ?? string.Empty).Trim().ToUpperInvariant();
        }

        /// <summary>
        /// Drops blank entries, folds case through Key, removes duplicates and sorts ordinally. For
        /// example, ["b", " A", "a", ""] becomes "A" and "B" joined by the unit separator.
        /// </summary>
        internal static string Names(string[] values)
        {
            return string.Join("\u001f", (values ?? Array.Empty<string>()).Select(Key).Where(v => v.Length > 0).Distinct().OrderBy(v => v, StringComparer.Ordinal));
        }

        internal static string CanonicalName(string value)
        {
            return (value ?? string.Empty).Trim();
        }

        /// <summary>
        /// Trims and ignores case for comparison without changing the stored text, unlike Key.
        /// </summary>
        internal static bool Same(string x, string y)
        {
            return string.Equals(CanonicalName(x), CanonicalName(y), StringComparison.OrdinalIgnoreCase);
        }

        internal static bool NameSetEquals(string[] x, string[] y)
        {
            return ToComparableSet(x ?? Array.Empty<string>()).SetEquals(ToComparableSet(y ?? Array.Empty<string>()));
        }

        /// <summary>
        /// Whitespace-only names are dropped and the set ignores case, so " sales " and "SALES"
        /// count once.
        /// </summary>
        internal static HashSet<string> ToComparableSet(string[] values)
        {
            return (values ?? Array.Empty<string>())
                .Select(v => (v ?? string.Empty).Trim())
                .Where(v => v.Length > 0)
                .ToHashSet(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A null or empty small list is a subset of any list.
        /// </summary>
        internal static bool NameSubsetOf(string[] small, string[] big)
        {
            return ToComparableSet(small).IsSubsetOf(ToComparableSet(big));
        }
    }
}
