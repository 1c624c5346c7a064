/*
 * Forwards server and virtual-server administration calls to a remote enterprise-server API, one
 * HTTP POST per call through the inherited SendPostRequestAsync. Each operation appears as a
 * blocking method, which runs the request through AsyncHelpers.RunSync, and as an awaitable Async
 * method. Both methods of a pair build the same route from EnviromentHelper.GetUri and send the
 * same body. Every method then follows one pattern: check IsSuccess on the ApiResponse, throw the
 * exception it supplies on failure, and otherwise return its Data unchanged. No state is kept in
 * this part of the class, so calls can be made in any order, and what each returned value means
 * comes only from the response.
 */
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.Servers;
using System.Data;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esServers : ServiceProxy
    {
        /// <summary>
        /// Asynchronously gets server by name.
        /// </summary>
        public async Task<ServerInfo> GetServerByNameAsync(string serverName)
        {
            // The name goes out as the whole request body, a bare string rather than a property of
            // an object. The generic arguments read the response's Data as a ServerInfo and type
            // the body only as object.
            ApiResponse<ServerInfo> result = await SendPostRequestAsync<ServerInfo, object>(EnviromentHelper.GetUri("esServers/GetServerByName"), serverName);
            // A failed response never reaches the caller as a value. The exception built by
            // GetException is thrown instead, so callers handle errors with try/catch rather than
            // by testing the result.
            if (!result.IsSuccess)
                throw result.GetException();
            // Data is returned as received, with no checking in this method.
            return result.Data;
        }

        /// <summary>
        /// Adds server.
        /// </summary>
        public int AddServer(ServerInfo server, bool autoDiscovery)
        {
            // RunSync turns the task from SendPostRequestAsync into a plain ApiResponse<int>, so
            // the calling thread waits for the response. The anonymous object takes its property
            // names from the parameters, so AddServer(s, true) passes an object with properties
            // server and autoDiscovery = true. Renaming a parameter therefore renames the property
            // in the body.
            ApiResponse<int> result = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/AddServer"), new { server, autoDiscovery }));
            // This check runs after RunSync returns, so a failure reported in the response is
            // thrown on the caller's thread, as in the async form.
            if (!result.IsSuccess)
                throw result.GetException();
            // The integer comes straight from the response's Data, and this method attaches no
            // meaning to it.
            return result.Data;
        }

        /// <summary>
        /// Adds server (async wrapper).
        /// </summary>
        public async Task<int> AddServerAsync(ServerInfo server, bool autoDiscovery)
        {
            // Uses the same route and body shape as AddServer. A change to either must be made in
            // both, or the two forms will post to different endpoints or with different property
            // names.
            ApiResponse<int> result = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/AddServer"), new { server, autoDiscovery });
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Checks server availability.
        /// </summary>
        public int CheckServerAvailable(string serverUrl, string password)
        {
            // The URL and password travel together as properties serverUrl and password of one
            // object. The integer result is whatever the response carries, without interpretation
            // here.
            ApiResponse<int> result = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/CheckServerAvailable"), new { serverUrl, password }));
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Checks server availability (async wrapper).
        /// </summary>
        public async Task<int> CheckServerAvailableAsync(string serverUrl, string password)
        {
            // Awaits the POST instead of blocking, then applies the same success check as
            // CheckServerAvailable.
            ApiResponse<int> result = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/CheckServerAvailable"), new { serverUrl, password });
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Updates server.
        /// </summary>
        public int UpdateServer(ServerInfo server)
        {
            // The ServerInfo is passed directly as the body, not wrapped in another object.
            ApiResponse<int> result = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/UpdateServer"), server));
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Updates server (async wrapper).
        /// </summary>
        public async Task<int> UpdateServerAsync(ServerInfo server)
        {
            // Mirrors UpdateServer: same route, same unwrapped ServerInfo body.
            ApiResponse<int> result = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/UpdateServer"), server);
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Updates server password.
        /// </summary>
        public int UpdateServerConnectionPassword(int serverId, string password)
        {
            // For example, UpdateServerConnectionPassword(5, pwd) sends an object with serverId =
            // 5 and password = pwd. The id and the new value share one body because each call
            // makes exactly one request.
            ApiResponse<int> result = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/UpdateServerConnectionPassword"), new { serverId, password }));
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Updates server password (async wrapper).
        /// </summary>
        public async Task<int> UpdateServerConnectionPasswordAsync(int serverId, string password)
        {
            // Sends the same payload as the blocking form, so keep the property names serverId and
            // password in step with it.
            ApiResponse<int> result = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/UpdateServerConnectionPassword"), new { serverId, password });
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Updates server AD password.
        /// </summary>
        public int UpdateServerADPassword(int serverId, string adPassword)
        {
            // Here the second property is named adPassword, not password, because it takes the
            // parameter's name. The two password-update routes therefore receive differently named
            // properties.
            ApiResponse<int> result = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/UpdateServerADPassword"), new { serverId, adPassword }));
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Updates server AD password (async wrapper).
        /// </summary>
        public async Task<int> UpdateServerADPasswordAsync(int serverId, string adPassword)
        {
            // Awaited form of UpdateServerADPassword, posting the same adPassword-named body.
            ApiResponse<int> result = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/UpdateServerADPassword"), new { serverId, adPassword });
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Deletes server.
        /// </summary>
        public int DeleteServer(int serverId)
        {
            // DeleteServer(7) sends the bare number 7 as the body, not an object with a serverId
            // property. This differs from the calls that pass an id together with other values.
            ApiResponse<int> result = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/DeleteServer"), serverId));
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Deletes server (async wrapper).
        /// </summary>
        public async Task<int> DeleteServerAsync(int serverId)
        {
            // Awaited form of DeleteServer, with the same bare-integer body.
            ApiResponse<int> result = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/DeleteServer"), serverId);
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Adds virtual server.
        /// </summary>
        public int AddVirtualServer(ServerInfo server, bool autoDiscovery)
        {
            // The body shape matches AddServer's, server plus autoDiscovery, so only the route
            // path tells the two apart.
            ApiResponse<int> result = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/AddVirtualServer"), new { server, autoDiscovery }));
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Adds virtual server (async wrapper).
        /// </summary>
        public async Task<int> AddVirtualServerAsync(ServerInfo server, bool autoDiscovery)
        {
            // Uses the same route and anonymous body as AddVirtualServer.
            ApiResponse<int> result = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/AddVirtualServer"), new { server, autoDiscovery });
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Gets virtual server info.
        /// </summary>
        public ServerInfo GetVirtualServerById(int serverId)
        {
            // Reads the response's Data as a ServerInfo. The id is sent bare, as in DeleteServer.
            ApiResponse<ServerInfo> result = AsyncHelpers.RunSync(() => SendPostRequestAsync<ServerInfo, object>(EnviromentHelper.GetUri("esServers/GetVirtualServerById"), serverId));
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Gets virtual server info (async wrapper).
        /// </summary>
        public async Task<ServerInfo> GetVirtualServerByIdAsync(int serverId)
        {
            // Awaited form, with the same bare id body and ServerInfo result type.
            ApiResponse<ServerInfo> result = await SendPostRequestAsync<ServerInfo, object>(EnviromentHelper.GetUri("esServers/GetVirtualServerById"), serverId);
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Updates virtual server.
        /// </summary>
        public int UpdateVirtualServer(ServerInfo server)
        {
            // Posts the ServerInfo unwrapped, as UpdateServer does, but to the virtual-server
            // route.
            ApiResponse<int> result = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/UpdateVirtualServer"), server));
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Updates virtual server (async wrapper).
        /// </summary>
        public async Task<int> UpdateVirtualServerAsync(ServerInfo server)
        {
            // Keep this route in step with UpdateVirtualServer.
            ApiResponse<int> result = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/UpdateVirtualServer"), server);
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Deletes virtual server.
        /// </summary>
        public int DeleteVirtualServer(int serverId)
        {
            // Sends a bare id body, like DeleteServer, to the virtual-server delete route.
            ApiResponse<int> result = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/DeleteVirtualServer"), serverId));
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Deletes virtual server (async wrapper).
        /// </summary>
        public async Task<int> DeleteVirtualServerAsync(int serverId)
        {
            // Awaited form of DeleteVirtualServer.
            ApiResponse<int> result = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/DeleteVirtualServer"), serverId);
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Gets virtual servers list.
        /// </summary>
        public DataSet GetVirtualServers()
        {
            // With no input, an empty anonymous object with no properties is still passed as the
            // body, because SendPostRequestAsync is always called with a body argument here. The
            // result is read as a DataSet.
            ApiResponse<DataSet> result = AsyncHelpers.RunSync(() => SendPostRequestAsync<DataSet, object>(EnviromentHelper.GetUri("esServers/GetVirtualServers"), new { }));
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Gets virtual servers list (async wrapper).
        /// </summary>
        public async Task<DataSet> GetVirtualServersAsync()
        {
            // Uses the same empty body and DataSet result as GetVirtualServers.
            ApiResponse<DataSet> result = await SendPostRequestAsync<DataSet, object>(EnviromentHelper.GetUri("esServers/GetVirtualServers"), new { });
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Gets virtual servers list.
        /// </summary>
        public ServerInfo[] GetVirtualServersList()
        {
            // Differs from GetVirtualServers in route and in result type: Data is read as a
            // ServerInfo array rather than a DataSet.
            ApiResponse<ServerInfo[]> result = AsyncHelpers.RunSync(() => SendPostRequestAsync<ServerInfo[], object>(EnviromentHelper.GetUri("esServers/GetVirtualServersList"), new { }));
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Gets virtual servers list (async wrapper).
        /// </summary>
        public async Task<ServerInfo[]> GetVirtualServersListAsync()
        {
            // Awaited form of GetVirtualServersList, with the same empty body.
            ApiResponse<ServerInfo[]> result = await SendPostRequestAsync<ServerInfo[], object>(EnviromentHelper.GetUri("esServers/GetVirtualServersList"), new { });
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Gets available virtual services.
        /// </summary>
        public DataSet GetAvailableVirtualServices(int serverId)
        {
            // Sends the server id bare and reads the answer as a DataSet.
            ApiResponse<DataSet> result = AsyncHelpers.RunSync(() => SendPostRequestAsync<DataSet, object>(EnviromentHelper.GetUri("esServers/GetAvailableVirtualServices"), serverId));
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Gets available virtual services (async wrapper).
        /// </summary>
        public async Task<DataSet> GetAvailableVirtualServicesAsync(int serverId)
        {
            // Awaited form, with the same route and bare id.
            ApiResponse<DataSet> result = await SendPostRequestAsync<DataSet, object>(EnviromentHelper.GetUri("esServers/GetAvailableVirtualServices"), serverId);
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Gets virtual services.
        /// </summary>
        public DataSet GetVirtualServices(int serverId)
        {
            // Same bare-id-in, DataSet-out shape as GetAvailableVirtualServices, but a different
            // route.
            ApiResponse<DataSet> result = AsyncHelpers.RunSync(() => SendPostRequestAsync<DataSet, object>(EnviromentHelper.GetUri("esServers/GetVirtualServices"), serverId));
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Gets virtual services (async wrapper).
        /// </summary>
        public async Task<DataSet> GetVirtualServicesAsync(int serverId)
        {
            // Awaited form of GetVirtualServices.
            ApiResponse<DataSet> result = await SendPostRequestAsync<DataSet, object>(EnviromentHelper.GetUri("esServers/GetVirtualServices"), serverId);
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Adds virtual services.
        /// </summary>
        public int AddVirtualServices(int serverId, int[] ids)
        {
            // The id array travels as the ids property next to serverId in one body, so the whole
            // set goes out in a single request. For example, AddVirtualServices(3, new[] { 10, 11
            // }) passes serverId = 3 and ids holding 10 and 11.
            ApiResponse<int> result = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/AddVirtualServices"), new { serverId, ids }));
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Adds virtual services (async wrapper).
        /// </summary>
        public async Task<int> AddVirtualServicesAsync(int serverId, int[] ids)
        {
            // Sends the same combined body as AddVirtualServices.
            ApiResponse<int> result = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/AddVirtualServices"), new { serverId, ids });
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Deletes virtual services.
        /// </summary>
        public int DeleteVirtualServices(int serverId, int[] ids)
        {
            // Mirrors AddVirtualServices in body shape, serverId plus ids, so only the route
            // separates the two.
            ApiResponse<int> result = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/DeleteVirtualServices"), new { serverId, ids }));
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Deletes virtual services (async wrapper).
        /// </summary>
        public async Task<int> DeleteVirtualServicesAsync(int serverId, int[] ids)
        {
            // Awaited form of DeleteVirtualServices.
            ApiResponse<int> result = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/DeleteVirtualServices"), new { serverId, ids });
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Updates virtual groups.
        /// </summary>
        public int UpdateVirtualGroups(int serverId, VirtualGroupInfo[] groups)
        {
            // The groups array goes as the groups property alongside serverId in one request body.
            ApiResponse<int> result = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/UpdateVirtualGroups"), new { serverId, groups }));
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Updates virtual groups (async wrapper).
        /// </summary>
        public async Task<int> UpdateVirtualGroupsAsync(int serverId, VirtualGroupInfo[] groups)
        {
            // Uses the same body and route as UpdateVirtualGroups.
            ApiResponse<int> result = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/UpdateVirtualGroups"), new { serverId, groups });
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Gets raw services by server id.
        /// </summary>
        public DataSet GetRawServicesByServerId(int serverId)
        {
            // Bare id in, DataSet out. Compare GetServicesByServerId, which posts the same bare id
            // to its own route but reads a typed array.
            ApiResponse<DataSet> result = AsyncHelpers.RunSync(() => SendPostRequestAsync<DataSet, object>(EnviromentHelper.GetUri("esServers/GetRawServicesByServerId"), serverId));
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Gets raw services by server id (async wrapper).
        /// </summary>
        public async Task<DataSet> GetRawServicesByServerIdAsync(int serverId)
        {
            // Awaited form of GetRawServicesByServerId.
            ApiResponse<DataSet> result = await SendPostRequestAsync<DataSet, object>(EnviromentHelper.GetUri("esServers/GetRawServicesByServerId"), serverId);
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Gets services by server id.
        /// </summary>
        public ServiceInfo[] GetServicesByServerId(int serverId)
        {
            // Data is read as a ServiceInfo array rather than a DataSet.
            ApiResponse<ServiceInfo[]> result = AsyncHelpers.RunSync(() => SendPostRequestAsync<ServiceInfo[], object>(EnviromentHelper.GetUri("esServers/GetServicesByServerId"), serverId));
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Gets services by server id (async wrapper).
        /// </summary>
        public async Task<ServiceInfo[]> GetServicesByServerIdAsync(int serverId)
        {
            // Awaits the same request that GetServicesByServerId makes while blocking.
            ApiResponse<ServiceInfo[]> result = await SendPostRequestAsync<ServiceInfo[], object>(EnviromentHelper.GetUri("esServers/GetServicesByServerId"), serverId);
            if (!result.IsSuccess)
                throw result.GetException();
            // As in every method here, a successful response's Data is handed back without further
            // checks.
            return result.Data;
        }
    }
}
