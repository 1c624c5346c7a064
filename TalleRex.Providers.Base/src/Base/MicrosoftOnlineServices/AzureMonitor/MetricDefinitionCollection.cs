/*
 * Wraps an array of metric definitions in a Value property.
 */
using System.Xml.Serialization;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor
{
    public class MetricDefinitionCollection
    {
        #region Properties

        public MetricDefinition[] Value { get; set; }

        #endregion
    }
}
