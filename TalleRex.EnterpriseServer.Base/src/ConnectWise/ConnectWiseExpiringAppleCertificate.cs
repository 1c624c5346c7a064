using System;

namespace TalleRex.EnterpriseServer.Base.ConnectWise
{
    /// <summary>
    /// A ticket opened for an expiring Apple push certificate of an organization (by serial number).
    /// </summary>
    public class ConnectWiseExpiringAppleCertificate
    {
        public int Id { get; set; }

        public int ItemId { get; set; }

        public int TicketId { get; set; }

        public string ExpiringAppleCertificateId { get; set; }

        public bool IsTicketClosed { get; set; }

        public DateTime CreatedDate { get; set; }
    }
}
