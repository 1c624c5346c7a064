using System;

namespace TalleRex.EnterpriseServer.Base.ConnectWise
{
    /// <summary>
    /// A ticket opened for an expiring Apple VPP token of an organization.
    /// </summary>
    public class ConnectWiseExpiringAppleVppToken
    {
        public int Id { get; set; }

        public int ItemId { get; set; }

        public int TicketId { get; set; }

        public string AppleVppTokenId { get; set; }

        public bool IsTicketClosed { get; set; }

        public DateTime CreatedDate { get; set; }
    }
}
