/*
 * Holds retention and time grain strings for one metric availability.
 */
namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureMonitor
{
    public class MetricAvailability
    {
        public string Retention { get; set; }
        public string TimeGrain { get; set; }
    }
}
