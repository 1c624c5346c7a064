/*
 * Compliance snapshot of one organization item: its ID, its name and an array of column value
 * snapshots.
 */
namespace TalleRex.EnterpriseServer.Base.Users
{
    public class SecurityComplianceOrgSnapshot
    {
        public int OrgItemId { get; set; }
        public string OrganizationName { get; set; }
        public SecurityComplianceDataColumnValueSnapshot[] Columns { get; set; }
    }
}
