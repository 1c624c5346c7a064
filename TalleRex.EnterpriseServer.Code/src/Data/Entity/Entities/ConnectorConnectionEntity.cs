using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of ConnectorConnections: A connection of an organization (OrgItemId) to a SaaS platform through the connector of ConnectorKey; its credentials are in the vault (SecretExists), its settings in SettingsJson.
    /// </summary>
    [Table("ConnectorConnections")]
    public partial class ConnectorConnectionEntity
    {
        [Key]
        public int Id { get; set; }
        public int OrgItemId { get; set; }
        public string ConnectorKey { get; set; }
        public string DisplayName { get; set; }
        public string ExternalOrgId { get; set; }
        public bool IsEnabled { get; set; }
        public bool SecretExists { get; set; }
        public DateTimeOffset CreatedAt { get; set; }
        public DateTimeOffset UpdatedAt { get; set; }
        public string SettingsJson { get; set; }
        public string EntraAccessGroupId { get; set; }
        public string EntraAccessGroupName { get; set; }
    }
}
