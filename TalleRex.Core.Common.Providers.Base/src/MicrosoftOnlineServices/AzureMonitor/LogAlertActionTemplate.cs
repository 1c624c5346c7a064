/*
 * Log alert settings that reference an AlertTemplate and the SavedSearchEntity holding the query:
 * integer interval and query time span, threshold operator and value, severity text, a custom
 * email subject, and a separate metric trigger condition, operator and value.
 */
namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureMonitor
{
    public class LogAlertActionTemplate
    {
        public int Id { get; set; }
        public AlertTemplate AlertTemplate { get; set; }
        public SavedSearchEntity SavedSearchEntity { get; set; }
        public int Interval { get; set; }
        public int QueryTimeSpan { get; set; }
        public string ThresholdOperator { get; set; }
        public int ThresholdValue { get; set; }
        public string Severity { get; set; }
        
        public string CustomEmailSubject { get; set; }

        public string MetricsTriggerCondition { get; set; }
        public string MetricsTriggerOperator { get; set; }
        public int MetricsTriggerValue { get; set; }
        
    }
}
