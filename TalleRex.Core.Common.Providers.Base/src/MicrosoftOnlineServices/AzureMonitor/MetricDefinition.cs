/*
 * Describes one available metric: id, resource, namespace, localizable name, unit, primary and
 * supported aggregation types, availability options, and whether a dimension is required.
 */
namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureMonitor
{
    public class MetricDefinition
    {
        public string Id { get; set; }
        public bool IsDimensionRequired { get; set; }
        public MetricAvailability[] MetricAvailabilities { get; set; }
        public LocalizableString Name { get; set; }
        public string NameSpace { get; set; }
        public string PrimaryAggregationType { get; set; }
        public string ResourceId { get; set; }
        public string[] SupportedAggregationTypes { get; set; }
        public string Unit { get; set; }
    }
}
