using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of AlertsLogAlertActionTemplates (columns as TalleRex.EnterpriseServer.DataBase's migrations create them: Migration0012, Migration4931 adds
    /// the evaluation columns and widens ThresholdValue to decimal(18, 8)).
    /// </summary>
    public partial class AlertsLogAlertActionTemplatesEntity
    {
        [Key]
        public int Id { get; set; }
        [Column("AlertTemplate_Id")]
        public int AlertTemplateId { get; set; }
        [ForeignKey(nameof(AlertTemplateId))]
        public AlertsTemplatesEntity AlertTemplate { get; set; }
        [Column("SavedSearchEntity_Id")]
        public string SavedSearchEntityId { get; set; }
        [ForeignKey(nameof(SavedSearchEntityId))]
        public AlertsSavedSearchesEntity SavedSearchEntity { get; set; }
        public int Interval { get; set; }
        public int QueryTimeSpan { get; set; }
        public string ThresholdOperator { get; set; }
        [Column(TypeName = "decimal(18, 8)")]
        public decimal ThresholdValue { get; set; }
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
