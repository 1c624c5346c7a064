/*
 * Configures how a scheduling group handles one task: statuses to set, how and when to schedule,
 * owner assignment rules, and subgroup overrides for after-hours, priorities and missing skill
 * matches. It also holds appointment limits, public note settings, device diagnostics and test
 * mode actions.
 */
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.ConnectWise;

namespace TalleRex.EnterpriseServer.Base.SchedulingGroups
{
    public class GroupTask
    {
        public string Task { get; set; }
        public string Status { get; set; }
        public string Validation { get; set; }
        public string FailStatus { get; set; }
        public string SchedulingStatus { get; set; }
        /// <summary>
        /// Scheduling settings come in two parallel sets, one tied to SchedulingStatus and
        /// SchedulingPriorities and the other to ImmediateWorkStatus and ImmediateWorkPriorities.
        /// Each set has its own Teams message flag and, further down, its own subgroup id.
        /// </summary>
        public bool SendTeamsMessageToAffectedTechsBySchedulingPriority { get; set; }
        public TicketPriority[] SchedulingPriorities { get; set; }
        public string ImmediateWorkStatus { get; set; }
        public bool SendTeamsMessageToAffectedTechsByImmediateWorkPriority { get; set; }
        public TicketPriority[] ImmediateWorkPriorities { get; set; }
        public bool ScheduleOwnerOnly { get; set; }
        public bool ScheduleOnCalendar { get; set; }
        public bool SkillBasedScheduling { get; set; }
        public bool SendMessageToAffectedTechs { get; set; }
        public bool AssignOwner { get; set; }
        public bool AssignOwnerIfExists { get; set; }
        public bool AssignOwnerMustCheckIn { get; set; }
        public bool AssignOwnerWithinBusinessHours { get; set; }
        public bool SkillBasedOwnerAssignment { get; set; }
        /// <summary>
        /// Every nullable int subgroup id and limit below stays null until set, which keeps an
        /// unset value apart from 0.
        /// </summary>
        public int? AssignOwnerSubgroup { get; set; }
        public int? SkillsetFallbackSubgroupId { get; set; }
        public bool AddAsResource { get; set; }
        public int? OverrideSubgroupId { get; set; }
        public int? OverrideAfterHoursSubgroup { get; set; }
        public int? SubgroupForSchedulingPriorityId { get; set; }
        public int? SubgroupForImmediateWorkPriorityId { get; set; }
        public int? SubgroupForAfterHours { get; set; }
        public int? SubgroupForNoSkillMatch { get; set; }
        public string CompanyId { get; set; }
        /// <summary>
        /// Nullable, so null is distinct from every TicketPriority value.
        /// </summary>
        public TicketPriority? OverridePriority { get; set; }
        public int? BufferTimeBetweenAppointmentsInMinutes { get; set; }
        public int? AppointmentSlotSizeInMinutes { get; set; }
        public int? MaxDaysToSchedule { get; set; }
        public int? MinimumSkillMatchScore { get; set; }
        public int? MaxAppointmentsPerDayPercent { get; set; }
        public bool AddNoteToPublicDiscussion { get; set; }
        public bool RunDeviceDiagnostics { get; set; }
        /// <summary>
        /// Unless assigned, this holds the TicketDiagnosticsLevel value numbered 0.
        /// </summary>
        public TicketDiagnosticsLevel DeviceDiagnosticsLevel { get; set; }
        public string PublicNoteContext { get; set; }
        /// <summary>
        /// Starts as an empty list, while the two priority arrays start null.
        /// </summary>
        public List<string> TestModeActions { get; set; } = new List<string>();
    }
}
