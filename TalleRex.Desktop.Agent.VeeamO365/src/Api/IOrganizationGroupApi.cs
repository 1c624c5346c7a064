/*
 * Declares group lookups for one organization: a paged search with optional filters and a fetch of
 * a single group by its id. Each lookup comes in sync, async and WithHttpInfo forms.
 */
using System;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    public interface IOrganizationGroupApi : IApiAccessor
    {
        /// <summary>
        /// Only organizationId is required; limit, offset, setId and the four string filters
        /// displayName, groupName, locationFilter and dataSource all default to null, so callers
        /// can name just the filters they need, for example OrganizationGroupGet(orgId, limit: 100,
        /// displayName: name).
        /// </summary>
        PageOfRESTGroup OrganizationGroupGet(Guid? organizationId, int? limit = default(int?), int? offset = default(int?), Guid? setId = default(Guid?), string displayName = default(string), string groupName = default(string), string locationFilter = default(string), string dataSource = default(string));
        ApiResponse<PageOfRESTGroup> OrganizationGroupGetWithHttpInfo(Guid? organizationId, int? limit = default(int?), int? offset = default(int?), Guid? setId = default(Guid?), string displayName = default(string), string groupName = default(string), string locationFilter = default(string), string dataSource = default(string));
        /// <summary>
        /// Group ids are strings here, not Guids like organizationId, and dataSource is the only
        /// optional argument; it carries the same name as the filter the paged search takes.
        /// </summary>
        RESTGroup OrganizationGroupGetById(Guid? organizationId, string groupId, string dataSource = default(string));
        ApiResponse<RESTGroup> OrganizationGroupGetByIdWithHttpInfo(Guid? organizationId, string groupId, string dataSource = default(string));
        System.Threading.Tasks.Task<PageOfRESTGroup> OrganizationGroupGetAsync(Guid? organizationId, int? limit = default(int?), int? offset = default(int?), Guid? setId = default(Guid?), string displayName = default(string), string groupName = default(string), string locationFilter = default(string), string dataSource = default(string));
        System.Threading.Tasks.Task<ApiResponse<PageOfRESTGroup>> OrganizationGroupGetAsyncWithHttpInfo(Guid? organizationId, int? limit = default(int?), int? offset = default(int?), Guid? setId = default(Guid?), string displayName = default(string), string groupName = default(string), string locationFilter = default(string), string dataSource = default(string));
        System.Threading.Tasks.Task<RESTGroup> OrganizationGroupGetByIdAsync(Guid? organizationId, string groupId, string dataSource = default(string));
        System.Threading.Tasks.Task<ApiResponse<RESTGroup>> OrganizationGroupGetByIdAsyncWithHttpInfo(Guid? organizationId, string groupId, string dataSource = default(string));
    }
}
