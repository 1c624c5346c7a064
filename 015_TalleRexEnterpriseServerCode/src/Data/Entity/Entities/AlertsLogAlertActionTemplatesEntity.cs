using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of AlertsLogAlertActionTemplates (columns as 018's migrations create them).
    /// </summary>
    public partial class AlertsLogAlertActionTemplatesEntity
    {
        [Key]
        public int Id { get; set; }
        public int AlertTemplate_Id { get; set; }
        public string SavedSearchEntity_Id { get; set; }
        public int Interval { get; set; }
        public int QueryTimeSpan { get; set; }
        public string ThresholdOperator { get; set; }
        public int ThresholdValue { get; set; }
        public string Severity { get; set; }
        public string CustomEmailSubject { get; set; }
        public string MetricsTriggerCondition { get; set; }
        public string MetricsTriggerOperator { get; set; }
        public int? MetricsTriggerValue { get; set; }
        public int NumberOfEvaluationPeriods { get; set; }
        public int MinFailingPeriodsToAlert { get; set; }
        public string TimeAggregation { get; set; }
        public string MetricMeasureColumn { get; set; }
    }
}
