using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.ConnectWise
{
    /// <summary>
    /// A customer among the top contributors of positive or negative ticket sentiment.
    /// </summary>
    public class TopContributorSentiment
    {
        public string CustomerId { get; set; }
        public string CustomerName { get; set; }
        public int PositiveSentimentCount { get; set; }
        public int NegativeSentimentCount { get; set; }
    }
}
