/*
 * Declares user lookups within an organization: a paged listing with optional set, name, location
 * and data source filters, and a fetch of one user by string id. Each is available synchronously
 * or as a Task, plain or wrapped in an ApiResponse.
 */
using System;
using System.Threading.Tasks;
using RestSharp;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    public interface IOrganizationUserApi : IApiAccessor
    {
        /// <summary>
        /// userName and displayName are both strings and sit next to each other, so a positional
        /// call can swap them silently; named arguments avoid that, for example userName: x,
        /// displayName: y.
        /// </summary>
        PageOfRESTUser OrganizationUserGet(Guid? organizationId, int? limit = null, int? offset = null, Guid? setId = null, string userName = null, string displayName = null, string locationFilter = null, string dataSource = null);
        ApiResponse<PageOfRESTUser> OrganizationUserGetWithHttpInfo(Guid? organizationId, int? limit = null, int? offset = null, Guid? setId = null, string userName = null, string displayName = null, string locationFilter = null, string dataSource = null);
        /// <summary>
        /// Returns a single RESTUser rather than a page, and dataSource is the only optional
        /// argument.
        /// </summary>
        RESTUser OrganizationUserGetById(Guid? organizationId, string userId, string dataSource = null);
        ApiResponse<RESTUser> OrganizationUserGetByIdWithHttpInfo(Guid? organizationId, string userId, string dataSource = null);
        System.Threading.Tasks.Task<PageOfRESTUser> OrganizationUserGetAsync(Guid? organizationId, int? limit = null, int? offset = null, Guid? setId = null, string userName = null, string displayName = null, string locationFilter = null, string dataSource = null);
        System.Threading.Tasks.Task<ApiResponse<PageOfRESTUser>> OrganizationUserGetAsyncWithHttpInfo(Guid? organizationId, int? limit = null, int? offset = null, Guid? setId = null, string userName = null, string displayName = null, string locationFilter = null, string dataSource = null);
        System.Threading.Tasks.Task<RESTUser> OrganizationUserGetByIdAsync(Guid? organizationId, string userId, string dataSource = null);
        System.Threading.Tasks.Task<ApiResponse<RESTUser>> OrganizationUserGetByIdAsyncWithHttpInfo(Guid? organizationId, string userId, string dataSource = null);
    }
}
