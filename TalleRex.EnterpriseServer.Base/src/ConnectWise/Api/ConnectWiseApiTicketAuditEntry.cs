/*
 * One audit-trail entry for a ticket, with nullable text, entry date, author and audit type,
 * subtype and source.
 */
namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    public class ConnectWiseApiTicketAuditEntry
    {
        public string? Text { get; set; }

        /// <summary>
        /// Nullable, so entries without a date are still represented.
        /// </summary>
        public DateTimeOffset? EnteredDate { get; set; }

        public string? EnteredBy { get; set; }

        public string? AuditType { get; set; }

        public string? AuditSubType { get; set; }

        public string? AuditSource { get; set; }
    }
}
