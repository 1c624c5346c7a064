using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of AutomationConnectors: an automation platform's OAuth client (Provider an AutomationConnectorProvider value), its secret kept as a hash, and its redirect URIs.
    /// </summary>
    [Table("AutomationConnectors")]
    public partial class AutomationConnectorsEntity
    {
        [Key]
        public int Id { get; set; }
        public int Provider { get; set; }
        public string ClientId { get; set; }
        public string ClientSecretHash { get; set; }
        public bool? IsActive { get; set; }
        [ForeignKey(nameof(AutomationConnectorRedirectUrisEntity.ClientId))]
        public virtual ICollection<AutomationConnectorRedirectUrisEntity> AutomationConnectorRedirectUris { get; set; } = new List<AutomationConnectorRedirectUrisEntity>();
    }
}
