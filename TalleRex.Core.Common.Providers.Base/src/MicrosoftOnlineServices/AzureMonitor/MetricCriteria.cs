/*
 * One metric condition: metric name and namespace, a name, an operator, a decimal threshold, time
 * aggregation and an array of dimensions.
 */
namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureMonitor
{
    public class MetricCriteria
    {
        public string MetricName { get; set; }
        public string MetricNamespace { get; set; }
        public string Name { get; set; }
        public string Operator { get; set; }
        public decimal Threshold { get; set; }
        public string TimeAggregation { get; set; }
        public MetricDimension[] Dimensions { get; set; }
    }
}
