/*
 * Adds a SubscriptionsCount to the Chargify PaymentProfile; GetBase copies back only the base
 * PaymentProfile properties into a new object.
 */
using TalleRex.Providers.Chargify.Entities;

namespace TalleRex.EnterpriseServer
{
    public class BrilalinPaymentProfile : TalleRex.Providers.Chargify.Entities.PaymentProfile
    {
        public PaymentProfile GetBase() => BrilalinEntityHelper.GetBase<BrilalinPaymentProfile, PaymentProfile>(this);
        public int SubscriptionsCount { get; set; }

    }
}
