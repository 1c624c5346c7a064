namespace TalleRex.EnterpriseServer.Base.ConnectWise
{
    /// <summary>
    /// A closed ticket with a negative customer sentiment: who it concerns and its sentiment confidence scores
    /// (SentimentScore 0..10, lower is more negative).
    /// </summary>
    public class NegativeSentimentTicket
    {
        public string TicketId { get; set; }

        public string Summary { get; set; }

        public string CustomerName { get; set; }

        public string ContactName { get; set; }

        public string ContactEmail { get; set; }

        public string OwnerName { get; set; }

        public string ClosedDate { get; set; }

        public double PositiveScore { get; set; }

        public double NeutralScore { get; set; }

        public double NegativeScore { get; set; }

        public double SentimentScore { get; set; }
    }
}
