using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.UserRoles
{
    /// <summary>
    /// Maps the legacy mailbox type value and Regular onto one canonical value.
    /// </summary>
    public static class UserRoleMailboxType
    {
        // The legacy mailbox type value and Regular(21) are collapsed into one canonical value
        // before comparing.
        private const int Legacy = 7;
        /// <summary>
        /// Normalize(7) is 21 and HashValue(21) is 7, so both codes share one hash and compare
        /// equal in AreEqual.
        /// </summary>
        private const int Regular = 21;

        public static int? Normalize(int? mailboxType) => mailboxType == Legacy ? Regular : mailboxType;

        // Regular is hashed as the legacy value; a missing value hashes as 0.
        public static int HashValue(int? mailboxType) => mailboxType == Regular ? Legacy : (mailboxType ?? 0);

        /// <summary>
        /// A missing value compares as 0, so null equals 0 but never equals 7 or 21.
        /// </summary>
        public static bool AreEqual(int? a, int? b) => Normalize(a ?? 0) == Normalize(b ?? 0);
    }

    /// <summary>
    /// Pure rule-matching logic, separated from data access so it can be exercised in isolation.
    /// </summary>
    public static class UserRoleMatcher
    {
        /// <summary>
        /// A rule with no conditions must be rejected: one authored by hand with no conditions
        /// would otherwise match everyone, and the lowest-id winner would silently hand the
        /// same role to the whole directory.
        /// </summary>
        public static bool HasConditions(UserRoleDefinition role) =>
            !string.IsNullOrWhiteSpace(role.JobTitle) || !string.IsNullOrWhiteSpace(role.Department)
                || role.LocationId.HasValue;

        /// <summary>
        /// Every condition present on the rule must match; absent conditions are wildcards.
        /// Matching is case-insensitive and trims surrounding whitespace.
        /// </summary>
        public static bool Matches(UserRoleDefinition role, string jobTitle, string department, int? locationId)
        {
            // A null rule or one with no conditions never matches, even when every input is empty.
            if (role == null || !HasConditions(role))
            {
                return false;
            }

            if (!string.IsNullOrWhiteSpace(role.JobTitle) && !TextEquals(role.JobTitle, jobTitle))
            {
                return false;
            }
            if (!string.IsNullOrWhiteSpace(role.Department) && !TextEquals(role.Department, department))
            {
                return false;
            }
            // A missing user location is compared as 0, so a rule with LocationId 0 matches a user
            // without a location.
            if (role.LocationId.HasValue && role.LocationId.Value != (locationId ?? 0))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns all matching rules, lowest id first, then by name.
        /// Callers take the first element to resolve a single role.
        /// </summary>
        public static UserRoleDefinition[] FindMatches(
            IEnumerable<UserRoleDefinition> roles, string jobTitle, string department, int? locationId)
        {
            // A null rule list yields an empty array; a tie on Id falls back to a case-insensitive
            // name order, with null names sorting as empty.
            return (roles ?? Enumerable.Empty<UserRoleDefinition>())
                .Where(r => Matches(r, jobTitle, department, locationId))
                .OrderBy(r => r.Id)
                .ThenBy(r => r.Name ?? string.Empty, global::System.StringComparer.OrdinalIgnoreCase)
                .ToArray();
        }

        private static bool TextEquals(string a, string b)
        {
            // Null and whitespace-only input both become empty, so " Sales " matches "sales" but a
            // required title never matches a blank one.
            return string.Equals((a ?? string.Empty).Trim(), (b ?? string.Empty).Trim(), global::System.StringComparison.OrdinalIgnoreCase);
        }
    }
}
