/*
 * Plain data for one metric condition of an alert rule: the metric and its namespace, the
 * comparison operator and threshold, the time aggregation, and optional dimension filters that
 * each match a dimension name against a set of values.
 */
namespace TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor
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

    public class MetricDimension
    {
        public string Name { get; set; }

        public string Operator { get; set; }
        
        public string[] Values { get; set; }
    }
}
