using System.Net;

namespace TalleRex.EnterpriseServer.Code.SchedulingInvitations
{
    /// <summary>
    /// Builds the subject and body for an appointment's Teams meeting invite.
    /// </summary>
    public static class TeamsInviteContent
    {
        /// <summary>The invite's subject line. {ticketSummary} is omitted when it is blank.</summary>
        public static string Subject(int ticketId, string ticketSummary)
        {
            // Subject is plain text, so the summary is trimmed but not HTML-encoded, unlike in
            // BodyHtml.
            if (!string.IsNullOrWhiteSpace(ticketSummary))
            {
                return $"Appointment for ticket #{ticketId}: {ticketSummary.Trim()}";
            }

            return $"Appointment for ticket #{ticketId}";
        }

        /// <summary>
        /// The invite's HTML body. {ticketSummary} is left out when it is blank, and the reschedule
        /// link is left out when it is blank too.
        /// </summary>
        public static string BodyHtml(int ticketId, string ticketSummary, string rescheduleUrl)
        {
            // The summary is trimmed before encoding, so "  Printer jam " appears as "(Printer
            // jam)". Whitespace-only summaries count as blank and give just "ticket #42".
            string ticketLabel = string.IsNullOrWhiteSpace(ticketSummary)
                ? $"ticket #{ticketId}"
                : $"ticket #{ticketId} ({WebUtility.HtmlEncode(ticketSummary.Trim())})";

            string body = "<p>This is your appointment for " + ticketLabel
                + ". Join the Teams meeting from this invite at the appointment time.</p>";

            if (!string.IsNullOrWhiteSpace(rescheduleUrl))
            {
                // HtmlEncode escapes quotes as well as angle brackets, so a URL containing "
                // cannot end the href attribute early. It does not check the URL scheme.
                body += "<p>Need a different time? <a href=\"" + WebUtility.HtmlEncode(rescheduleUrl)
                    + "\">Use this link</a> to pick another one. Please don't reply with a new time here:"
                    + " the link is the only way to move the appointment.</p>";
            }

            return body;
        }
    }
}
