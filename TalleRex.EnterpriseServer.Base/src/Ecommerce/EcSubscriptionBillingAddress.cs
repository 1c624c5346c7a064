/*
 * Holds the billing address and email stored for one subscription of a user.
 */
namespace TalleRex.EnterpriseServer.Base.Ecommerce
{
    public class EcSubscriptionBillingAddress
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public int SubscriptionId { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string State { get; set; }
        public string Street { get; set; }
        public string Zip { get; set; }
        public string Email { get; set; }
    }
}
