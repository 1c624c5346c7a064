using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of EcSubscriptionBillingAddresses: the billing address of a user's subscription.
    /// </summary>
    public partial class EcSubscriptionBillingAddressesEntity
    {
        [Key]
        public int Id { get; set; }
        public int UserId { get; set; }
        public int SubscriptionId { get; set; }
    }
}
