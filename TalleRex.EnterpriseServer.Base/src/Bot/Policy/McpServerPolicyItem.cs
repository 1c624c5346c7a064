using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.Bot.Policy
{
    /// <summary>
    /// An MCP server that the bot's agents may call, as a user or an organization configures it.
    /// </summary>
    public class McpServerPolicyItem
    {
        public int Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// "Http" when not set.
        /// </summary>
        public string Transport { get; set; }

        public string Endpoint { get; set; }

        public bool Enabled { get; set; }

        public bool PerUserIdentity { get; set; }

        public bool AllReadOnly { get; set; }

        /// <summary>
        /// Empty unless the secret was asked for.
        /// </summary>
        public string ServiceApiKey { get; set; }

        public bool HasServiceApiKey { get; set; }

        /// <summary>
        /// On save: keep the stored key when ServiceApiKey is empty.
        /// </summary>
        public bool UseExistingServiceApiKey { get; set; }

        public List<string> Agents { get; set; }

        public List<string> AllowedTools { get; set; }

        public List<string> ReadOnlyTools { get; set; }

        public List<string> IndicatorOnlyActions { get; set; }
    }
}
