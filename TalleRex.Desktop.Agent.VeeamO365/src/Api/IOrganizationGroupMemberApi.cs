/*
 * Declares a paged listing of the members of one group in an organization, in sync, async and
 * WithHttpInfo forms.
 */
using System;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    public interface IOrganizationGroupMemberApi : IApiAccessor
    {
        /// <summary>
        /// A group is identified by organizationId plus the string groupId, as in
        /// IOrganizationGroupApi; limit, offset, setId and dataSource are optional, default to
        /// null, and match the group search parameters of the same names.
        /// </summary>
        PageOfRESTGroupMember OrganizationGroupMemberGet(Guid? organizationId, string groupId, int? limit = default(int?), int? offset = default(int?), Guid? setId = default(Guid?), string dataSource = default(string));
        ApiResponse<PageOfRESTGroupMember> OrganizationGroupMemberGetWithHttpInfo(Guid? organizationId, string groupId, int? limit = default(int?), int? offset = default(int?), Guid? setId = default(Guid?), string dataSource = default(string));
        System.Threading.Tasks.Task<PageOfRESTGroupMember> OrganizationGroupMemberGetAsync(Guid? organizationId, string groupId, int? limit = default(int?), int? offset = default(int?), Guid? setId = default(Guid?), string dataSource = default(string));
        System.Threading.Tasks.Task<ApiResponse<PageOfRESTGroupMember>> OrganizationGroupMemberGetAsyncWithHttpInfo(Guid? organizationId, string groupId, int? limit = default(int?), int? offset = default(int?), Guid? setId = default(Guid?), string dataSource = default(string));
    }
}
