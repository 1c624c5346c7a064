using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of TeamsOnlineVoiceRoutingPolicies (columns as TalleRex.EnterpriseServer.DataBase's migrations create them).
    /// </summary>
    [Table("TeamsOnlineVoiceRoutingPolicies")]
    public partial class TeamsOnlineVoiceRoutingPoliciesEntity
    {
        [Key]
        public int Id { get; set; }
        public string Description { get; set; }
        public int TeamsUserPlanId { get; set; }
        public bool UseDefault { get; set; }
        [global::System.ComponentModel.DataAnnotations.Schema.ForeignKey(nameof(TeamsOnlinePstnUsagesEntity.OnlineVoiceRoutingPolicyId))] public List<TeamsOnlinePstnUsagesEntity> TeamsOnlinePstnUsages { get; set; }
    }
}
