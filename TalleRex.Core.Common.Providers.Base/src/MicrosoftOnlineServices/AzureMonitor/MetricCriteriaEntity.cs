/*
 * Stored criterion of a metric alert template, keyed by Id; JsonIgnore omits the back-reference to
 * the template.
 */
using Newtonsoft.Json;

namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureMonitor
{
    public class MetricCriteriaEntity
    {
        public int MetricAlertTemplateId { get; set; }
        [JsonIgnore]
        public MetricAlertTemplate MetricAlertTemplate { get; set; }
        public int Id { get; set; }
        /// <summary>
        /// Name is derived from Id on each read and never stored; e.g. Id 7 gives "Metric7", and an
        /// unset Id gives "Metric0".
        /// </summary>
        public string Name => $"Metric{Id}";
        public string MetricName { get; set; }
        public string MetricNameSpace { get; set; }
        public string Operator { get; set; }
        public string Aggregation { get; set; }
        public decimal Threshold { get; set; }
    }
}
