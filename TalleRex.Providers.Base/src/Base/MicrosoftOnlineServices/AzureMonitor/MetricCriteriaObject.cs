/*
 * Stores one criterion of a metric alert template, with a name derived from its Id.
 */
using System.Xml.Serialization;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor
{
    public class MetricCriteriaObject
    {
        #region Properties

        public int MetricAlertTemplateId { get; set; }

        /// <summary>
        /// Excluded from XML so the parent template, which lists this object among its criteria, is
        /// not serialized again.
        /// </summary>
        [XmlIgnoreAttribute]
        public MetricAlertTemplate MetricAlertTemplate { get; set; }

        public int Id { get; set; }

        /// <summary>
        /// Read-only and computed, so Id 3 gives "Metric3" and an Id of 0 gives "Metric0".
        /// </summary>
        public string Name
        {
            get
            {
                return $"Metric{Id}";
            }
        }

        public string MetricName { get; set; }
        public string MetricNameSpace { get; set; }
        public string Operator { get; set; }
        public string Aggregation { get; set; }
        public decimal Threshold { get; set; }

        #endregion
    }
}
