/*
 * Adds mapping-user and payment-type fields to the Chargify Customer; SameAsMappingUser defaults
 * to true, and GetBase copies back only base Customer properties.
 */
using TalleRex.Providers.Chargify.Entities;

namespace TalleRex.EnterpriseServer
{
    public class BrilalinCustomer : TalleRex.Providers.Chargify.Entities.Customer
    {
        public bool SameAsMappingUser { get; set; } = true;
        public int MappingUserId { get; set; }
        public PaymentType PaymentType { get; set; }
        public Customer GetBase() => BrilalinEntityHelper.GetBase<BrilalinCustomer, Customer>(this);
    }
}
