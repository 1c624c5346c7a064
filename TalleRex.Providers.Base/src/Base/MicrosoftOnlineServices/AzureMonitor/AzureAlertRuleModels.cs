/*
 * Wraps one alert rule that may be an activity log, metric or log alert. Only the three template
 * properties and AlertType reach JSON; the JsonIgnore properties read through whichever template
 * is set. PublishingResult pairs a publishing type with a resource group.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor
{
    public class PublishingResult
    {
        #region Properties

        public PublishingType PublishingType { get; set; }
        public string ResourceGroup { get; set; }

        #endregion
    }

    public class AzureAlertRuleDetails
    {
        #region Properties

        public AlertType AlertType { get; set; }

        public ActivityLogAlertTemplate ActivityLogAlert { get; set; }

        public MetricAlertTemplate MetricAlert { get; set; }

        public LogAlertActionTemplate LogAlert { get; set; }

        /// <summary>
        /// Checks ActivityLogAlert, then MetricAlert, then LogAlert and returns the first set one's
        /// template, so if several are set the earlier wins; AlertType is not consulted.
        /// </summary>
        [JsonIgnore]
        public AlertTemplate AlertTemplate
        {
            get
            {
                if (ActivityLogAlert != null)
                {
                    return ActivityLogAlert.AlertTemplate;
                }

                if (MetricAlert != null)
                {
                    return MetricAlert.AlertTemplate;
                }

                if (LogAlert != null)
                {
                    return LogAlert.AlertTemplate;
                }

                return null;
            }
        }

        [JsonIgnore]
        public string AzureRuleId
        {
            get
            {
                // Returns the template's ResourceId, not its AzureRuleId property; null when no
                // alert or template is set.
                return AlertTemplate?.ResourceId;
            }
        }

        [JsonIgnore]
        public SavedSearchObject SavedSearchEntity
        {
            // Uses the same precedence as AlertTemplate.
            get
            {
                if (ActivityLogAlert != null)
                {
                    return ActivityLogAlert.SavedSearchEntity;
                }

                if (MetricAlert != null)
                {
                    return MetricAlert.SavedSearchEntity;
                }

                if (LogAlert != null)
                {
                    return LogAlert.SavedSearchEntity;
                }

                return null;
            }
        }

        #endregion
    }
}
