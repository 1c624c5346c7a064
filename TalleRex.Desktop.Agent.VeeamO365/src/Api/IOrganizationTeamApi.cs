/*
 * Declares team lookups within an organization: a paged listing narrowed by set, display name or
 * data source, and a fetch of one team by string id. Each is offered in synchronous and Task
 * forms, plain or wrapped in an ApiResponse.
 */
using System;
using System.Threading.Tasks;
using RestSharp;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    public interface IOrganizationTeamApi : IApiAccessor
    {
        /// <summary>
        /// Apart from setId and dataSource, teams can be filtered only by displayName. All optional
        /// arguments default to null and follow organizationId, so named arguments keep a call
        /// correct when earlier ones are skipped.
        /// </summary>
        PageOfRESTTeam OrganizationTeamGet(Guid? organizationId, int? limit = null, int? offset = null, Guid? setId = null, string displayName = null, string dataSource = null);
        ApiResponse<PageOfRESTTeam> OrganizationTeamGetWithHttpInfo(Guid? organizationId, int? limit = null, int? offset = null, Guid? setId = null, string displayName = null, string dataSource = null);
        RESTTeam OrganizationTeamGetById(Guid? organizationId, string teamId, string dataSource = null);
        ApiResponse<RESTTeam> OrganizationTeamGetByIdWithHttpInfo(Guid? organizationId, string teamId, string dataSource = null);
        System.Threading.Tasks.Task<PageOfRESTTeam> OrganizationTeamGetAsync(Guid? organizationId, int? limit = null, int? offset = null, Guid? setId = null, string displayName = null, string dataSource = null);
        System.Threading.Tasks.Task<ApiResponse<PageOfRESTTeam>> OrganizationTeamGetAsyncWithHttpInfo(Guid? organizationId, int? limit = null, int? offset = null, Guid? setId = null, string displayName = null, string dataSource = null);
        System.Threading.Tasks.Task<RESTTeam> OrganizationTeamGetByIdAsync(Guid? organizationId, string teamId, string dataSource = null);
        System.Threading.Tasks.Task<ApiResponse<RESTTeam>> OrganizationTeamGetByIdAsyncWithHttpInfo(Guid? organizationId, string teamId, string dataSource = null);
    }
}
