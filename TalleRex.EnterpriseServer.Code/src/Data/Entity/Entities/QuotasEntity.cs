using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of Quotas: a quota's id, its group and its name (e.g. "Mos.O." + an offer id).
    /// </summary>
    [Table("Quotas")]
    public class QuotasEntity
    {
        [Key]
        public int QuotaID { get; set; }
        public int GroupID { get; set; }
        public string QuotaName { get; set; }
    }
}
