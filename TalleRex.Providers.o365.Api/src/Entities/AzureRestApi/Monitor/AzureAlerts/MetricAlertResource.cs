/*
 * Adds a metric alert's properties block to the shared resource id, location, type and name.
 */
using TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor;
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi.Monitor.AzureAlerts
{
    public class MetricAlertResource : BaseProperties
    {
        public MetricAlertProperties Properties { get; set; }
    }
}
