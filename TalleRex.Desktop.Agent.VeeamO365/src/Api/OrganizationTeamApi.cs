using System;
using System.Collections.Generic;
using RestSharp;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    /// <summary>
    /// Calls the OrganizationTeam operations of the server at the configured base path.
    /// </summary>
    public class OrganizationTeamApi : ApiBase, IOrganizationTeamApi
    {
        public OrganizationTeamApi(string basePath) : base(basePath)
        {
        }

        public OrganizationTeamApi(Configuration configuration = null) : base(configuration)
        {
        }

        public PageOfRESTTeam OrganizationTeamGet(Guid? organizationId, int? limit = null, int? offset = null, Guid? setId = null, string displayName = null, string dataSource = null)
        {
            return OrganizationTeamGetWithHttpInfo(organizationId, limit, offset, setId, displayName, dataSource).Data;
        }

        public ApiResponse<PageOfRESTTeam> OrganizationTeamGetWithHttpInfo(Guid? organizationId, int? limit = null, int? offset = null, Guid? setId = null, string displayName = null, string dataSource = null)
        {
            return Invoke<PageOfRESTTeam>("OrganizationTeamGet", Method.Get, "/v6/Organizations/{organizationId}/Teams", PathParams("OrganizationTeamGet", "organizationId", organizationId), Params("limit", limit, "offset", offset, "setId", setId, "displayName", displayName, "dataSource", dataSource), null);
        }

        public RESTTeam OrganizationTeamGetById(Guid? organizationId, string teamId, string dataSource = null)
        {
            return OrganizationTeamGetByIdWithHttpInfo(organizationId, teamId, dataSource).Data;
        }

        public ApiResponse<RESTTeam> OrganizationTeamGetByIdWithHttpInfo(Guid? organizationId, string teamId, string dataSource = null)
        {
            return Invoke<RESTTeam>("OrganizationTeamGetById", Method.Get, "/v6/Organizations/{organizationId}/Teams/{teamId}", PathParams("OrganizationTeamGetById", "organizationId", organizationId, "teamId", teamId), Params("dataSource", dataSource), null);
        }

        public async System.Threading.Tasks.Task<PageOfRESTTeam> OrganizationTeamGetAsync(Guid? organizationId, int? limit = null, int? offset = null, Guid? setId = null, string displayName = null, string dataSource = null)
        {
            return (await OrganizationTeamGetAsyncWithHttpInfo(organizationId, limit, offset, setId, displayName, dataSource)).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<PageOfRESTTeam>> OrganizationTeamGetAsyncWithHttpInfo(Guid? organizationId, int? limit = null, int? offset = null, Guid? setId = null, string displayName = null, string dataSource = null)
        {
            return InvokeAsync<PageOfRESTTeam>("OrganizationTeamGet", Method.Get, "/v6/Organizations/{organizationId}/Teams", PathParams("OrganizationTeamGet", "organizationId", organizationId), Params("limit", limit, "offset", offset, "setId", setId, "displayName", displayName, "dataSource", dataSource), null);
        }

        public async System.Threading.Tasks.Task<RESTTeam> OrganizationTeamGetByIdAsync(Guid? organizationId, string teamId, string dataSource = null)
        {
            return (await OrganizationTeamGetByIdAsyncWithHttpInfo(organizationId, teamId, dataSource)).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<RESTTeam>> OrganizationTeamGetByIdAsyncWithHttpInfo(Guid? organizationId, string teamId, string dataSource = null)
        {
            return InvokeAsync<RESTTeam>("OrganizationTeamGetById", Method.Get, "/v6/Organizations/{organizationId}/Teams/{teamId}", PathParams("OrganizationTeamGetById", "organizationId", organizationId, "teamId", teamId), Params("dataSource", dataSource), null);
        }
    }
}
