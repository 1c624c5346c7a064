using Microsoft.EntityFrameworkCore;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of EcInvoicePayments (the part of an invoice a transaction paid) with the columns WellsFargoController
    /// reads and sets; EcommerceDataProvider inserts the rows (userId, invoiceId, transactionId, amount).
    /// </summary>
    [PrimaryKey(nameof(InvoiceId), nameof(TransactionId))]
    public partial class EcInvoicePaymentsEntity
    {
        public int InvoiceId { get; set; }
        public int TransactionId { get; set; }
        public decimal Amount { get; set; }
    }
}
