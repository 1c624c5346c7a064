/*
 * References one action group by id; WebhookProperties is plain object, so any JSON shape is
 * accepted.
 */
using TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor;
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi.Monitor.AzureAlerts
{
    public class MetricAlertAction
    {
        public string ActionGroupId { get; set; }

        public object WebhookProperties { get; set; }
    }
}
