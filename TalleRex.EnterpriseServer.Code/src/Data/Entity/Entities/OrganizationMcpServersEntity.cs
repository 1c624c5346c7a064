using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of OrganizationMcpServers, an organization's override of (or addition to) the MCP server
    /// catalog; McpServerId is null for a server of the organization's own.
    /// </summary>
    public partial class OrganizationMcpServersEntity
    {
        [Key]
        public int OrganizationMcpServerId { get; set; }
        public int OrganizationUserID { get; set; }
        public int? McpServerId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Transport { get; set; }
        public string Url { get; set; }
        public string ServiceApiKey { get; set; }
        public bool Enabled { get; set; }
        public bool? AllReadOnly { get; set; }
        public bool? PerUserIdentity { get; set; }
        public string AllowedTools { get; set; }
        public string ReadOnlyTools { get; set; }
        public string IndicatorOnlyActions { get; set; }
        public string Agents { get; set; }
    }
}
