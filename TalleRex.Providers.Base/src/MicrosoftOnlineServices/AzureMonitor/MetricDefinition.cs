/*
 * Plain data describing a metric that a resource exposes: its id, localized name, namespace and
 * unit, the aggregations it supports, and the time grains with their retention.
 * MetricDefinitionCollection wraps an array of these in a single Value property.
 */
namespace TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor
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

    public class MetricAvailability
    {
        public string Retention { get; set; }
        
        public string TimeGrain { get; set; }
    }

    public class MetricDefinitionCollection
    {
        public MetricDefinition[] Value { get; set; }
    }
}
