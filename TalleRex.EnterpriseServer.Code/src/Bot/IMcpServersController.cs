/*
 * Declares create, update, delete and read operations for MCP server policy items keyed by a user
 * id. It also declares a bulk save and reads for an organization user, plus an effective list.
 * Each of the four read methods takes includeSecret, which defaults to false.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Bot.Policy;

namespace TalleRex.EnterpriseServer.Code.Bot
{
    public interface IMcpServersController
    {
        Task<McpServerPolicyItem> AddMcpServer(int userId, McpServerPolicyItem server);
        Task UpdateMcpServer(int userId, McpServerPolicyItem server);
        Task DeleteMcpServer(int userId, int mcpServerId);
        Task<McpServerPolicyItem> GetMcpServer(int userId, int mcpServerId, bool includeSecret = false);
        Task<List<McpServerPolicyItem>> GetMcpServers(int userId, bool includeSecret = false);
        Task<List<McpServerPolicyItem>> GetOrganizationMcpServers(int organizationUserId, bool includeSecret = false);
        Task SaveOrganizationMcpServers(int organizationUserId, List<McpServerPolicyItem> servers);
        Task<List<McpServerPolicyItem>> GetEffectiveMcpServers(int organizationUserId, bool includeSecret = false);
    }
}
