/*
 * Outcome of renaming one user: old and new usernames, a success flag and error text.
 */
namespace TalleRex.EnterpriseServer.Base.Users
{
    public class PeerMigrationDetail
    {
        public int UserId { get; set; }
        public string OldUsername { get; set; }
        public string NewUsername { get; set; }
        public bool Success { get; set; }
        public string Error { get; set; }
    }
}
