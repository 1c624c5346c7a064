using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of AlertsEmailReceivers (the columns EsMapper copies to and from EmailReceiver).
    /// </summary>
    public partial class AlertsEmailReceiversEntity
    {
        public int ActionGroupEntityId { get; set; }
        public string EmailAddress { get; set; }
    }
}
