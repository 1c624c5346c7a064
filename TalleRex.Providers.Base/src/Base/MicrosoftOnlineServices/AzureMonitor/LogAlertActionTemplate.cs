/*
 * Holds a log alert's settings: saved search, schedule interval and time span, threshold,
 * severity, email subject, aggregation and metric trigger values, linked to its AlertTemplate.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor
{
    public class LogAlertActionTemplate
    {
        #region Properties

        public int Id { get; set; }
        public AlertTemplate AlertTemplate { get; set; }
        public SavedSearchObject SavedSearchEntity { get; set; }
        public int Interval { get; set; }
        public int QueryTimeSpan { get; set; }
        public string ThresholdOperator { get; set; }
        public decimal ThresholdValue { get; set; }
        /// <summary>
        /// Both evaluation counts start at 1; the other numbers start at zero and
        /// MetricsTriggerValue at null.
        /// </summary>
        public int NumberOfEvaluationPeriods { get; set; } = 1;
        public int MinFailingPeriodsToAlert { get; set; } = 1;
        public string Severity { get; set; }
        public string CustomEmailSubject { get; set; }

        public string TimeAggregation { get; set; }

        public string MetricMeasureColumn { get; set; }

        public string MetricsTriggerCondition { get; set; }

        public string MetricsTriggerOperator { get; set; }
        public int? MetricsTriggerValue { get; set; }

        #endregion
    }
}
