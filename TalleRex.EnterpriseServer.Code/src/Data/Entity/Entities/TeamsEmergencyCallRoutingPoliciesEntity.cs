using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of TeamsEmergencyCallRoutingPolicies (columns as TalleRex.EnterpriseServer.DataBase's migrations create them).
    /// </summary>
    [Table("TeamsEmergencyCallRoutingPolicies")]
    public partial class TeamsEmergencyCallRoutingPoliciesEntity
    {
        [Key]
        public int Id { get; set; }
        public string Description { get; set; }
        public bool AllowEnhancedEmergencyServices { get; set; }
        public int TeamsUserPlanId { get; set; }
        public bool UseDefault { get; set; }
        [global::System.ComponentModel.DataAnnotations.Schema.ForeignKey(nameof(TeamsEmergencyNumbersEntity.EmergencyCallRoutingPolicyId))] public List<TeamsEmergencyNumbersEntity> TeamsEmergencyNumbers { get; set; }
    }
}
