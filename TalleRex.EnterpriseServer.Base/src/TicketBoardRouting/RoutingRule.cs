namespace TalleRex.EnterpriseServer.Base.TicketBoardRouting
{
    /// <summary>
    /// One routing rule of a user: tickets on the source boards that match the request (and the company, when
    /// set) move to the destination board.
    /// </summary>
    public class RoutingRule
    {
        public int Id { get; set; }

        public string Request { get; set; }

        public string Validation { get; set; }

        public string CompanyIdentifier { get; set; }

        public int? DestinationBoardId { get; set; }

        public int[] SourceBoardIds { get; set; }

        public bool SendToSocProcessor { get; set; }
    }
}
