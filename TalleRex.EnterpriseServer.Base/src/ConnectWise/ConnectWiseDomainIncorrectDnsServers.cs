using System;

namespace TalleRex.EnterpriseServer.Base.ConnectWise
{
    /// <summary>
    /// A ticket opened for a domain of a space whose DNS servers are not the expected ones.
    /// </summary>
    public class ConnectWiseDomainIncorrectDnsServers
    {
        public int Id { get; set; }

        public int PackageId { get; set; }

        public int TicketId { get; set; }

        public int DomainId { get; set; }

        public bool IsTicketClosed { get; set; }

        public DateTime CreatedDate { get; set; }
    }
}
