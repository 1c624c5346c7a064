using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of AlertsMetricCriterias (the columns EsMapper copies to and from MetricCriteriaObject), keyed by template and
    /// Id as Data/Configurations/AzureAlerts/MetricCriteriaConfiguration says (Name is not stored).
    /// </summary>
    [PrimaryKey(nameof(MetricAlertTemplateId), nameof(Id))]
    public partial class AlertsMetricCriteriasEntity
    {
        public int MetricAlertTemplateId { get; set; }
        [ForeignKey(nameof(MetricAlertTemplateId))]
        public AlertsMetricAlertTemplatesEntity MetricAlertTemplate { get; set; }
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int Id { get; set; }
        public string MetricName { get; set; }
        public string MetricNameSpace { get; set; }
        public string Operator { get; set; }
        public string Aggregation { get; set; }
        public decimal Threshold { get; set; }
    }
}
