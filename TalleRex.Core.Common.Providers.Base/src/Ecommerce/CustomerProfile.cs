/*
 * Carries a customer profile's id, description and email; the profile id is a string, while the
 * merchant-side customer id is an int.
 */
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.Ecommerce
{
    [AutoDataContract]
    public class CustomerProfile
    {
        public string CustomerProfileId { get; set; }
        public string Description { get; set; }
        public string Email { get; set; }
        public int MerchantCustomerId { get; set; }
    }
}
