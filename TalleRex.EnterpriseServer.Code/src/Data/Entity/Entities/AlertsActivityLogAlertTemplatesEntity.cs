using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of AlertsActivityLogAlertTemplates (the columns EsMapper copies to and from ActivityLogAlertTemplate;
    /// SavedSearchEntityId as TalleRex.EnterpriseServer.DataBase's Migration4283 adds it).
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

        // Named as AlertsLogAlertActionTemplates' column (TalleRex.EnterpriseServer.DataBase's Migration0012) for the same link.
        [Column("AlertTemplate_Id")]
        public int AlertTemplateId { get; set; }
        [ForeignKey(nameof(AlertTemplateId))]
        public AlertsTemplatesEntity AlertTemplate { get; set; }

        public string SavedSearchEntityId { get; set; }
        [ForeignKey(nameof(SavedSearchEntityId))]
        public AlertsSavedSearchesEntity SavedSearchEntity { get; set; }
    }
}
