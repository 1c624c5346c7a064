/*
 * One aggregated cost row for a user, organization item, resource group and category on a billing
 * year, month and day, with external cost, price and margin and the period start.
 */
using System;

namespace TalleRex.CoreEnterpriseServer.Base.Azure
{
    public class ConsumedReportSummarize
    {
        public int UserId { get; set; }

        public int OrganizationItemId { get; set; }
        public string ResourceGroup { get; set; }
        public string ResourceCategory { get; set; }

        public int BillingYear { get; set; }
        public int BillingMonth { get; set; }
        public int Day { get; set; }

        public double ExternalCost { get; set; }
        public double ExternalPrice { get; set; }
        public double Margin { get; set; }
        public DateTime BillingPeriodStartDate { get; set; }
    }
}
