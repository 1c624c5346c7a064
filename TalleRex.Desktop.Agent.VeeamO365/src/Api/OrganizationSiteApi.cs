using System;
using System.Collections.Generic;
using RestSharp;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    /// <summary>
    /// Calls the OrganizationSite operations of the server at the configured base path.
    /// </summary>
    public class OrganizationSiteApi : ApiBase, IOrganizationSiteApi
    {
        public OrganizationSiteApi(string basePath) : base(basePath)
        {
        }

        public OrganizationSiteApi(Configuration configuration = null) : base(configuration)
        {
        }

        public PageOfRESTSite OrganizationSiteGet(Guid? organizationId, int? limit = null, int? offset = null, Guid? setId = null, bool? includePersonalSites = null, string parentId = null, string locationFilter = null, string filter = null, string dataSource = null)
        {
            return OrganizationSiteGetWithHttpInfo(organizationId, limit, offset, setId, includePersonalSites, parentId, locationFilter, filter, dataSource).Data;
        }

        public ApiResponse<PageOfRESTSite> OrganizationSiteGetWithHttpInfo(Guid? organizationId, int? limit = null, int? offset = null, Guid? setId = null, bool? includePersonalSites = null, string parentId = null, string locationFilter = null, string filter = null, string dataSource = null)
        {
            return Invoke<PageOfRESTSite>("OrganizationSiteGet", Method.Get, "/v6/Organizations/{organizationId}/Sites", PathParams("OrganizationSiteGet", "organizationId", organizationId), Params("limit", limit, "offset", offset, "setId", setId, "includePersonalSites", includePersonalSites, "parentId", parentId, "locationFilter", locationFilter, "filter", filter, "dataSource", dataSource), null);
        }

        public RESTSite OrganizationSiteGetById(Guid? organizationId, string siteId, string dataSource = null)
        {
            return OrganizationSiteGetByIdWithHttpInfo(organizationId, siteId, dataSource).Data;
        }

        public ApiResponse<RESTSite> OrganizationSiteGetByIdWithHttpInfo(Guid? organizationId, string siteId, string dataSource = null)
        {
            return Invoke<RESTSite>("OrganizationSiteGetById", Method.Get, "/v6/Organizations/{organizationId}/Sites/{siteId}", PathParams("OrganizationSiteGetById", "organizationId", organizationId, "siteId", siteId), Params("dataSource", dataSource), null);
        }

        public async System.Threading.Tasks.Task<PageOfRESTSite> OrganizationSiteGetAsync(Guid? organizationId, int? limit = null, int? offset = null, Guid? setId = null, bool? includePersonalSites = null, string parentId = null, string locationFilter = null, string filter = null, string dataSource = null)
        {
            return (await OrganizationSiteGetAsyncWithHttpInfo(organizationId, limit, offset, setId, includePersonalSites, parentId, locationFilter, filter, dataSource)).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<PageOfRESTSite>> OrganizationSiteGetAsyncWithHttpInfo(Guid? organizationId, int? limit = null, int? offset = null, Guid? setId = null, bool? includePersonalSites = null, string parentId = null, string locationFilter = null, string filter = null, string dataSource = null)
        {
            return InvokeAsync<PageOfRESTSite>("OrganizationSiteGet", Method.Get, "/v6/Organizations/{organizationId}/Sites", PathParams("OrganizationSiteGet", "organizationId", organizationId), Params("limit", limit, "offset", offset, "setId", setId, "includePersonalSites", includePersonalSites, "parentId", parentId, "locationFilter", locationFilter, "filter", filter, "dataSource", dataSource), null);
        }

        public async System.Threading.Tasks.Task<RESTSite> OrganizationSiteGetByIdAsync(Guid? organizationId, string siteId, string dataSource = null)
        {
            return (await OrganizationSiteGetByIdAsyncWithHttpInfo(organizationId, siteId, dataSource)).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<RESTSite>> OrganizationSiteGetByIdAsyncWithHttpInfo(Guid? organizationId, string siteId, string dataSource = null)
        {
            return InvokeAsync<RESTSite>("OrganizationSiteGetById", Method.Get, "/v6/Organizations/{organizationId}/Sites/{siteId}", PathParams("OrganizationSiteGetById", "organizationId", organizationId, "siteId", siteId), Params("dataSource", dataSource), null);
        }
    }
}
