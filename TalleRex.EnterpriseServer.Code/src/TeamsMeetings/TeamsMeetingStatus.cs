/*
 * Holds the string values a Teams meeting status can take, and one test over them.
 */
namespace TalleRex.EnterpriseServer.Code.TeamsMeetings
{
    /// <summary>
    /// Where the Teams meeting of an invite stands.
    /// </summary>
    public static class TeamsMeetingStatus
    {
        public const string Pending = "Pending";

        public const string Attached = "Attached";

        public const string SyncDirectionNotAllowed = "SyncDirectionNotAllowed";

        public const string NotFound = "NotFound";

        public const string Ambiguous = "Ambiguous";

        public const string Failed = "Failed";

        /// <summary>
        /// Ordinal and case-sensitive: only the exact values Pending and Attached return true, and
        /// null or "pending" return false.
        /// </summary>
        public static bool IsComing(string status) => status == Pending || status == Attached;
    }
}
