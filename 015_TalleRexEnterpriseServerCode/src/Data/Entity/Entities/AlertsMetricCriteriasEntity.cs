using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of AlertsMetricCriterias (the columns EsMapper copies to and from MetricCriteriaObject).
    /// </summary>
    public partial class AlertsMetricCriteriasEntity
    {
        public int MetricAlertTemplateId { get; set; }
        [Key]
        public int Id { get; set; }
        public string Name { get; set; }
        public string MetricName { get; set; }
        public string MetricNameSpace { get; set; }
        public string Operator { get; set; }
        public string Aggregation { get; set; }
        public decimal Threshold { get; set; }
    }
}
