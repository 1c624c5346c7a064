using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of AlertsMetricAlertTemplates (the columns EsMapper copies to and from MetricAlertTemplate; SavedSearchEntityId
    /// as TalleRex.EnterpriseServer.DataBase's Migration4283 adds it).
    /// </summary>
    public partial class AlertsMetricAlertTemplatesEntity
    {
        [Key]
        public int Id { get; set; }
        public int Severity { get; set; }
        public string EvaluationFrequency { get; set; }
        public string WindowSize { get; set; }

        // Named as AlertsLogAlertActionTemplates' column (TalleRex.EnterpriseServer.DataBase's Migration0012) for the same link.
        [Column("AlertTemplate_Id")]
        public int AlertTemplateId { get; set; }
        [ForeignKey(nameof(AlertTemplateId))]
        public AlertsTemplatesEntity AlertTemplate { get; set; }

        public string SavedSearchEntityId { get; set; }
        [ForeignKey(nameof(SavedSearchEntityId))]
        public AlertsSavedSearchesEntity SavedSearchEntity { get; set; }

        [InverseProperty(nameof(AlertsMetricCriteriasEntity.MetricAlertTemplate))]
        public ICollection<AlertsMetricCriteriasEntity> AlertsMetricCriterias { get; set; } = new List<AlertsMetricCriteriasEntity>();
    }
}
