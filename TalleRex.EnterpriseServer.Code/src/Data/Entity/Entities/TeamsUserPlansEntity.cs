using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of TeamsUserPlans (the columns EsMapper copies to and from TeamsUserPlan).
    /// </summary>
    public partial class TeamsUserPlansEntity
    {
        [Key]
        public int Id { get; set; }
        public int ItemId { get; set; }
        public int CustomerId { get; set; }
        public string PlanName { get; set; }
        public int PlanType { get; set; }
        public bool IsDefault { get; set; }
        /// <summary>The plan's policies, one row each (their TeamsUserPlanId).</summary>
        [global::System.ComponentModel.DataAnnotations.Schema.ForeignKey(nameof(TeamsMeetingPoliciesEntity.TeamsUserPlanId))] public TeamsMeetingPoliciesEntity TeamsMeetingPolicies { get; set; }
        [global::System.ComponentModel.DataAnnotations.Schema.ForeignKey(nameof(TeamsMessagingPoliciesEntity.TeamsUserPlanId))] public TeamsMessagingPoliciesEntity TeamsMessagingPolicies { get; set; }
        [global::System.ComponentModel.DataAnnotations.Schema.ForeignKey(nameof(TeamsMeetingBroadcastPoliciesEntity.TeamsUserPlanId))] public TeamsMeetingBroadcastPoliciesEntity TeamsMeetingBroadcastPolicies { get; set; }
        [global::System.ComponentModel.DataAnnotations.Schema.ForeignKey(nameof(TeamsCallParkPoliciesEntity.TeamsUserPlanId))] public TeamsCallParkPoliciesEntity TeamsCallParkPolicies { get; set; }
        [global::System.ComponentModel.DataAnnotations.Schema.ForeignKey(nameof(TeamsCallingPoliciesEntity.TeamsUserPlanId))] public TeamsCallingPoliciesEntity TeamsCallingPolicies { get; set; }
        [global::System.ComponentModel.DataAnnotations.Schema.ForeignKey(nameof(TeamsCallerIdPoliciesEntity.TeamsUserPlanId))] public TeamsCallerIdPoliciesEntity TeamsCallerIdPolicies { get; set; }
        [global::System.ComponentModel.DataAnnotations.Schema.ForeignKey(nameof(TeamsChannelsPoliciesEntity.TeamsUserPlanId))] public TeamsChannelsPoliciesEntity TeamsChannelsPolicies { get; set; }
        [global::System.ComponentModel.DataAnnotations.Schema.ForeignKey(nameof(TeamsUpdateManagementPoliciesEntity.TeamsUserPlanId))] public TeamsUpdateManagementPoliciesEntity TeamsUpdateManagementPolicies { get; set; }
        [global::System.ComponentModel.DataAnnotations.Schema.ForeignKey(nameof(TeamsEmergencyCallingPoliciesEntity.TeamsUserPlanId))] public TeamsEmergencyCallingPoliciesEntity TeamsEmergencyCallingPolicies { get; set; }
        [global::System.ComponentModel.DataAnnotations.Schema.ForeignKey(nameof(TeamsDialPlansEntity.TeamsUserPlanId))] public TeamsDialPlansEntity TeamsDialPlans { get; set; }
        [global::System.ComponentModel.DataAnnotations.Schema.ForeignKey(nameof(TeamsOnlineVoiceRoutingPoliciesEntity.TeamsUserPlanId))] public TeamsOnlineVoiceRoutingPoliciesEntity TeamsOnlineVoiceRoutingPolicies { get; set; }
        [global::System.ComponentModel.DataAnnotations.Schema.ForeignKey(nameof(TeamsEmergencyCallRoutingPoliciesEntity.TeamsUserPlanId))] public TeamsEmergencyCallRoutingPoliciesEntity TeamsEmergencyCallRoutingPolicies { get; set; }
    }
}
