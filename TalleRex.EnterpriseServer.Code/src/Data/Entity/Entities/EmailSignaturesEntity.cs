using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of EmailSignatures: an e-mail signature of an organization (ItemID).
    /// </summary>
    public partial class EmailSignaturesEntity
    {
        [Key]
        [Column("id")]
        public int ID { get; set; }
        public int ItemID { get; set; }
    }
}
