using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of TeamsMeetingPolicies (the columns EsMapper copies to and from MeetingPolicy).
    /// </summary>
    [Table("TeamsMeetingPolicies")]
    public partial class TeamsMeetingPoliciesEntity
    {
        public bool AllowMeetNow { get; set; }
        public bool AllowOutlookAddIn { get; set; }
        public bool AllowChannelMeetingScheduling { get; set; }
        public bool AllowPrivateMeetingScheduling { get; set; }
        public bool AllowTranscription { get; set; }
        public bool AllowCloudRecording { get; set; }
        public string IPAudioMode { get; set; }
        public string IPVideoMode { get; set; }
        public bool AllowIPVideo { get; set; }
        public bool AllowNDIStreaming { get; set; }
        public int MediaBitRateKb { get; set; }
        public string ScreenSharingMode { get; set; }
        public bool AllowParticipantGiveRequestControl { get; set; }
        public bool AllowExternalParticipantGiveRequestControl { get; set; }
        public bool AllowPowerPointSharing { get; set; }
        public bool AllowWhiteboard { get; set; }
        public bool AllowSharedNotes { get; set; }
        public bool AllowAnonymousUsersToStartMeeting { get; set; }
        public string DesignatedPresenterRoleMode { get; set; }
        public string AutoAdmittedUsers { get; set; }
        public bool AllowPSTNUsersToBypassLobby { get; set; }
        public bool AllowPrivateMeetNow { get; set; }
        public string LiveCaptionsEnabledType { get; set; }
        public string MeetingChatEnabledType { get; set; }
        [Key]
        public int Id { get; set; }
        public int TeamsUserPlanId { get; set; }
        public bool UseDefault { get; set; }
        public string OriginName { get; set; }
        public bool CanBeDefinedOnlyInsideOrg { get; set; }
        public string Name { get; set; }
    }
}
