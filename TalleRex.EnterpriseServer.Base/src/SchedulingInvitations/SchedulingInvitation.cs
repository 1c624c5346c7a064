/*
 * Holds one scheduling invitation for a ticket: the user, the Teams meeting, the assigned
 * technician, the scheduled time and duration, status, timestamps, the invitation token and URL,
 * and its reschedule policy and link state.
 */
using System;
using TalleRex.EnterpriseServer.Base.Common;

namespace TalleRex.EnterpriseServer.Base.SchedulingInvitations
{
    public class SchedulingInvitation
    {
        public int SchedulingInvitationId { get; set; }
        public int UserId { get; set; }
        public int TicketId { get; set; }
        public string TicketSummary { get; set; }
        public string TeamsJoinUrl { get; set; }
        public string TeamsMeetingStatus { get; set; }
        public string AssignedTechnicianMemberId { get; set; }
        public DateTime? ScheduledTime { get; set; }
        public DateTime? ExpiredAt { get; set; }
        public string AlternatePhoneNumber { get; set; }
        public int? ScheduleDurationInMinutes { get; set; }
        public int? ScheduleId { get; set; }
        public SchedulingInvitationStatus Status { get; set; }
        public DateTime LastInteractionTimestamp { get; set; }
        public DateTime CreatedDate { get; set; }
        /// <summary>
        /// Holds JSON text as a plain string; nothing in this class parses it.
        /// </summary>
        public string MembersAndScoresJson { get; set; }

        /// <summary>
        /// InvitationToken carries the SecretField attribute, and it is the only member here that
        /// does.
        /// </summary>
        [SecretField]
        public string InvitationToken { get; set; }

        public string InvitationUrl { get; set; }
        public bool AllowTechnicianChange { get; set; }
        public int? SchedulingGroupId { get; set; }
        public ReschedulePolicy ReschedulePolicy { get; set; }
        public SchedulingInvitationLinkState LinkState { get; set; }
    }
}
