using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of TeamsUsers (the columns EsMapper copies to and from TeamsUser).
    /// </summary>
    public partial class TeamsUsersEntity
    {
        [Key]
        public int Id { get; set; }
        public int AccountId { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime ModifiedDate { get; set; }
        public string SipAddress { get; set; }
        public string UserPrincipalName { get; set; }
        public string DisplayName { get; set; }
        public string LineUri { get; set; }
        public Guid ObjectId { get; set; }
        public string Identity { get; set; }
        public string CallingLineIdentity { get; set; }
        public string TeamsCallingPolicy { get; set; }
        public string TeamsCallParkPolicy { get; set; }
        public string TeamsChannelsPolicy { get; set; }
        public string TeamsMeetingBroadcastPolicy { get; set; }
        public string TeamsMeetingPolicy { get; set; }
        public string TeamsMessagingPolicy { get; set; }
        public string TeamsUpdateManagementPolicy { get; set; }
        public string TeamsEmergencyCallingPolicy { get; set; }
        public string TenantDialPlan { get; set; }
        public string OnlineVoiceRoutingPolicy { get; set; }
        public string TeamsEmergencyCallRoutingPolicy { get; set; }
        public int TeamsUserPlanId { get; set; }
    }
}
