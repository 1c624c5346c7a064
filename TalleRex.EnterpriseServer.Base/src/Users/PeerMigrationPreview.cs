/*
 * Preview row for a username change: current and proposed usernames, the user's first and last
 * name, the organization email, and an optional customer ID with an alias.
 */
namespace TalleRex.EnterpriseServer.Base.Users
{
    public class PeerMigrationPreview
    {
        public int UserId { get; set; }
        public string CurrentUsername { get; set; }
        public string ProposedUsername { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string OrgUserEmail { get; set; }
        public int? CustomerId { get; set; }
        public string CustomerAlias { get; set; }
    }
}
