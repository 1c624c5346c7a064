using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of TeamsMeetingBroadcastPolicies (the columns EsMapper copies to and from MeetingBroadcastPolicy).
    /// </summary>
    [Table("TeamsMeetingBroadcastPolicies")]
    public partial class TeamsMeetingBroadcastPoliciesEntity
    {
        public bool AllowBroadcastScheduling { get; set; }
        public bool AllowBroadcastTranscription { get; set; }
        public string BroadcastAttendeeVisibilityMode { get; set; }
        public string BroadcastRecordingMode { get; set; }
        [Key]
        public int Id { get; set; }
        public int TeamsUserPlanId { get; set; }
        public bool UseDefault { get; set; }
        public string OriginName { get; set; }
        public bool CanBeDefinedOnlyInsideOrg { get; set; }
        public string Name { get; set; }
    }
}
