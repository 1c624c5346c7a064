using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.ConnectWise
{
    /// <summary>
    /// A customer's average sentiment score.
    /// </summary>
    public class CustomerSentimentSeries
    {
        public string CustomerId { get; set; }
        public string CustomerName { get; set; }
        public double OverallAverageScore { get; set; }
        public Dictionary<string, double> DailyScores { get; set; } = new Dictionary<string, double>();
    }
}
