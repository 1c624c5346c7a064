/*
 * Carries one IP address with its customer, location and organization, plus free comments.
 */
namespace TalleRex.EnterpriseServer.Base.IpBan
{
    public class IpBanAddressInfo
    {
        public string CustomerName { get; set; }
        public string LocationName { get; set; }
        public int OrganizationId { get; set; }
        public string OrganizationName { get; set; }
        public string Comments { get; set; }
        public string IpAddress { get; set; }
    }
}
