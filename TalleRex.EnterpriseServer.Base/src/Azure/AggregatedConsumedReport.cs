using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace TalleRex.EnterpriseServer.Base.Azure
{
    /// <summary>
    /// An organization's Azure consumption over several billing months: per month, per resource
    /// group, per resource category, the prices summed from the monthly consumed reports.
    /// </summary>
    public class AggregatedConsumedReport
    {
        public int OrganizationItemId { get; set; }
        public string OrganizationName { get; set; }
        public string CustomerName { get; set; }
        public string CompanyName { get; set; }
        public string SubscriptionId { get; set; }
        public string SubscriptionFriendlyName { get; set; }
        public double Budget { get; set; }
        public string Currency { get; set; }

        public List<AggregatedConsumedReportItem> Items { get; set; } = new List<AggregatedConsumedReportItem>();
    }

    /// <summary>One billing month of an aggregated report.</summary>
    public class AggregatedConsumedReportItem
    {
        public int BillingMonth { get; set; }
        public int BillingYear { get; set; }

        /// <summary>The month as a report row names it, e.g. "Jan 2025".</summary>
        public string Month => BillingMonth < 1 || BillingMonth > 12 ? null
            : new DateTime(BillingYear, BillingMonth, 1).ToString("MMM yyyy", CultureInfo.InvariantCulture);

        public double ExternalPrice => Items.Sum(i => i.ExternalPrice);

        public List<AggregatedConsumedReportResourceGroupItem> Items { get; set; } = new List<AggregatedConsumedReportResourceGroupItem>();
    }

    /// <summary>A resource group's consumption in one month.</summary>
    public class AggregatedConsumedReportResourceGroupItem
    {
        public string ResourceGroup { get; set; }

        public double ExternalPrice => Items.Sum(i => i.ExternalPrice);

        public List<AggregatedConsumedReportCategoryItem> Items { get; set; } = new List<AggregatedConsumedReportCategoryItem>();
    }

    /// <summary>A resource category and subcategory's consumption in a resource group and month.</summary>
    public class AggregatedConsumedReportCategoryItem
    {
        public string ResourceCategory { get; set; }
        public string ResourceSubcategory { get; set; }

        /// <summary>The column name of the pair: "category / subcategory", or the category alone.</summary>
        public string CategorySubCategory => string.IsNullOrEmpty(ResourceSubcategory)
            ? ResourceCategory
            : ResourceCategory + " / " + ResourceSubcategory;

        public double Margin { get; set; }
        public double ExternalPrice { get; set; }
        public double ExternalCost { get; set; }
    }
}
