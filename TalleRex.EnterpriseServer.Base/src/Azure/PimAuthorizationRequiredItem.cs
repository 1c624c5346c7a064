/*
 * Records one access item id and its PimAccessItemType against an OrgItemId, as a row with its own
 * Id.
 */
namespace TalleRex.EnterpriseServer.Base.Azure
{
    public class PimAuthorizationRequiredItem
    {
        public int Id { get; set; }
        public int OrgItemId { get; set; }

        public string AccessItemId { get; set; }
        public PimAccessItemType AccessItemType { get; set; }
    }
}
