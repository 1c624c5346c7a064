using System;

namespace TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles
{
    /// <summary>
    /// Normalised assignment source/action strings.
    /// </summary>
    public static class UserRoleAssignmentSources
    {
        /// <summary>
        /// Values are stored and compared as these exact strings, and each fits within MaxLength
        /// (32). Nothing in this class truncates to MaxLength or DetailMaxLength.
        /// </summary>
        public const string Manual = "Manual";
        public const string BulkAssign = "BulkAssign";
        public const string CreateWizard = "CreateWizard";
        public const string AutoMatch = "AutoMatch";
        public const string Telrivan = "Telrivan";
        public const string TemplatePush = "TemplatePush";
        public const string RecordOnly = "RecordOnly";
        public const string UserDeleted = "UserDeleted";

        /// <summary>Display name used for system actors.</summary>
        public const string SystemActorName = "System";

        /// <summary>Source used when none is given.</summary>
        public const string Legacy = "Legacy";

        /// <summary>Maximum length of a source/action value.</summary>
        public const int MaxLength = 32;

        /// <summary>Maximum length of the SourceDetail free text.</summary>
        public const int DetailMaxLength = 500;

        /// <summary>Normalises an action or free-text reason into one of the known sources.
        /// Anything unrecognised reads as <see cref="Manual"/>.
        /// </summary>
        public static string Parse(string text)
        {
            // Null and blank input become an empty string and fall through to Manual, not Legacy.
            // OrLegacy is what maps blank to Legacy.
            string t = (text ?? string.Empty).Trim();
            // SystemActorName is not in this list, so "System" reads as Manual.
            string[] known =
            {
                Manual, BulkAssign, CreateWizard, AutoMatch,
                Telrivan, TemplatePush, RecordOnly, UserDeleted, Legacy
            };
            foreach (string k in known)
            {
                // A case-insensitive exact match returns the canonical spelling, e.g. "bulkassign"
                // gives "BulkAssign".
                if (string.Equals(k, t, StringComparison.OrdinalIgnoreCase))
                {
                    return k;
                }
            }
            // Free-text reasons.
            if (t.IndexOf("telrivan", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                // The substring checks run in this order, so "Telrivan onboarding" gives Telrivan
                // and "automated wizard" gives AutoMatch.
                return Telrivan;
            }
            if (t.IndexOf("onboarding", StringComparison.OrdinalIgnoreCase) >= 0
                || t.IndexOf("automat", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return AutoMatch;
            }
            if (t.IndexOf("create user", StringComparison.OrdinalIgnoreCase) >= 0
                || t.IndexOf("wizard", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return CreateWizard;
            }
            return Manual;
        }

        /// <summary>Returns the trimmed source, else <see cref="Legacy"/>.</summary>
        public static string OrLegacy(string source)
        {
            // Trims but neither normalises nor shortens, so an unknown non-blank value comes back
            // as given.
            return string.IsNullOrWhiteSpace(source) ? Legacy : source.Trim();
        }
    }

    /// <summary>One currently-assigned role of a user plus provenance.</summary>
    public class UserRoleAssignmentInfo
    {
        public int UserRoleId { get; set; }
        public string UserRoleName { get; set; }
        public DateTime? AssignedDate { get; set; }
        public string AssignedBy { get; set; }
        public int? AssignedByUserId { get; set; }
        public string Source { get; set; }
        public string SourceDetail { get; set; }
    }

    /// <summary>One user in a role, provenance plus latest compliance result.</summary>
    public class UserRoleAssignedUser
    {
        public int AccountId { get; set; }
        public string DisplayName { get; set; }
        public string UserPrincipalName { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime? AssignedDate { get; set; }
        public string AssignedBy { get; set; }
        public int? AssignedByUserId { get; set; }
        public string Source { get; set; }
        public string SourceDetail { get; set; }
        public int IssueCount { get; set; }
        public int WarningCount { get; set; }
        public DateTime? CheckedDate { get; set; }
        public string Status { get; set; }
    }

    /// <summary>Role assignment history row.</summary>
    public class UserRoleAssignmentHistoryEntry
    {
        public int Id { get; set; }
        public int AccountId { get; set; }
        public string AccountDisplayName { get; set; }
        public int UserRoleId { get; set; }
        public string UserRoleName { get; set; }
        public string Action { get; set; }
        public string Source { get; set; }
        public string SourceDetail { get; set; }
        public int? ByUserId { get; set; }
        public string ByName { get; set; }
        public DateTime Date { get; set; }
    }
}
