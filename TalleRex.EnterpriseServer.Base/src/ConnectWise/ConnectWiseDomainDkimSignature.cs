using System;

namespace TalleRex.EnterpriseServer.Base.ConnectWise
{
    /// <summary>
    /// A ticket opened for a domain of an organization that has no DKIM signature.
    /// </summary>
    public class ConnectWiseDomainDkimSignature
    {
        public int Id { get; set; }

        public int ItemId { get; set; }

        public int TicketId { get; set; }

        public int DomainId { get; set; }

        public bool IsTicketClosed { get; set; }

        public DateTime CreatedDate { get; set; }
    }
}
