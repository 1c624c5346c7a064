using System;

namespace TalleRex.EnterpriseServer.Base.ConnectWise
{
    /// <summary>
    /// A ticket opened for a Microsoft Defender incident of an organization.
    /// </summary>
    public class ConnectWiseIncident
    {
        public int Id { get; set; }

        public int ItemId { get; set; }

        public int TicketId { get; set; }

        public long MicrosoftDefenderIncidentId { get; set; }

        public DateTime CreatedDate { get; set; }

        public bool IsTicketClosed { get; set; }
    }
}
