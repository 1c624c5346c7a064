using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of TeamsEmergencyNumbers (columns as TalleRex.EnterpriseServer.DataBase's migrations create them).
    /// </summary>
    [Table("TeamsEmergencyNumbers")]
    public partial class TeamsEmergencyNumbersEntity
    {
        [Key]
        public int Id { get; set; }
        public string EmergencyDialString { get; set; }
        public string EmergencyDialMask { get; set; }
        public string OnlinePstnUsage { get; set; }
        public int EmergencyCallRoutingPolicyId { get; set; }
    }
}
