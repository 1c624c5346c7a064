/*
 * Holds one organization's Azure billing start date, which may be unset, and whether it already
 * has Azure invoices.
 */
namespace TalleRex.EnterpriseServer.Base.Ecommerce
{
    public class EcAzureBillingStartDate
    {
        public int OrganizationItemId { get; set; }
        public string OrganizationName { get; set; }
        public DateTime? StartDate { get; set; }
        public bool HasAzureInvoices { get; set; }
    }
}
