using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of AlertsMetricAlertTemplates (the columns EsMapper copies to and from MetricAlertTemplate).
    /// </summary>
    public partial class AlertsMetricAlertTemplatesEntity
    {
        [Key]
        public int Id { get; set; }
        public int Severity { get; set; }
        public string EvaluationFrequency { get; set; }
        public string WindowSize { get; set; }
        public string SavedSearchEntityId { get; set; }
    }
}
