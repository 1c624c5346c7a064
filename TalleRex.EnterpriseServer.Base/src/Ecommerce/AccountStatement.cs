/*
 * Builds one customer's statement for a billing period from a start balance, a charge list and a
 * payment list, and exposes totals and N2-formatted strings for display. Both lists are kept as
 * the references passed in, and every total is recomputed on each read, so later changes to those
 * lists show in all results. Charges are split into Azure ones, regrouped by invoice comment and
 * then by resource, and the rest.
 */
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Base.Ecommerce
{
    public class AccountStatement
    {
        private readonly List<AccountStatementCharge> _charges;

        public AccountStatement(UserInfo customer, DateTime billingPeriodStartDate, DateTime billingPeriodEndDate, decimal startBalance, List<AccountStatementCharge> charges, List<AccountStatementPayment> payments)
        {
            BillingPeriodStartDate = billingPeriodStartDate;
            // The end date is taken as exclusive: an end on the first of a month gives the last
            // day of the month before as the last date.
            BillingPeriodLastDate = billingPeriodEndDate.AddDays(-1);
            StartBalance = startBalance;
            this._charges = charges;
            Payments = payments;
            Customer = customer;
        }

        public UserInfo Customer { get; set; }
        public DateTime BillingPeriodStartDate { get; }
        /// <summary>
        /// Format "d" is the short date pattern of the current culture.
        /// </summary>
        public string BillingPeriodStartDateStr => BillingPeriodStartDate.ToString("d");
        public DateTime BillingPeriodLastDate { get; }
        public string BillingPeriodLastDateStr => BillingPeriodLastDate.ToString("d");
        public decimal StartBalance { get; }
        public string StartBalanceStr => $"{StartBalance:N2}";
        public List<AccountStatementPayment> Payments { get; }
        public string PaymentTotalStr => Payments.Sum(p => p.Amount).ToString("N2");

        public decimal EndBalance
        {
            get
            {
                var chargesSum = _charges.Sum(charge => charge.Amount);
                var paymentsSum = Payments.Sum(payment => payment.Amount);

                // Example: start 100.00, charges 30.00 and 20.00, and a payment of 40.00 give
                // 110.00; empty lists add zero.
                return StartBalance + chargesSum - paymentsSum;
            }
        }

        public string EndBalanceStr => $"{EndBalance:N2}";


        public List<AzureEcInvoice> AzureCharges
        {
            get
            {
                // Every IsAzure charge must carry a non-null AzureEcInvoice, or reading this
                // throws. Invoices sharing a Comment become one, with their item lists appended in
                // charge order into a new list.
                var azureCharges = _charges.Where(c => c.IsAzure).GroupBy(c => new { c.AzureEcInvoice.Comment })
                    .Select(cg => new AzureEcInvoice()
                    {
                        Comment = cg.Key.Comment,
                        Items = cg.Aggregate(new List<AzureEcInvoiceItem>(), (list, charge) =>
                        {
                            list.AddRange(charge.AzureEcInvoice.Items);
                            return list;
                        })
                    }).ToList();

                foreach (var azureCharge in azureCharges)
                {
                    // Items with the same ResourceId and ResourceUri merge into one: consumption
                    // and cost are summed, the period runs from the earliest start to the latest
                    // end, and the other fields come from the first item. Example: costs 1.25 and
                    // 2.50 for one resource give one item of 3.75.
                    azureCharge.Items = azureCharge.Items
                        .GroupBy(i => new { i.ResourceId, i.ResourceUri })
                        .Select(ig => new AzureEcInvoiceItem()
                        {
                            ResourceId = ig.Key.ResourceId,
                            ResourceUri = ig.Key.ResourceUri,
                            ConsumedBillable = ig.Sum(i => i.ConsumedBillable),
                            CostRounded = ig.Sum(i => i.CostRounded),
                            Currency = ig.First().Currency,
                            StartDateTime = ig.Min(i => i.StartDateTime),
                            EndDateTime = ig.Max(i => i.EndDateTime),
                            ResourceCategory = ig.First().ResourceCategory,
                            ResourceName = ig.First().ResourceName,
                            ResourceSubcategory = ig.First().ResourceSubcategory,
                            Unit = ig.First().Unit
                        })
                        .ToList();

                    // This amount comes from the merged item costs, not from the charges' Amount,
                    // which is what EndBalance sums.
                    azureCharge.Amount = azureCharge.Items.Sum(item => item.CostRounded);
                }

                return azureCharges;
            }
        }

        public string AzureChargesTotalStr => AzureCharges.Sum(c => c.Amount).ToString("N2");

        public List<AccountStatementCharge> CynedexSubscriptionsCharges => _charges.Where(c => !c.IsAzure).ToList();
        public string CynedexChargesStr => CynedexSubscriptionsCharges.Sum(c => c.Amount).ToString("N2");

        /// <summary>
        /// A negative start balance with no charges or payments still counts as empty, because only
        /// positive balances block it.
        /// </summary>
        public bool IsEmpty => !(EndBalance > 0) && !(StartBalance > 0) && !Payments.Any() && !_charges.Any();
    }
}
