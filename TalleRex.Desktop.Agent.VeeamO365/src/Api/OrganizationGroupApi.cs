using System;
using System.Collections.Generic;
using RestSharp;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    /// <summary>
    /// Calls the OrganizationGroup operations of the server at the configured base path.
    /// </summary>
    public class OrganizationGroupApi : ApiBase, IOrganizationGroupApi
    {
        public OrganizationGroupApi(string basePath) : base(basePath)
        {
        }

        public OrganizationGroupApi(Configuration configuration = null) : base(configuration)
        {
        }

        public PageOfRESTGroup OrganizationGroupGet(Guid? organizationId, int? limit = default(int?), int? offset = default(int?), Guid? setId = default(Guid?), string displayName = default(string), string groupName = default(string), string locationFilter = default(string), string dataSource = default(string))
        {
            return OrganizationGroupGetWithHttpInfo(organizationId, limit, offset, setId, displayName, groupName, locationFilter, dataSource).Data;
        }

        public ApiResponse<PageOfRESTGroup> OrganizationGroupGetWithHttpInfo(Guid? organizationId, int? limit = default(int?), int? offset = default(int?), Guid? setId = default(Guid?), string displayName = default(string), string groupName = default(string), string locationFilter = default(string), string dataSource = default(string))
        {
            return Invoke<PageOfRESTGroup>("OrganizationGroupGet", Method.Get, "/v6/Organizations/{organizationId}/Groups", PathParams("OrganizationGroupGet", "organizationId", organizationId), Params("limit", limit, "offset", offset, "setId", setId, "displayName", displayName, "groupName", groupName, "locationFilter", locationFilter, "dataSource", dataSource), null);
        }

        public RESTGroup OrganizationGroupGetById(Guid? organizationId, string groupId, string dataSource = default(string))
        {
            return OrganizationGroupGetByIdWithHttpInfo(organizationId, groupId, dataSource).Data;
        }

        public ApiResponse<RESTGroup> OrganizationGroupGetByIdWithHttpInfo(Guid? organizationId, string groupId, string dataSource = default(string))
        {
            return Invoke<RESTGroup>("OrganizationGroupGetById", Method.Get, "/v6/Organizations/{organizationId}/Groups/{groupId}", PathParams("OrganizationGroupGetById", "organizationId", organizationId, "groupId", groupId), Params("dataSource", dataSource), null);
        }

        public async System.Threading.Tasks.Task<PageOfRESTGroup> OrganizationGroupGetAsync(Guid? organizationId, int? limit = default(int?), int? offset = default(int?), Guid? setId = default(Guid?), string displayName = default(string), string groupName = default(string), string locationFilter = default(string), string dataSource = default(string))
        {
            return (await OrganizationGroupGetAsyncWithHttpInfo(organizationId, limit, offset, setId, displayName, groupName, locationFilter, dataSource)).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<PageOfRESTGroup>> OrganizationGroupGetAsyncWithHttpInfo(Guid? organizationId, int? limit = default(int?), int? offset = default(int?), Guid? setId = default(Guid?), string displayName = default(string), string groupName = default(string), string locationFilter = default(string), string dataSource = default(string))
        {
            return InvokeAsync<PageOfRESTGroup>("OrganizationGroupGet", Method.Get, "/v6/Organizations/{organizationId}/Groups", PathParams("OrganizationGroupGet", "organizationId", organizationId), Params("limit", limit, "offset", offset, "setId", setId, "displayName", displayName, "groupName", groupName, "locationFilter", locationFilter, "dataSource", dataSource), null);
        }

        public async System.Threading.Tasks.Task<RESTGroup> OrganizationGroupGetByIdAsync(Guid? organizationId, string groupId, string dataSource = default(string))
        {
            return (await OrganizationGroupGetByIdAsyncWithHttpInfo(organizationId, groupId, dataSource)).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<RESTGroup>> OrganizationGroupGetByIdAsyncWithHttpInfo(Guid? organizationId, string groupId, string dataSource = default(string))
        {
            return InvokeAsync<RESTGroup>("OrganizationGroupGetById", Method.Get, "/v6/Organizations/{organizationId}/Groups/{groupId}", PathParams("OrganizationGroupGetById", "organizationId", organizationId, "groupId", groupId), Params("dataSource", dataSource), null);
        }
    }
}
