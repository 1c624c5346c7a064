using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of AlertsActionGroups (the columns EsMapper copies to and from ActionGroupObject; ResourceId is not stored,
    /// as Data/Configurations/AzureAlerts/ActionGroupConfiguration says).
    /// </summary>
    public partial class AlertsActionGroupsEntity
    {
        [Key]
        public int Id { get; set; }

        [ForeignKey(nameof(AlertsEmailReceiversEntity.ActionGroupEntityId))]
        public ICollection<AlertsEmailReceiversEntity> AlertsEmailReceivers { get; set; } = new List<AlertsEmailReceiversEntity>();
    }
}
