using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of McpServers, a user's MCP server catalog entry (columns as TalleRex.EnterpriseServer.DataBase's migrations 4823 and later
    /// create them). AllowedTools and ReadOnlyTools hold JSON arrays, Agents a comma-separated list, and
    /// ServiceApiKey the encrypted key.
    /// </summary>
    public partial class McpServersEntity
    {
        [Key]
        public int McpServerId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Transport { get; set; }
        public string Url { get; set; }
        public string ServiceApiKey { get; set; }
        public bool Enabled { get; set; }
        public bool AllReadOnly { get; set; }
        public bool PerUserIdentity { get; set; }
        public string AllowedTools { get; set; }
        public string ReadOnlyTools { get; set; }
        public string IndicatorOnlyActions { get; set; }
        public string Agents { get; set; }
        public int UserID { get; set; }
    }
}
