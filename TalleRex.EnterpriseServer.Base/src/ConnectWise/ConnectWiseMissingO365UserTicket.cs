using System;

namespace TalleRex.EnterpriseServer.Base.ConnectWise
{
    /// <summary>
    /// A ticket opened for a Microsoft 365 user missing from the organization.
    /// </summary>
    public class ConnectWiseMissingO365UserTicket
    {
        public int Id { get; set; }

        public int ItemId { get; set; }

        public int TicketId { get; set; }

        public string AzureObjectId { get; set; }

        public string UserPrincipalName { get; set; }

        public DateTime CreatedDate { get; set; }

        public DateTime? ResolvedDate { get; set; }

        public bool IsTicketClosed { get; set; }
    }
}
