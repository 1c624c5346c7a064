using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.Bot.Policy
{
    /// <summary>
    /// The MCP server policy: on when either the global or the organization setting is on, with the
    /// servers in effect for that organization.
    /// </summary>
    public class McpServerPolicyOptions
    {
        public bool Enabled { get; set; }
        public List<McpServerPolicyItem> Servers { get; set; }
    }
}
