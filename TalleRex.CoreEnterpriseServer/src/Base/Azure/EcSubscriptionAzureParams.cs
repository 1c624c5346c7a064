/*
 * Pairs a subscription id with an organization item id for Azure.
 */
namespace TalleRex.CoreEnterpriseServer.Base.Azure
{
    public class EcSubscriptionAzureParams
    {
        public int SubscriptionId { get; set; }
        public int OrganizationItemId { get; set; }
    }
}
