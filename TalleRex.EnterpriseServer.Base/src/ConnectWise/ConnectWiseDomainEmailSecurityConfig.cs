using System;

namespace TalleRex.EnterpriseServer.Base.ConnectWise
{
    /// <summary>
    /// A ticket opened for a domain of a space whose e-mail security configuration has an issue (IssueType).
    /// </summary>
    public class ConnectWiseDomainEmailSecurityConfig
    {
        public int Id { get; set; }

        public int PackageId { get; set; }

        public int DomainId { get; set; }

        public ConnectWiseDomainEmailSecurityConfigType IssueType { get; set; }

        public int? TicketId { get; set; }

        public bool IsTicketClosed { get; set; }

        public DateTime CreatedDate { get; set; }
    }
}
