/*
 * Holds the state of a meeting-booking link for a ticket. It records the chosen technician, time,
 * duration and schedule, the booking status and last interaction, and the details of a linked
 * Teams meeting.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.PublicLinks
{
    public class BookMeetingData
    {
        public int TicketId { get; set; }
        public string AssignedTechnicianMemberId { get; set; }
        public DateTime? ScheduledTime { get; set; }
        public string AlternatePhoneNumber { get; set; }
        /// <summary>
        /// Minutes; nullable like ScheduledTime, so a booking may have no duration yet.
        /// </summary>
        public int? ScheduleDurationInMinutes { get; set; }
        public int? ScheduleId { get; set; }
        public BookMeetingStatus Status { get; set; }
        public DateTime LastInteractionTimestamp { get; set; }
        /// <summary>
        /// Members and scores are kept as a JSON string, not a typed list, so readers must
        /// deserialize it themselves.
        /// </summary>
        public string MembersAndScoresJson { get; set; }
        public int? SchedulingGroupId { get; set; }
        public SchedulingInvitations.ReschedulePolicy ReschedulePolicy { get; set; }

        /// <summary>
        /// Every Teams field is a string or nullable int, so none has to be set when no Teams
        /// meeting exists.
        /// </summary>
        public string TeamsMeetingId { get; set; }
        public string TeamsMeetingOrganizer { get; set; }
        public string TeamsJoinUrl { get; set; }
        public string TeamsMeetingICalUId { get; set; }
        public int? TeamsMeetingScheduleId { get; set; }
        public string TeamsMeetingSource { get; set; }
        public string TeamsMeetingStatus { get; set; }
    }
}
