/*
 * A record linking a long RequestId to an int TicketId, with timestamps and a closed flag.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.ManageEngine
{
    public class ManageEngineSdpConnectWiseTicket
    {
        public int Id { get; set; }
        public long RequestId { get; set; }
        public int TicketId { get; set; }
        public DateTime MostRecentUpdateDateUtc { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime UpdatedDate { get; set; }
        /// <summary>
        /// This is nullable, so a link can exist with no ItemId set.
        /// </summary>
        public int? ItemId { get; set; }
        public bool IsTicketClosed { get; set; }
    }
}
