/*
 * Builds one customer's statement for a billing period from a start balance, a charge list and a
 * payment list, and exposes the figures both as numbers and as preformatted strings. No total is
 * cached: the end balance, the regrouped Azure invoices and the charge totals are all recomputed
 * from the two lists on every property read. Charges flagged IsAzure are merged into one invoice
 * per comment with one line per resource. All other charges are returned by
 * CynedexSubscriptionsCharges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.CoreEnterpriseServer.Base.Azure;

namespace TalleRex.CoreEnterpriseServer.Base.Ecommerce
{
    public class AccountStatement
    {
        /// <summary>
        /// Holds the caller's list itself, not a copy. A null list makes the LINQ sums below throw
        /// ArgumentNullException.
        /// </summary>
        private readonly List<AccountStatementCharge> _charges;

        public UserInfo Customer { get; set; }
        public DateTime BillingPeriodStartDate { get; private set; }
        public string BillingPeriodStartDateStr
        {
            get
            {
                // "d" is the current culture's short date pattern, so the text depends on the
                // server's culture.
                return BillingPeriodStartDate.ToString("d");
            }
        }
        public DateTime BillingPeriodLastDate { get; private set; }
        public string BillingPeriodLastDateStr
        {
            get
            {
                return BillingPeriodLastDate.ToString("d");
            }
        }
        public decimal StartBalance { get; }
        public string StartBalanceStr
        {
            get
            {
                // N2 gives two decimals with group separators; for example, 1234.5 becomes
                // 1,234.50 under an English culture.
                return $"{StartBalance:N2}";
            }
        }
        public List<AccountStatementPayment> Payments { get; }

        public string PaymentTotalStr
        {
            get
            {
                return Payments.Sum(p=>p.Amount).ToString("N2");
            }
        }


        public AccountStatement(UserInfo customer, DateTime billingPeriodStartDate, DateTime billingPeriodEndDate, decimal startBalance, List<AccountStatementCharge> charges, List<AccountStatementPayment> payments)
        {
            BillingPeriodStartDate = billingPeriodStartDate;
            // The end date passed in is exclusive, so one day is removed to show the last day
            // actually billed. An end on the first of a month displays as the last day of the
            // previous month.
            BillingPeriodLastDate = billingPeriodEndDate.AddDays(-1);
            StartBalance = startBalance;
            _charges = charges;
            Payments = payments;
            Customer = customer;
        }

        public decimal EndBalance
        {
            get
            {
                decimal charges = _charges.Sum(charge => charge.Amount);
                decimal payments = Payments.Sum(payment => payment.Amount);
                
                // Example: start 100, charges 50 and 25, payments 30 gives 100 + 75 - 30 = 145.
                return StartBalance + charges - payments;
            }
        }

        public string EndBalanceStr
        {
            get
            {
                return $"{EndBalance:N2}";
            }
        }

        public List<AzureEcInvoice> AzureCharges
        {
            get
            {
                // Azure charges that share an invoice Comment become one invoice. The Aggregate
                // seed creates a new list for each group, and every charge's items are appended to
                // it.
                var azureInvoices =_charges.Where(c=>c.IsAzure).GroupBy(c=> new {c.AzureEcInvoice.Comment})
                    .Select
                    (
                        cg => new AzureEcInvoice
                        {
                            Comment = cg.Key.Comment,
                            Items = cg.Aggregate(new List<AzureEcInvoiceItem>(), (list, charge) =>
                            {
                                list.AddRange(charge.AzureEcInvoice.Items);
                                return list;
                            })
                        }
                    ).ToList();

                foreach (var azureInvoice in azureInvoices)
                {
                    // Items are merged per ResourceId and ResourceUri pair. Usage and cost are
                    // summed, the period is widened from the earliest start to the latest end, and
                    // the descriptive fields come from the first item. For example, two items for
                    // one resource costing 1.20 and 0.80 become one item costing 2.00.
                    azureInvoice.Items = azureInvoice.Items.GroupBy(i => new {i.ResourceId, i.ResourceUri})
                        .Select(ig => new AzureEcInvoiceItem
                        {
                            ResourceId = ig.Key.ResourceId,
                            ResourceUri = ig.Key.ResourceUri,
                            ConsumedBillable = ig.Sum(i=>i.ConsumedBillable),
                            CostRounded = ig.Sum(i=>i.CostRounded),
                            Currency = ig.First().Currency,
                            StartDateTime = ig.Min(i=>i.StartDateTime),
                            EndDateTime = ig.Max(i=>i.EndDateTime),
                            ResourceCategory = ig.First().ResourceCategory,
                            ResourceName = ig.First().ResourceName,
                            ResourceSubcategory = ig.First().ResourceSubcategory,
                            Unit = ig.First().Unit
                        }).ToList();
                    // The amount comes from the merged item costs, not from the charges' own
                    // Amount values.
                    azureInvoice.Amount =  azureInvoice.Items.Sum(item => item.CostRounded);
                }
                return azureInvoices;
            }
        }

        public string AzureChargesTotalStr
        {
            get { return AzureCharges.Sum(c => c.Amount).ToString("N2"); }    
        }

        public List<AccountStatementCharge> CynedexSubscriptionsCharges => _charges.Where(c => c.IsAzure == false).ToList();

        public string CynedexChargesStr
        {
            get
            {
                return CynedexSubscriptionsCharges.Sum(c => c.Amount).ToString("N2");
            }
        }

        /// <summary>
        /// With no charges and no payments, EndBalance equals StartBalance. So this is true only
        /// for a statement with no entries and a start balance of zero or less.
        /// </summary>
        public bool IsEmpty => EndBalance <= 0 && StartBalance <= 0 && Payments.Any() == false && _charges.Any() == false;
    }
}
