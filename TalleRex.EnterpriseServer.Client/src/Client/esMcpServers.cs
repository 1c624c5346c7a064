/*
 * Client for managing MCP server policy items per user: add, update, delete, fetch one, list, read
 * and save the set stored directly on an organization user, and read the effective set. Every
 * operation comes as a blocking method and an async twin that post the same body to the same
 * esMcpServers path; the blocking form runs the awaitable request through AsyncHelpers.RunSync.
 * Failed responses become thrown exceptions via GetException. Otherwise typed calls return Data
 * and untyped ones return nothing. The class keeps no state, and the effective set is fetched, not
 * computed here.
 */
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.Bot.Policy;

namespace TalleRex.EnterpriseServer.Client
{
    public class esMcpServers : ServiceProxy
    {
        /// <summary>
        /// Create a new MCP server configuration for the specified organization user.
        /// </summary>
        public McpServerPolicyItem AddMcpServer(int userId, McpServerPolicyItem server)
        {
            // userId and server become the two named properties of the posted object. The method
            // returns the item from the response's Data, not the argument it was given.
            var apiResponse = AsyncHelpers.RunSync(() => SendPostRequestAsync<McpServerPolicyItem, object>(
                EnviromentHelper.GetUri("esMcpServers/AddMcpServer"), new { userId, server }));

            if (!apiResponse.IsSuccess) {
                throw apiResponse.GetException();
            }

            return apiResponse.Data;
        }

        public async System.Threading.Tasks.Task<McpServerPolicyItem> AddMcpServerAsync(int userId, McpServerPolicyItem server)
        {
            // Awaiting the request leaves the calling thread free; a failed response still throws,
            // but only when this task is awaited.
            var apiResponse = await SendPostRequestAsync<McpServerPolicyItem, object>(
                EnviromentHelper.GetUri("esMcpServers/AddMcpServer"), new { userId, server });

            if (!apiResponse.IsSuccess) {
                throw apiResponse.GetException();
            }

            return apiResponse.Data;
        }

        /// <summary>
        /// Update an existing MCP server configuration for the specified organization user.
        /// </summary>
        public void UpdateMcpServer(int userId, McpServerPolicyItem server)
        {
            // Here var infers ApiResponse from the untyped overload, which carries no Data, so
            // success or a thrown exception is the only outcome.
            var apiResponse = AsyncHelpers.RunSync(() => SendPostRequestAsync(
                EnviromentHelper.GetUri("esMcpServers/UpdateMcpServer"), new { userId, server }));

            if (!apiResponse.IsSuccess) {
                throw apiResponse.GetException();
            }
        }

        public async System.Threading.Tasks.Task UpdateMcpServerAsync(int userId, McpServerPolicyItem server)
        {
            // As in UpdateMcpServer, only success matters, since the untyped response has no
            // payload to return.
            var apiResponse = await SendPostRequestAsync(
                EnviromentHelper.GetUri("esMcpServers/UpdateMcpServer"), new { userId, server });

            if (!apiResponse.IsSuccess) {
                throw apiResponse.GetException();
            }
        }

        /// <summary>
        /// Delete an MCP server configuration for the specified organization user.
        /// </summary>
        public void DeleteMcpServer(int userId, int mcpServerId)
        {
            // The body pairs userId with mcpServerId, the same shape GetMcpServer sends.
            var apiResponse = AsyncHelpers.RunSync(() => SendPostRequestAsync(
                EnviromentHelper.GetUri("esMcpServers/DeleteMcpServer"), new { userId, mcpServerId }));

            if (!apiResponse.IsSuccess) {
                throw apiResponse.GetException();
            }
        }

        public async System.Threading.Tasks.Task DeleteMcpServerAsync(int userId, int mcpServerId)
        {
            // Same delete body as the blocking version; the task must be awaited for a failure to
            // surface as an exception.
            var apiResponse = await SendPostRequestAsync(
                EnviromentHelper.GetUri("esMcpServers/DeleteMcpServer"), new { userId, mcpServerId });

            if (!apiResponse.IsSuccess) {
                throw apiResponse.GetException();
            }
        }

        /// <summary>
        /// Retrieve a specific MCP server configuration for the specified organization user.
        /// </summary>
        public McpServerPolicyItem GetMcpServer(int userId, int mcpServerId)
        {
            // Same userId and mcpServerId body as DeleteMcpServer, but it goes through the typed
            // overload so the item in Data can be returned.
            var apiResponse = AsyncHelpers.RunSync(() => SendPostRequestAsync<McpServerPolicyItem, object>(
                EnviromentHelper.GetUri("esMcpServers/GetMcpServer"), new { userId, mcpServerId }));

            if (!apiResponse.IsSuccess) {
                throw apiResponse.GetException();
            }

            return apiResponse.Data;
        }

        public async System.Threading.Tasks.Task<McpServerPolicyItem> GetMcpServerAsync(int userId, int mcpServerId)
        {
            var apiResponse = await SendPostRequestAsync<McpServerPolicyItem, object>(
                EnviromentHelper.GetUri("esMcpServers/GetMcpServer"), new { userId, mcpServerId });

            if (!apiResponse.IsSuccess) {
                throw apiResponse.GetException();
            }

            return apiResponse.Data;
        }

        /// <summary>
        /// Get all MCP servers configured for the specified organization user.
        /// </summary>
        public McpServerPolicyItem[] GetMcpServers(int userId)
        {
            // Only userId is posted, as a bare value rather than a named property, which is the
            // one difference in body shape from the single-server calls above.
            var apiResponse = AsyncHelpers.RunSync(() => SendPostRequestAsync<McpServerPolicyItem[], object>(
                EnviromentHelper.GetUri("esMcpServers/GetMcpServers"), userId));

            if (!apiResponse.IsSuccess) {
                throw apiResponse.GetException();
            }

            return apiResponse.Data;
        }

        public async System.Threading.Tasks.Task<McpServerPolicyItem[]> GetMcpServersAsync(int userId)
        {
            var apiResponse = await SendPostRequestAsync<McpServerPolicyItem[], object>(
                EnviromentHelper.GetUri("esMcpServers/GetMcpServers"), userId);

            if (!apiResponse.IsSuccess) {
                throw apiResponse.GetException();
            }

            return apiResponse.Data;
        }

        /// <summary>
        /// Get the MCP servers configured directly on the specified organization user.
        /// </summary>
        public McpServerPolicyItem[] GetOrganizationMcpServers(int organizationUserId)
        {
            // organizationUserId is also posted bare. The path, not the body, is what tells this
            // call apart from GetMcpServers and GetEffectiveMcpServers, which send the same kind
            // of value.
            var apiResponse = AsyncHelpers.RunSync(() => SendPostRequestAsync<McpServerPolicyItem[], object>(
                EnviromentHelper.GetUri("esMcpServers/GetOrganizationMcpServers"), organizationUserId));

            if (!apiResponse.IsSuccess) {
                throw apiResponse.GetException();
            }

            return apiResponse.Data;
        }

        public async System.Threading.Tasks.Task<McpServerPolicyItem[]> GetOrganizationMcpServersAsync(int organizationUserId)
        {
            var apiResponse = await SendPostRequestAsync<McpServerPolicyItem[], object>(
                EnviromentHelper.GetUri("esMcpServers/GetOrganizationMcpServers"), organizationUserId);

            if (!apiResponse.IsSuccess) {
                throw apiResponse.GetException();
            }

            return apiResponse.Data;
        }

        /// <summary>
        /// Save the MCP servers directly on the specified organization user.
        /// </summary>
        public void SaveOrganizationMcpServers(int organizationUserId, McpServerPolicyItem[] servers)
        {
            // The array goes with organizationUserId in a single request rather than one request
            // per item.
            var apiResponse = AsyncHelpers.RunSync(() => SendPostRequestAsync(
                EnviromentHelper.GetUri("esMcpServers/SaveOrganizationMcpServers"), new { organizationUserId, servers }));

            if (!apiResponse.IsSuccess) {
                throw apiResponse.GetException();
            }
        }

        public async System.Threading.Tasks.Task SaveOrganizationMcpServersAsync(int organizationUserId, McpServerPolicyItem[] servers)
        {
            // An empty or null array is passed through as given, since this client does not check
            // it before posting.
            var apiResponse = await SendPostRequestAsync(
                EnviromentHelper.GetUri("esMcpServers/SaveOrganizationMcpServers"), new { organizationUserId, servers });

            if (!apiResponse.IsSuccess) {
                throw apiResponse.GetException();
            }
        }

        /// <summary>
        /// Get the effective MCP servers for the organization user.
        /// </summary>
        public McpServerPolicyItem[] GetEffectiveMcpServers(int organizationUserId)
        {
            // The effective set comes from its own endpoint and is returned as received, with no
            // merging of GetOrganizationMcpServers results done here.
            var apiResponse = AsyncHelpers.RunSync(() => SendPostRequestAsync<McpServerPolicyItem[], object>(
                EnviromentHelper.GetUri("esMcpServers/GetEffectiveMcpServers"), organizationUserId));

            if (!apiResponse.IsSuccess) {
                throw apiResponse.GetException();
            }

            return apiResponse.Data;
        }

        public async System.Threading.Tasks.Task<McpServerPolicyItem[]> GetEffectiveMcpServersAsync(int organizationUserId)
        {
            var apiResponse = await SendPostRequestAsync<McpServerPolicyItem[], object>(
                EnviromentHelper.GetUri("esMcpServers/GetEffectiveMcpServers"), organizationUserId);

            if (!apiResponse.IsSuccess) {
                throw apiResponse.GetException();
            }

            return apiResponse.Data;
        }
    }
}
