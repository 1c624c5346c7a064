using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.Azure
{
    /// <summary>
    /// An e-commerce invoice raised for an organisation's Azure usage (the AzureEcInvoices table),
    /// with its usage lines in Items. The data provider fills Items
    /// from AzureEcInvoiceItems after reading the invoice, and the account statement groups
    /// invoices by Comment and sums Amount.
    /// </summary>
    [Serializable]
    public class AzureEcInvoice
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public int OrganizationItemId { get; set; }
        public decimal Amount { get; set; }
        public string Currency { get; set; }
        public int? TransactionId { get; set; }
        public string Comment { get; set; }
        public int EcInvoiceId { get; set; }
        public DateTime AddingTime { get; set; }
        public List<AzureEcInvoiceItem> Items { get; set; } = new List<AzureEcInvoiceItem>();
    }
}
