using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of TeamsEmergencyNumbers (columns as 018's migrations create them).
    /// </summary>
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
