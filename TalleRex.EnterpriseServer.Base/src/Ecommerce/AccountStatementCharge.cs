/*
 * Holds one charge line of a statement, with an optional Azure invoice attached. Detail builds the
 * text shown for the line from the plan and add-on names.
 */
using TalleRex.EnterpriseServer.Base.Azure;

namespace TalleRex.EnterpriseServer.Base.Ecommerce
{
    public class AccountStatementCharge
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public decimal Amount { get; set; }
        public string AmountStr => $"{Amount:N2}";
        public int? Quantity { get; set; }
        public int SubscriptionId { get; set; }
        public DateTime CreatedAt { get; set; }
        public string PackagePlanName { get; set; }
        public string AddonPlanName { get; set; }
        public string AddonPlanDescription { get; set; }
        public string AddonComment { get; set; }
        public bool IsAzure { get; set; }
        public int? InvoiceId { get; set; }
        public int? AzureInvoiceId { get; set; }
        /// <summary>
        /// Must be set whenever IsAzure is true, because AccountStatement groups Azure charges by
        /// this invoice's Comment.
        /// </summary>
        public AzureEcInvoice AzureEcInvoice { get; set; }

        public string Detail
        {
            get
            {
                // Starts with the package plan name; a non-empty add-on name replaces it. Example:
                // add-on "X" with description "Y" and no comment gives "X/ Y".
                string detail = PackagePlanName;
                if (!string.IsNullOrEmpty(AddonPlanName))
                {
                    detail = AddonPlanName + (!string.IsNullOrEmpty(AddonPlanDescription)
                        ? "/ " + AddonPlanDescription
                        : "") + (!string.IsNullOrEmpty(AddonComment) ? "/ " + AddonComment : "");
                }

                return detail;
            }
        }
    }
}
