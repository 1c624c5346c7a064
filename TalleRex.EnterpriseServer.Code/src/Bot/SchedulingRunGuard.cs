namespace TalleRex.EnterpriseServer.Code.Bot
{
    using System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using TalleRex.EnterpriseServer.Base.Bot;
    using TalleRex.EnterpriseServer.Base.ConnectWise;
    using TalleRex.EnterpriseServer.Base.SchedulingInvitations;

    public static class SchedulingRunGuard
    {
        /// <summary>
        /// The most recent live invitation for a ticket, if any. A live invitation is either
        /// still out to the customer or agreed, and its scheduled time, if any, has not passed -
        /// another run on that ticket would schedule the same visit a second time.
        /// </summary>
        public static SchedulingInvitation FindBlockingInvitation(IEnumerable<SchedulingInvitation> invitations, int ticketId, DateTime utcNow)
        {
            // A null sequence counts as no invitations, so the result is null rather than an
            // exception. When several are live, the newest by CreatedDate wins.
            return (invitations ?? Enumerable.Empty<SchedulingInvitation>())
                .Where(i =>
                    i.TicketId == ticketId &&
                    IsLive(i.Status) &&
                    (!i.ScheduledTime.HasValue || AsUtc(i.ScheduledTime.Value) > utcNow))
                .OrderByDescending(i => i.CreatedDate)
                .FirstOrDefault();
        }

        /// <summary>
        /// A technician visit already booked for this ticket at the current or a future time.
        /// These are changed only by hand in the ConnectWise desk, so Telrivan never knows
        /// about them and can be asked over and over about the same visit.
        /// </summary>
        public static ConnectWiseScheduleEntry FindBlockingAppointment(IEnumerable<ConnectWiseScheduleEntry> entries, DateTimeOffset now)
        {
            // A null sequence gives null. The earliest open entry is returned, so callers see the
            // next visit.
            return (entries ?? Enumerable.Empty<ConnectWiseScheduleEntry>())
                .Where(s =>
                    s.DateStart != null &&
                    s.DoneFlag != true &&
                    (s.DateEnd ?? s.DateStart) > now)
                .OrderBy(s => s.DateStart)
                .FirstOrDefault();
        }

        /// <summary>
        /// Telrivan puts a plain-language sentence in Message and the tighter reason code in
        /// SchedulingInfo.Result. When the sentence quotes the code - "...did not find a time slot
        /// when they do." quotes "No suitable time slot found" - showing both told every
        /// customer the same thing twice.
        /// </summary>
        public static string FailureReason(SchedulingResultModel result)
        {
            // Both parts are trimmed before comparing, so trailing spaces cannot make a quoted
            // code look different.
            string message = result?.Message?.Trim();
            string reason = result?.SchedulingInfo?.Result?.Trim();

            // The Contains check is ordinal and case-sensitive. A code quoted in other casing is
            // still appended.
            if (string.IsNullOrEmpty(reason) ||
                string.Equals(reason, message, StringComparison.Ordinal) ||
                (message != null && message.Contains(reason)))
            {
                // This text is used only when both the message and the code are missing or empty.
                return string.IsNullOrEmpty(message) ? "Telrivan gave no reason." : message;
            }

            // A message of "Call back later" with code "Busy" gives "Call back later (Busy)".
            return string.IsNullOrEmpty(message) ? reason : message + " (" + reason + ")";
        }

        private static bool IsLive(SchedulingInvitationStatus status)
        {
            switch (status)
            {
                case SchedulingInvitationStatus.Pending:
                case SchedulingInvitationStatus.InProgress:
                case SchedulingInvitationStatus.Confirmed:
                case SchedulingInvitationStatus.PendingApproval:
                    return true;
                default:
                    return false;
            }
        }

        private static DateTime AsUtc(DateTime value)
        {
            // Local values are converted. Utc and Unspecified values keep their clock reading and
            // are labelled UTC.
            return value.Kind == DateTimeKind.Local ? value.ToUniversalTime() : DateTime.SpecifyKind(value, DateTimeKind.Utc);
        }
    }
}
