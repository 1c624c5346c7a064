using System;

namespace TalleRex.EnterpriseServer.Base.ConnectWise
{
    /// <summary>
    /// A ticket opened for a domain of a space that lacks a mail authentication record (DKIM, SPF or DMARC, by Type).
    /// </summary>
    public class ConnectWiseDomainRecordsDoesNotExist
    {
        public int Id { get; set; }

        public int PackageId { get; set; }

        public ConnectWiseDomainRecordsDoesNotExistType Type { get; set; }

        public int? TicketId { get; set; }

        public int DomainId { get; set; }

        public bool IsTicketClosed { get; set; }

        public DateTime CreatedDate { get; set; }
    }
}
