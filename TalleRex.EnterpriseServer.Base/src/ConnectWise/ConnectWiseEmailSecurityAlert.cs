using System;

namespace TalleRex.EnterpriseServer.Base.ConnectWise
{
    /// <summary>
    /// A ticket opened for an e-mail security alert of an organization.
    /// </summary>
    public class ConnectWiseEmailSecurityAlert
    {
        public int Id { get; set; }

        public int ItemId { get; set; }

        public int TicketId { get; set; }

        public string EmailSecurityAlertId { get; set; }

        public DateTime CreatedDate { get; set; }

        public bool IsTicketClosed { get; set; }
    }
}
