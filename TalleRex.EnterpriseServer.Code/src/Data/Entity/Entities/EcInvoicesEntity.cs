using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of EcInvoices with the columns WellsFargoController reads and sets when an ACH payment is returned
    /// (the invoice is owed again in full). TalleRex.EnterpriseServer.DataBase holds no CREATE of the table; the names are the ones the callers use.
    /// </summary>
    public partial class EcInvoicesEntity
    {
        [Key]
        public int Id { get; set; }
        public decimal Amount { get; set; }
        public decimal UnpaidAmount { get; set; }
    }
}
