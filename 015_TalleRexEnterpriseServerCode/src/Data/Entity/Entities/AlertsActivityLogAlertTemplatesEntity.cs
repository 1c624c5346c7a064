using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of AlertsActivityLogAlertTemplates (the columns EsMapper copies to and from ActivityLogAlertTemplate).
    /// </summary>
    public partial class AlertsActivityLogAlertTemplatesEntity
    {
        [Key]
        public int Id { get; set; }
        public string Category { get; set; }
        public string Level { get; set; }
        public string Status { get; set; }
        public string OperationName { get; set; }
        public string Caller { get; set; }
        public string SavedSearchEntityId { get; set; }
    }
}
