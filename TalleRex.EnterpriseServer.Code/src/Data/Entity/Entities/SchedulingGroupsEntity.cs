using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of SchedulingGroups (columns as TalleRex.EnterpriseServer.DataBase's migrations create them).
    /// </summary>
    public partial class SchedulingGroupsEntity
    {
        [Key]
        public int SchedulingGroupId { get; set; }
        public string Name { get; set; }
        public bool UseAllBoards { get; set; }
        public string ConnectWiseBoardIds { get; set; }
        public string ConnectWiseMemberIds { get; set; }
        public int Type { get; set; }
        public int MaxNumberOfLunchesAtOneTime { get; set; }
        public int UserID { get; set; }
        public string Description { get; set; }
        public string RestrictedConnectWiseBoardsIds { get; set; }
        public bool PreferSameOwnerForContactTickets { get; set; }
        public string GroupTasks { get; set; }
        public bool RouteAll { get; set; }
        public bool ResolutionNoteIfClosed { get; set; }
        public string PendingStatus { get; set; }
        public string SchedulingStatus { get; set; }
        public string SchedulingPriorities { get; set; }
        public string ImmediateWorkStatus { get; set; }
        public string ImmediateWorkPriorities { get; set; }
        public bool AssignOwner { get; set; }
        public bool ScheduleOnCalendar { get; set; }
        public bool SendMessageToAffectedTechs { get; set; }
        public bool AddInternalNoteToTicket { get; set; }
        public bool SendNotificationToTeamsChat { get; set; }
        public string TeamsChatConversationId { get; set; }
        public bool SendTeamsMessageToAffectedTechsByImmediateWorkPriority { get; set; }
        public bool SendTeamsMessageToAffectedTechsBySchedulingPriority { get; set; }
        public bool ScheduleOwnerOnly { get; set; }
        public string ProcessTheFollowingStatuses { get; set; }
        public bool IsSubgroup { get; set; }
        public int? DefaultSubgroupId { get; set; }
        public int? SubgroupForSchedulingPriorityId { get; set; }
        public int? SubgroupForImmediateWorkPriorityId { get; set; }
        public int? SubgroupForAfterHours { get; set; }
        public bool AddAsResource { get; set; }
        public int? DefaultAfterHoursSubgroup { get; set; }
        public bool AssignOwnerIfExists { get; set; }
        public TimeSpan? LunchRangeStartTime { get; set; }
        public TimeSpan? LunchRangeEndTime { get; set; }
        public int? LunchIntervalInMinutes { get; set; }
        public bool AddSchedulingNoteToExternalNotes { get; set; }
        public bool IncludeReschedulingLinkInNote { get; set; }
        public bool AssignOwnerWithinBusinessHours { get; set; }
        public bool SkillBasedOwnerAssignment { get; set; }
        public int? MaxAppointmentsPerDayPercent { get; set; }
        public int? LunchDurationInMinutes { get; set; }
        public string TestModeActions { get; set; }
        public string ReschedulingMessage { get; set; }
        public bool RunDeviceDiagnostics { get; set; }
        public int DeviceDiagnosticsLevel { get; set; }
        public bool SendToSocProcessor { get; set; }
        public int? BufferTimeBetweenAppointmentsInMinutes { get; set; }
        public int? AppointmentSlotSizeInMinutes { get; set; }
        public int? MaxDaysToSchedule { get; set; }
        public int? MinimumSkillMatchScore { get; set; }
        public bool SkillBasedScheduling { get; set; }
        public bool AssignOwnerMustCheckIn { get; set; }
        public int? AssignOwnerSubgroup { get; set; }
        public int? SubgroupForNoSkillMatch { get; set; }
        public int? SkillsetFallbackSubgroupId { get; set; }
        public string NotificationPeerIds { get; set; }
        public string ConnectWiseMembersData { get; set; }
    }
}
