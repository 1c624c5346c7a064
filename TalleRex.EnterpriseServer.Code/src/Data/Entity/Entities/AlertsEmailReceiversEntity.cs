using Microsoft.EntityFrameworkCore;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of AlertsEmailReceivers (the columns EsMapper copies to and from EmailReceiver), keyed by group and address
    /// as Data/Configurations/AzureAlerts/EmailReceiverConfiguration says.
    /// </summary>
    [PrimaryKey(nameof(ActionGroupEntityId), nameof(EmailAddress))]
    public partial class AlertsEmailReceiversEntity
    {
        public int ActionGroupEntityId { get; set; }
        public string EmailAddress { get; set; }
    }
}
