using System;
using TalleRex.EnterpriseServer.Base.Ecommerce;

namespace TalleRex.EnterpriseServer.Code.Ecommerce
{
    /// <summary>
    /// A subscription row as EcommerceDataProvider's billing queries read it (GetNeedInvoiceSubscriptions,
    /// GetNeedChargeSubscriptions): the EcSubscriptions columns plus the payment-profile type (own profile,
    /// else the parent's) and, for invoicing, the latest pre-bill date of the uninvoiced charges; the billing
    /// policy's pre-bill and bill-through days are set on it after reading.
    /// </summary>
    public class SubscriptionExt : Subscription
    {
        /// <summary>ProfileType of the subscription's payment profile, else of its parent subscription's.</summary>
        public PaymentProfileType PaymentProfileType { get; set; }

        /// <summary>Latest InvoiceDate of the subscription's uninvoiced charge transactions (null when none carries one).</summary>
        public DateTimeOffset? InvoiceDate { get; set; }

        /// <summary>Days before NextBillingAt at which a period is charged and invoiced.</summary>
        public double PreBillDays { get; private set; }

        /// <summary>Days ahead of now up to which periods are billed in one run.</summary>
        public int BillThruDays { get; private set; }

        public void SetPreBillDays(double preBillDays) => PreBillDays = preBillDays;

        public void SetBillThruDays(int billThruDays) => BillThruDays = billThruDays;
    }
}
