using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    // IAzureApplicationsController's names (the ones TalleRex.EnterpriseServer and TalleRex.EnterpriseServer.Client's proxies call) for the members the parts hold under other names.
    public partial class AzureApplicationsController
    {
        public Task<AzureAppDashboardInfo> GetAppDashboard() => GetDashboardAsync();

        public Task<PagedData<AzureApplicationCatalogInfo>> GetApplicationCatalogPaged(int? excludeGroupId, int pageSize, int pageIndex,
            string searchColumn, string searchInput, string orderBy, string filter, int[] excludeApplicationIds = null)
            => SearchAzureApplicationCatalogByOrderAsync(pageIndex, pageSize, orderBy, searchInput, searchColumn, filter, excludeApplicationIds, excludeGroupId);

        public Task<AzureApplicationCustomerInfo[]> GetApplicationCustomers(int applicationId) => GetAvailableOrganizationsForApplicationAsync(applicationId);
    }
}
