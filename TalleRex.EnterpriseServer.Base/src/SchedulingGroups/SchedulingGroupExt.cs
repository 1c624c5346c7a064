using System;
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.ConnectWise;

namespace TalleRex.EnterpriseServer.Base.SchedulingGroups
{
    /// <summary>
    /// Extended representation of a scheduling group (extends <see cref="SchedulingGroupLite"/>).
    /// </summary>
    public class SchedulingGroupExt : SchedulingGroupLite
    {
        public bool UseAllBoards { get; set; }
        public string Description { get; set; }
        public int MaxNumberOfLunchesAtOneTime { get; set; }

        /// <summary>
        /// Per-org config set via SelfAdmin's advanced editor. When true (and both
        /// AssignOwner and SkillBasedScheduling are on), the picker prefers the
        /// tech who owns this contact&apos;s most recent ticket — after falling
        /// back to the skill-based picker if they aren&apos;t eligible (training
        /// scope, schedule off).
        /// </summary>
        public bool PreferSameOwnerForContactTickets { get; set; }

        /// <summary>
        /// Identifiers of the boards this group handles.
        /// </summary>
        public List<int> ConnectWiseBoardsIds { get; set; }
        public List<int> RestrictedConnectWiseBoardsIds { get; set; }
        /// <summary>
        /// Members and their distribution factors; the list is null unless a caller assigns it.
        /// </summary>
        public List<SchedulingGroupMember> SchedulingGroupMembers { get; set; }
        public List<GroupTask> GroupTasks { get; set; }

        /// <summary>Route all scheduled tickets (not only those assigned to a queue) back to PostSchedule.</summary>
        public bool RouteAll { get; set; }

        /// <summary>Auto-add a resolution note when closing a ticket with no closing note.</summary>
        public bool ResolutionNoteIfClosed { get; set; }

        /// <summary>Drop a calendar appointment on the assigned member&apos;s calendar.</summary>
        public bool ScheduleOnCalendar { get; set; }

        /// <summary>Pick the best-skilled member; otherwise round-robin.</summary>
        public bool SkillBasedScheduling { get; set; }

        /// <summary>Send a Teams/email notification to affected techs.</summary>
        public bool SendMessageToAffectedTechs { get; set; }

        /// <summary>Set the ticket owner to a group member.</summary>
        public bool AssignOwner { get; set; }

        /// <summary>Only assign owner if at least one member is active (checked in).</summary>
        public bool AssignOwnerIfExists { get; set; }

        /// <summary>Restrict owner assignment to checked-in members.</summary>
        public bool AssignOwnerMustCheckIn { get; set; }

        /// <summary>Restrict owner assignment to members currently in business hours.</summary>
        public bool AssignOwnerWithinBusinessHours { get; set; }

        /// <summary>When both AssignOwner and SkillBasedScheduling are on, run the picker before setting owner.</summary>
        public bool SkillBasedOwnerAssignment { get; set; }

        /// <summary>Subgroup holding the assign-owner pool (separate pool for owner, distinct from scheduling pool).</summary>
        public int? AssignOwnerSubgroup { get; set; }

        /// <summary>Subgroup to revert to when SkillBasedScheduling runs but no member scores above the threshold (score 0/1 fallback).</summary>
        public int? SkillsetFallbackSubgroupId { get; set; }

        /// <summary>Add each scheduled member to the ticket&apos;s resources list.</summary>
        public bool AddAsResource { get; set; }

        /// <summary>
        /// Optional ConnectWise status to apply to tickets immediately after a successful
        /// schedule (ScheduleOn, ScheduleResourcesOn, ScheduleSocOn).
        /// </summary>
        public string SchedulingStatus { get; set; }

        /// <summary>Send a Teams message when the ticket&apos;s priority is a scheduling priority.</summary>
        public bool SendTeamsMessageToAffectedTechsBySchedulingPriority { get; set; }

        /// <summary>Raw ConnectWise priorities treated as &quot;scheduling priorities&quot; (for Teams-on-priority).</summary>
        public TicketPriority[] SchedulingPriorities { get; set; }

        /// <summary>
        /// Optional ConnectWise status to apply to tickets immediately after handling an
        /// immediate-work-priority notification (Teams message path).
        /// </summary>
        public string ImmediateWorkStatus { get; set; }

        /// <summary>Send a Teams message when the ticket&apos;s priority is an immediate-work priority.</summary>
        public bool SendTeamsMessageToAffectedTechsByImmediateWorkPriority { get; set; }

        /// <summary>Raw ConnectWise priorities treated as &quot;immediate work priorities&quot;.</summary>
        public TicketPriority[] ImmediateWorkPriorities { get; set; }

        /// <summary>When SkillBasedScheduling is on, schedule the selected owner alone (skip the other M-1 members).</summary>
        public bool ScheduleOwnerOnly { get; set; }

        /// <summary>
        /// Stored as a single raw string; its format is decided by the code that reads it.
        /// </summary>
        public string ProcessTheFollowingStatuses { get; set; }
        /// <summary>
        /// Target conversation for SendNotificationToTeamsChat.
        /// </summary>
        public string TeamsChatConversationId { get; set; }

        /// <summary>Post a summary message to the configured Teams group chat when scheduling succeeds.</summary>
        public bool SendNotificationToTeamsChat { get; set; }

        /// <summary>Add an internal scheduling note to the ticket.</summary>
        public bool AddInternalNoteToTicket { get; set; }

        /// <summary>Route the scheduled ticket to the SOC processor subgroup instead of the group's own members (requires a hardcoded SOC mapping).</summary>
        public bool SendToSocProcessor { get; set; }

        /// <summary>
        /// Run the device diagnostics against the ticket before
        /// routing. On a <see cref="TicketDiagnosticsLevel.RouteToSubgroup"/>
        /// verdict the scheduler will ReadyForDispatch the ticket to the
        /// configured group board, status, and subgroup.
        /// </summary>
        public bool RunDeviceDiagnostics { get; set; }

        /// <summary>
        /// Diagnostics routing severity this group cares about.
        /// See <see cref="TicketDiagnosticsLevel"/>.
        /// </summary>
        public TicketDiagnosticsLevel DeviceDiagnosticsLevel { get; set; }

        /// <summary>Default routing-target subgroup for the standard schedule path.</summary>
        public int? DefaultSubgroupId { get; set; }

        /// <summary>Default subgroup for AssignOwnerSubgroup outside of business hours.</summary>
        public int? DefaultAfterHoursSubgroup { get; set; }

        /// <summary>Subgroup used when the ticket priority is in <c>SchedulingPriorities</c>.</summary>
        public int? SubgroupForSchedulingPriorityId { get; set; }

        /// <summary>Subgroup used when the ticket priority is in <c>ImmediateWorkPriorities</c>.</summary>
        public int? SubgroupForImmediateWorkPriorityId { get; set; }

        /// <summary>Dedicated subgroup for after-hours routing (overrides default after-hours subgroup when set).</summary>
        public int? SubgroupForAfterHours { get; set; }

        /// <summary>Subgroup used when SkillBasedScheduling finds no good match.</summary>
        public int? SubgroupForNoSkillMatch { get; set; }

        /// <summary>
        /// Nullable scheduling limits: null means the setting is not configured for this group.
        /// </summary>
        public int? BufferTimeBetweenAppointmentsInMinutes { get; set; }
        public int? AppointmentSlotSizeInMinutes { get; set; }
        public int? MaxDaysToSchedule { get; set; }
        public int? MinimumSkillMatchScore { get; set; }
        /// <summary>
        /// Only the time-of-day part of these values is likely to be meaningful; the date parts are
        /// stored as given.
        /// </summary>
        public DateTime? LunchRangeStartTime { get; set; }
        public DateTime? LunchRangeEndTime { get; set; }
        public int? LunchIntervalInMinutes { get; set; }
        public int? LunchDurationInMinutes { get; set; }
        /// <summary>
        /// Expressed as a percentage, so a value of 50 would mean half of the day.
        /// </summary>
        public int? MaxAppointmentsPerDayPercent { get; set; }

        /// <summary>Add a scheduling note to the ticket&apos;s ExternalNotes panel.</summary>
        public bool AddSchedulingNoteToExternalNotes { get; set; }

        /// <summary>Include a rescheduling link/message in the scheduling note.</summary>
        public bool IncludeReschedulingLinkInNote { get; set; }

        public string ReschedulingMessage { get; set; }
        /// <summary>
        /// Null unless assigned; unlike TestModeActions, this list has no initializer.
        /// </summary>
        public List<int> NotificationPeerIds { get; set; }

        /// <summary>
        /// "Action Settings" model: positive list of action names that should run when
        /// the org is a test company. Actions not in the list run in production mode (no
        /// preview). The Base layer just stores them.
        /// </summary>
        public List<string> TestModeActions { get; set; } = new List<string>();
    }
}
