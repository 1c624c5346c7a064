/*
 * Wraps an array of metric definitions in a Value property.
 */
namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureMonitor
{
    public class MetricDefinitionCollection
    {
        public MetricDefinition[] Value { get; set; }
    }
}
