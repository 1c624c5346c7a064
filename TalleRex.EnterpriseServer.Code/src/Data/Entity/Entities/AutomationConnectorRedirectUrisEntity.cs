using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of AutomationConnectorRedirectUris: a redirect URI allowed for an automation client (ClientId is the AutomationConnectors row's Id).
    /// </summary>
    [Table("AutomationConnectorRedirectUris")]
    public partial class AutomationConnectorRedirectUrisEntity
    {
        [Key]
        public int Id { get; set; }
        public int ClientId { get; set; }
        public string RedirectUri { get; set; }
    }
}
