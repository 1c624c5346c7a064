/*
 * Carries one Azure invoice line: its time span, resource identity, consumed billable quantity and
 * rounded cost, with string views for display. Resource and ResourceGroup are parsed from
 * ResourceUri through ResourceHelper on every read, and Rate is cost divided by consumption.
 */
using System;
using TalleRex.CoreEnterpriseServer.Base.Ecommerce;

namespace TalleRex.CoreEnterpriseServer.Base.Azure
{
    public class AzureEcInvoiceItem
    {
        public int InvoiceId { get; set; }

        public DateTime StartDateTime { get; set; }
        public DateTime EndDateTime { get; set; }
        public string ResourceId { get; set; }
        public string ResourceUri { get; set; }

        /// <summary>
        /// ResourceUri must be set before this is read, because a null value makes the Split in
        /// ResourceHelper throw.
        /// </summary>
        public string Resource
        {
            get { return ResourceHelper.Resource(this.ResourceUri); }
        }

        public string ResourceGroup
        {
            get { return ResourceHelper.ResourceGroup(this.ResourceUri); }
        }

        public string ResourceCategory { get; set; }

        public string ResourceSubcategory { get; set; }

        public string ResourceName { get; set; }
        public string Unit { get; set; }

        public double ConsumedBillable { get; set; }
        /// <summary>
        /// Format 0.######## prints up to eight decimals and drops trailing zeros, so 1.50 prints
        /// as "1.5".
        /// </summary>
        public string ConsumedBillableStr => $"{ConsumedBillable:0.########}";

        public string Currency { get; set; }

        /// <summary>
        /// Cost related to ConsumedBillable
        /// </summary>
        public decimal CostRounded { get; set; }
        public string CostRoundedStr => $"{CostRounded:N2}";
        /// <summary>
        /// The ConsumedBillable &gt; 0 check avoids dividing by zero; for example, cost 12.50 over
        /// 5 units gives 2.5, and zero consumption gives 0.
        /// </summary>
        public double Rate => (double)(ConsumedBillable > 0 ? CostRounded / (decimal)ConsumedBillable : 0);
        public string RateStr => $"{Rate:N4}";

        public override string ToString()
        {
            return $"{InvoiceId}; {ResourceId}; {ResourceCategory}; {ResourceSubcategory}; {Resource}; {ConsumedBillable}{Unit}: {CostRounded}{Currency}";
        }

        public string Description => ResourceName + "/ " + Resource;
    }
}
