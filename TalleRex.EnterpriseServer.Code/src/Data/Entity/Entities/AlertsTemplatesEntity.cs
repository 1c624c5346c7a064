using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of AlertsTemplates (the columns EsMapper copies to and from AlertTemplate; ResourceId, EmailAddresses and
    /// PublishingType are not stored, as Data/Configurations/AzureAlerts/AlertTemplateConfiguration says).
    /// </summary>
    public partial class AlertsTemplatesEntity
    {
        [Key]
        public int Id { get; set; }
        public int UserId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string ResourceType { get; set; }
        public string ResourceGroup { get; set; }
        public string AzureRuleId { get; set; }
        public string AzureTargetResourceId { get; set; }
        public int? ImportedFromItemId { get; set; }
        public bool Enabled { get; set; }
        public bool DisablingOnCustomerLevel { get; set; }
        public int AlertType { get; set; }

        // The action group column is named as the detail tables' AlertTemplate_Id is (no migration creates this table).
        [Column("ActionGroupEntity_Id")]
        public int? ActionGroupEntityId { get; set; }
        [ForeignKey(nameof(ActionGroupEntityId))]
        public AlertsActionGroupsEntity ActionGroupEntity { get; set; }

        public ICollection<AlertsActivityLogAlertTemplatesEntity> AlertsActivityLogAlertTemplates { get; set; } = new List<AlertsActivityLogAlertTemplatesEntity>();
        public ICollection<AlertsMetricAlertTemplatesEntity> AlertsMetricAlertTemplates { get; set; } = new List<AlertsMetricAlertTemplatesEntity>();
        public ICollection<AlertsLogAlertActionTemplatesEntity> AlertsLogAlertActionTemplates { get; set; } = new List<AlertsLogAlertActionTemplatesEntity>();
    }
}
