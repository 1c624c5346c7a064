using System;

namespace TalleRex.EnterpriseServer.Base.ManageEngine
{
    public class ManageEngineSdpConnectWiseTicketNote
    {
        public int Id { get; set; }
        /// <summary>
        /// Points at the Id of the ticket link that owns this note, not at the ticket itself.
        /// </summary>
        public int ManageEngineSdpConnectWiseTicketId { get; set; }
        public int TicketNoteId { get; set; }
        public long RequestNoteId { get; set; }
        /// <summary>
        /// Only this timestamp carries the Utc suffix in its name.
        /// </summary>
        public DateTime MostRecentUpdateDateUtc { get; set; }
        public bool IsTimeEntryNote { get; set; }
        // The ticket link that owns the note (ManageEngineSdpConnectWiseTicketId); EsMapper leaves it out both ways.
        public ManageEngineSdpConnectWiseTicket ManageEngineSdpConnectWiseTicket { get; set; }
    }
}
