/*
 * Maps a user-role check outcome to one of five status strings, where None is the empty string.
 */
namespace TalleRex.Providers.Base.HostedSolution
{
    public static class UserRolesGridStatus
    {
        public const string None = "";
        public const string NotChecked = "NotChecked";
        public const string UpToDate = "UpToDate";
        public const string Issues = "Issues";
        public const string CouldNotVerify = "CouldNotVerify";

        /// <summary>
        /// The checks run in order, so issues outrank warnings: roles true, issueCount 0 and
        /// warningCount 2 give CouldNotVerify, and a null issueCount gives NotChecked.
        /// </summary>
        public static string Get(bool hasUserRoles, int? issueCount, int warningCount)
        {
            if (!hasUserRoles)
            {
                return None;
            }

            if (!issueCount.HasValue)
            {
                return NotChecked;
            }

            if (issueCount.Value > 0)
            {
                return Issues;
            }

            if (warningCount > 0)
            {
                return CouldNotVerify;
            }

            return UpToDate;
        }
    }
}
