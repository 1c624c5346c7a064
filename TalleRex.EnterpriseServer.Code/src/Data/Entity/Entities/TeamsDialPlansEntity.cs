using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of TeamsDialPlans (columns as TalleRex.EnterpriseServer.DataBase's migrations create them).
    /// </summary>
    [Table("TeamsDialPlans")]
    public partial class TeamsDialPlansEntity
    {
        [Key]
        public int Id { get; set; }
        public string Description { get; set; }
        public string ExternalAccessPrefix { get; set; }
        public bool OptimizeDeviceDialing { get; set; }
        public int TeamsUserPlanId { get; set; }
        public bool UseDefault { get; set; }
        [global::System.ComponentModel.DataAnnotations.Schema.ForeignKey(nameof(TeamsNormalizationRulesEntity.DialPlanId))] public List<TeamsNormalizationRulesEntity> TeamsNormalizationRules { get; set; }
    }
}
