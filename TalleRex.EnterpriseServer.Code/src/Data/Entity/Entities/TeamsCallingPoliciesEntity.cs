using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of TeamsCallingPolicies (the columns EsMapper copies to and from CallingPolicy).
    /// </summary>
    [Table("TeamsCallingPolicies")]
    public partial class TeamsCallingPoliciesEntity
    {
        public bool AllowPrivateCalling { get; set; }
        public bool AllowCallForwardingToUser { get; set; }
        public bool AllowCallForwardingToPhone { get; set; }
        public string AllowVoicemail { get; set; }
        public bool AllowCallGroups { get; set; }
        public bool AllowDelegation { get; set; }
        public bool PreventTollBypass { get; set; }
        public string BusyOnBusyEnabledType { get; set; }
        public bool AllowWebPSTNCalling { get; set; }
        [Key]
        public int Id { get; set; }
        public int TeamsUserPlanId { get; set; }
        public bool UseDefault { get; set; }
        public string OriginName { get; set; }
        public bool CanBeDefinedOnlyInsideOrg { get; set; }
        public string Name { get; set; }
    }
}
