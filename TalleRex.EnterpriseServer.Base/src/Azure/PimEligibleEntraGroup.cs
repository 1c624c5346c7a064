/*
 * Stores one group id and display name against an OrgItemId, as a row with its own Id.
 */
namespace TalleRex.EnterpriseServer.Base.Azure
{
    public class PimEligibleEntraGroup
    {
        public int Id { get; set; }
        public int OrgItemId { get; set; }
        public string GroupId { get; set; }
        public string GroupDisplayName { get; set; }
    }
}
