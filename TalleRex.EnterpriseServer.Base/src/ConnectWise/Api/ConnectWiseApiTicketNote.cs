/*
 * A note on a ticket, with its text, discussion, internal and resolution flags, author names and
 * creation and update timestamps.
 */
namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    public class ConnectWiseApiTicketNote
    {
        public int Id { get; set; }

        public string Text { get; set; }

        public bool MarkAsDiscussion { get; set; }

        public bool MarkAsInternal { get; set; }

        public bool MarkAsResolution { get; set; }

        public string MemberName { get; set; }

        public string ContactName { get; set; }

        public string CreatedBy { get; set; }

        /// <summary>
        /// Required timestamp; only LastUpdated is nullable.
        /// </summary>
        public DateTimeOffset DateCreated { get; set; }

        public DateTimeOffset? LastUpdated { get; set; }
    }
}
