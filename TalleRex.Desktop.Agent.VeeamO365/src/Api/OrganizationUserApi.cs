using System;
using System.Collections.Generic;
using RestSharp;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    /// <summary>
    /// Calls the OrganizationUser operations of the server at the configured base path.
    /// </summary>
    public class OrganizationUserApi : ApiBase, IOrganizationUserApi
    {
        public OrganizationUserApi(string basePath) : base(basePath)
        {
        }

        public OrganizationUserApi(Configuration configuration = null) : base(configuration)
        {
        }

        public PageOfRESTUser OrganizationUserGet(Guid? organizationId, int? limit = null, int? offset = null, Guid? setId = null, string userName = null, string displayName = null, string locationFilter = null, string dataSource = null)
        {
            return OrganizationUserGetWithHttpInfo(organizationId, limit, offset, setId, userName, displayName, locationFilter, dataSource).Data;
        }

        public ApiResponse<PageOfRESTUser> OrganizationUserGetWithHttpInfo(Guid? organizationId, int? limit = null, int? offset = null, Guid? setId = null, string userName = null, string displayName = null, string locationFilter = null, string dataSource = null)
        {
            return Invoke<PageOfRESTUser>("OrganizationUserGet", Method.Get, "/v6/Organizations/{organizationId}/Users", PathParams("OrganizationUserGet", "organizationId", organizationId), Params("limit", limit, "offset", offset, "setId", setId, "userName", userName, "displayName", displayName, "locationFilter", locationFilter, "dataSource", dataSource), null);
        }

        public RESTUser OrganizationUserGetById(Guid? organizationId, string userId, string dataSource = null)
        {
            return OrganizationUserGetByIdWithHttpInfo(organizationId, userId, dataSource).Data;
        }

        public ApiResponse<RESTUser> OrganizationUserGetByIdWithHttpInfo(Guid? organizationId, string userId, string dataSource = null)
        {
            return Invoke<RESTUser>("OrganizationUserGetById", Method.Get, "/v6/Organizations/{organizationId}/Users/{userId}", PathParams("OrganizationUserGetById", "organizationId", organizationId, "userId", userId), Params("dataSource", dataSource), null);
        }

        public async System.Threading.Tasks.Task<PageOfRESTUser> OrganizationUserGetAsync(Guid? organizationId, int? limit = null, int? offset = null, Guid? setId = null, string userName = null, string displayName = null, string locationFilter = null, string dataSource = null)
        {
            return (await OrganizationUserGetAsyncWithHttpInfo(organizationId, limit, offset, setId, userName, displayName, locationFilter, dataSource)).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<PageOfRESTUser>> OrganizationUserGetAsyncWithHttpInfo(Guid? organizationId, int? limit = null, int? offset = null, Guid? setId = null, string userName = null, string displayName = null, string locationFilter = null, string dataSource = null)
        {
            return InvokeAsync<PageOfRESTUser>("OrganizationUserGet", Method.Get, "/v6/Organizations/{organizationId}/Users", PathParams("OrganizationUserGet", "organizationId", organizationId), Params("limit", limit, "offset", offset, "setId", setId, "userName", userName, "displayName", displayName, "locationFilter", locationFilter, "dataSource", dataSource), null);
        }

        public async System.Threading.Tasks.Task<RESTUser> OrganizationUserGetByIdAsync(Guid? organizationId, string userId, string dataSource = null)
        {
            return (await OrganizationUserGetByIdAsyncWithHttpInfo(organizationId, userId, dataSource)).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<RESTUser>> OrganizationUserGetByIdAsyncWithHttpInfo(Guid? organizationId, string userId, string dataSource = null)
        {
            return InvokeAsync<RESTUser>("OrganizationUserGetById", Method.Get, "/v6/Organizations/{organizationId}/Users/{userId}", PathParams("OrganizationUserGetById", "organizationId", organizationId, "userId", userId), Params("dataSource", dataSource), null);
        }
    }
}
