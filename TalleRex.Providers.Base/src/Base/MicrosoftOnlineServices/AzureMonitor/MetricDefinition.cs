/*
 * Describes one metric of a resource: id, localized name, namespace, unit, primary and supported
 * aggregations, availabilities and whether a dimension is required.
 */
using System.Xml.Serialization;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor
{
    public class MetricDefinition
    {
        #region Properties

        public string Id { get; set; }
        public bool IsDimensionRequired { get; set; }

        public MetricAvailability[] MetricAvailabilities { get; set; }

        public LocalizableString Name { get; set; }

        public string NameSpace { get; set; }
        public string PrimaryAggregationType { get; set; }

        public string ResourceId { get; set; }
        public string[] SupportedAggregationTypes { get; set; }

        public string Unit { get; set; }

        #endregion
    }
}
