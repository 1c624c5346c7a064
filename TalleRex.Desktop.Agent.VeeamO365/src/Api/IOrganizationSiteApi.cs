/*
 * Declares site lookups within an organization: a paged listing with many optional filters and a
 * fetch of one site by its identifier. Each lookup is offered synchronously and as a Task, and
 * each of those either returns the bare model or wraps it in an ApiResponse.
 */
using System;
using System.Threading.Tasks;
using RestSharp;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    public interface IOrganizationSiteApi : IApiAccessor
    {
        /// <summary>
        /// Only organizationId has no default; limit, offset and the six filters from setId to
        /// dataSource all default to null and are positional, so skipping one in the middle needs
        /// named arguments, for example limit: 50, filter: x.
        /// </summary>
        PageOfRESTSite OrganizationSiteGet(Guid? organizationId, int? limit = null, int? offset = null, Guid? setId = null, bool? includePersonalSites = null, string parentId = null, string locationFilter = null, string filter = null, string dataSource = null);
        ApiResponse<PageOfRESTSite> OrganizationSiteGetWithHttpInfo(Guid? organizationId, int? limit = null, int? offset = null, Guid? setId = null, bool? includePersonalSites = null, string parentId = null, string locationFilter = null, string filter = null, string dataSource = null);
        /// <summary>
        /// Sites are addressed by a string siteId rather than a Guid like the organization, and
        /// dataSource is the only optional argument here.
        /// </summary>
        RESTSite OrganizationSiteGetById(Guid? organizationId, string siteId, string dataSource = null);
        ApiResponse<RESTSite> OrganizationSiteGetByIdWithHttpInfo(Guid? organizationId, string siteId, string dataSource = null);
        System.Threading.Tasks.Task<PageOfRESTSite> OrganizationSiteGetAsync(Guid? organizationId, int? limit = null, int? offset = null, Guid? setId = null, bool? includePersonalSites = null, string parentId = null, string locationFilter = null, string filter = null, string dataSource = null);
        System.Threading.Tasks.Task<ApiResponse<PageOfRESTSite>> OrganizationSiteGetAsyncWithHttpInfo(Guid? organizationId, int? limit = null, int? offset = null, Guid? setId = null, bool? includePersonalSites = null, string parentId = null, string locationFilter = null, string filter = null, string dataSource = null);
        System.Threading.Tasks.Task<RESTSite> OrganizationSiteGetByIdAsync(Guid? organizationId, string siteId, string dataSource = null);
        System.Threading.Tasks.Task<ApiResponse<RESTSite>> OrganizationSiteGetByIdAsyncWithHttpInfo(Guid? organizationId, string siteId, string dataSource = null);
    }
}
