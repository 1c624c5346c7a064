/*
 * Pairs an organization id and name with its customer name.
 */
namespace TalleRex.EnterpriseServer.Base.IpBan
{
    public class IpBanOrganizationInfo
    {
        public int OrganizationId { get; set; }
        public string OrganizationName { get; set; }
        public string CustomerName { get; set; }
    }
}
