/*
 * Holds the metric criteria under "allOf" and writes a fixed "odata.type" value whenever it is
 * serialized.
 */
using TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor;
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi.Monitor.AzureAlerts
{
    public class MetricAlertSingleResourceMultipleMetricCriteria
    {
        [JsonProperty("allOf")]
        public MetricCriteria[] AllOff { get; set; }

        [JsonProperty("odata.type")]
        public string OdataType {
            get
            {
                return "Microsoft.Azure.Monitor.SingleResourceMultipleMetricCriteria";
            }
            // The empty setter lets deserialization assign the key without error, while the getter
            // keeps returning the constant.
            set
            {
            }
        }
    }
}
