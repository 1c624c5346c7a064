using System;

namespace TalleRex.EnterpriseServer.Base.Ecommerce
{
    /// <summary>
    /// Billing summary for one user.
    /// </summary>
    public class SubscriptionsBriefInfo
    {
        public int UserId { get; set; }
        public decimal CurrentBalance { get; set; }
        public decimal InvoicesAmountPastDue { get; set; }
        public int OpenInvoices { get; set; }
        public DateTime NextBillingDateTime { get; set; }
        public decimal NextBillingAmount { get; set; }
        public decimal NotAppliedPaymentsAmount { get; set; }
        // Set by EcommerceController from EcommerceDataProvider.HasActiveSubscriptions.
        public bool HasActiveSubscriptions { get; set; }
    }
}
