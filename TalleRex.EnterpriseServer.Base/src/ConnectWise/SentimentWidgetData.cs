/*
 * Data for the sentiment widget: overall positive, negative and neutral scores, daily averages
 * keyed by string, best and worst customer series, negative scores per resource, daily counts and
 * top contributors on each side. Every collection starts empty.
 */
namespace TalleRex.EnterpriseServer.Base.ConnectWise
{
    public sealed class SentimentWidgetData
    {
        public double PositiveScore { get; set; }

        public double NegativeScore { get; set; }

        public double NeutralScore { get; set; }

        /// <summary>
        /// Keys are strings; no format is enforced here.
        /// </summary>
        public Dictionary<string, double> DailyAverageScores { get; set; } = [];

        public List<CustomerSentimentSeries> TopCustomers { get; set; } = [];

        public List<CustomerSentimentSeries> LowestCustomers { get; set; } = [];

        public List<ResourceSentimentSeries> NegativePerResource { get; set; } = [];

        public List<DailySentimentCount> DailySentimentCounts { get; set; } = [];

        public List<TopContributorSentiment> TopPositiveContributors { get; set; } = [];

        public List<TopContributorSentiment> TopNegativeContributors { get; set; } = [];
    }
}
