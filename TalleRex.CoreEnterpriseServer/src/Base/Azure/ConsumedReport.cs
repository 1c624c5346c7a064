/*
 * One organization's consumption for a billing period, with its warning and suspend thresholds,
 * budget, customer details and subscription details. ConsumedCost and ConsumedCostForProvider are
 * recomputed from ReportItems on every read, summing each item's tier-based price and cost.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Core.Common.HostedSolution;

namespace TalleRex.CoreEnterpriseServer.Base.Azure
{
    public class ConsumedReport
    {
        public int OrganizationItemId { get; set; }
        public string OrganizationName { get; set; }

        public string EmailForNotifications { get; set; }

        public double WarningPercentage { get; set; }
        public double SuspendPercentage { get; set; }
        public bool AutomaticallySuspendSubscription { get; set; }

        public double Budget { get; set; }

        /// <summary>
        /// This total includes margin, while ConsumedCostForProvider sums cost without it; both
        /// return 0 for an empty list.
        /// </summary>
        public double ConsumedCost => ReportItems.Sum(item => item.ExternalPrice);

        public double ConsumedCostForProvider => ReportItems.Sum(item => item.ExternalCost);

        public string Currency { get; set; }

        public DateTime BillingPeriodStartDate { get; set; }
        public DateTime BillingPeriodEndDate { get; set; }

        public List<ConsumedReportItem> ReportItems { get; set; }

        public ConsumedReport()
        {
            // The list starts empty so both sums work before any item is added.
            ReportItems = new List<ConsumedReportItem>();
        }

        public string CustomerName { get; set; }
        public string CompanyName { get; set; }

        public string SubscriptionId { get; set; }

        public string SubscriptionFriendlyName { get; set; }
        public MosSubscriptionState SubscriptionState { get; set; }
        public bool NeedSendReportToCustomer { get; set; }
        public string CustomerEmail { get; set; }
    }
}
