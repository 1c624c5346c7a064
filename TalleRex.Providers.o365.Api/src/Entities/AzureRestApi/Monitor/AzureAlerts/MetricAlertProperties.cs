/*
 * Holds a metric alert's actions, criteria, schedule, scope and severity settings; no property
 * carries JsonProperty, so JSON keys are matched by name.
 */
using TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor;
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi.Monitor.AzureAlerts
{
    public class MetricAlertProperties
    {
        public MetricAlertAction[] Actions { get; set; }

        public bool AutoMigrate { get; set; }

        public MetricAlertSingleResourceMultipleMetricCriteria Criteria { get; set; }

        public string Description { get; set; }

        public bool Enabled { get; set; }

        /// <summary>
        /// EvaluationFrequency and WindowSize stay strings, so duration text is not parsed here.
        /// </summary>
        public string EvaluationFrequency { get; set; }

        public string LastUpdatedTime { get; set; }

        public string[] Scopes { get; set; }

        /// <summary>
        /// Severity is an integer here, while log alert actions keep severity as a string.
        /// </summary>
        public int Severity { get; set; }

        public string WindowSize { get; set; }
    }
}
