/*
 * Pairs a metric's retention with its time grain, both as strings.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor
{
    public class MetricAvailability
    {
        #region Properties

        public string Retention { get; set; }
        public string TimeGrain { get; set; }

        #endregion
    }
}
