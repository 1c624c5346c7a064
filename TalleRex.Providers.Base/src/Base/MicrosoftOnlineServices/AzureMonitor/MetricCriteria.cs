/*
 * Describes one metric condition: metric name and namespace, criterion name, operator, decimal
 * threshold, aggregation and optional dimension filters.
 */
#region Usings

using System.Xml.Serialization;

#endregion

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor;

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
