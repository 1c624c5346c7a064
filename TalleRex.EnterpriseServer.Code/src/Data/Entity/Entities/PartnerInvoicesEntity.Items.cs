using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class PartnerInvoicesEntity
    {
        /// <summary>The invoice's lines (PartnerInvoiceItems.InvoiceNumber = Id).</summary>
        [InverseProperty(nameof(PartnerInvoiceItemsEntity.InvoiceNumberNavigation))]
        public ICollection<PartnerInvoiceItemsEntity> PartnerInvoiceItems { get; set; } = new List<PartnerInvoiceItemsEntity>();
    }
}
