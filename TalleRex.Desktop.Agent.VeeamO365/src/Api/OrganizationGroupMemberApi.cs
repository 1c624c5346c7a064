using System;
using System.Collections.Generic;
using RestSharp;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    /// <summary>
    /// Calls the OrganizationGroupMember operations of the server at the configured base path.
    /// </summary>
    public class OrganizationGroupMemberApi : ApiBase, IOrganizationGroupMemberApi
    {
        public OrganizationGroupMemberApi(string basePath) : base(basePath)
        {
        }

        public OrganizationGroupMemberApi(Configuration configuration = null) : base(configuration)
        {
        }

        public PageOfRESTGroupMember OrganizationGroupMemberGet(Guid? organizationId, string groupId, int? limit = default(int?), int? offset = default(int?), Guid? setId = default(Guid?), string dataSource = default(string))
        {
            return OrganizationGroupMemberGetWithHttpInfo(organizationId, groupId, limit, offset, setId, dataSource).Data;
        }

        public ApiResponse<PageOfRESTGroupMember> OrganizationGroupMemberGetWithHttpInfo(Guid? organizationId, string groupId, int? limit = default(int?), int? offset = default(int?), Guid? setId = default(Guid?), string dataSource = default(string))
        {
            return Invoke<PageOfRESTGroupMember>("OrganizationGroupMemberGet", Method.Get, "/v6/Organizations/{organizationId}/Groups/{groupId}/Members", PathParams("OrganizationGroupMemberGet", "organizationId", organizationId, "groupId", groupId), Params("limit", limit, "offset", offset, "setId", setId, "dataSource", dataSource), null);
        }

        public async System.Threading.Tasks.Task<PageOfRESTGroupMember> OrganizationGroupMemberGetAsync(Guid? organizationId, string groupId, int? limit = default(int?), int? offset = default(int?), Guid? setId = default(Guid?), string dataSource = default(string))
        {
            return (await OrganizationGroupMemberGetAsyncWithHttpInfo(organizationId, groupId, limit, offset, setId, dataSource)).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<PageOfRESTGroupMember>> OrganizationGroupMemberGetAsyncWithHttpInfo(Guid? organizationId, string groupId, int? limit = default(int?), int? offset = default(int?), Guid? setId = default(Guid?), string dataSource = default(string))
        {
            return InvokeAsync<PageOfRESTGroupMember>("OrganizationGroupMemberGet", Method.Get, "/v6/Organizations/{organizationId}/Groups/{groupId}/Members", PathParams("OrganizationGroupMemberGet", "organizationId", organizationId, "groupId", groupId), Params("limit", limit, "offset", offset, "setId", setId, "dataSource", dataSource), null);
        }
    }
}
