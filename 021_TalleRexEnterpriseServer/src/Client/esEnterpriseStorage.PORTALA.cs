using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.OS;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The portal's proxy of the enterprise server's esEnterpriseStorage service (an organization's cloud folders):
    /// each method posts its arguments, by name, to "esEnterpriseStorage/&lt;method&gt;" and throws the server's error
    /// when the call fails. The argument names are those of the service's actions (declared by the older web-service
    /// generation, 036, only). Only the calls the portal's organization user and storage pages make.
    /// </summary>
    public partial class esEnterpriseStorage : ServiceProxy
    {
        public ExchangeAccount[] SearchESAccounts(int itemId, string filterColumn, string filterValue, string sortColumn)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeAccount[], object>(EnviromentHelper.GetUri("esEnterpriseStorage/SearchESAccounts"), new { itemId, filterColumn, filterValue, sortColumn }));
            return response.EnsureSuccessWithData();
        }

        public ExchangeAccount[] SearchESAccountsWithPermissions(int itemId, string filterColumn, string filterValue, string sortColumn)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeAccount[], object>(EnviromentHelper.GetUri("esEnterpriseStorage/SearchESAccountsWithPermissions"), new { itemId, filterColumn, filterValue, sortColumn }));
            return response.EnsureSuccessWithData();
        }

        public OrganizationStatistics GetStatisticsByOrganization(int itemId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<OrganizationStatistics, object>(EnviromentHelper.GetUri("esEnterpriseStorage/GetStatisticsByOrganization"), new { itemId }));
            return response.EnsureSuccessWithData();
        }

        public bool CheckUsersDomainExists(int itemId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esEnterpriseStorage/CheckUsersDomainExists"), new { itemId }));
            return response.EnsureSuccessWithData();
        }

        public SystemFile GetPersonalFolder(int itemId, int accountId, bool loadUsage)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<SystemFile, object>(EnviromentHelper.GetUri("esEnterpriseStorage/GetPersonalFolder"), new { itemId, accountId, loadUsage }));
            return response.EnsureSuccessWithData();
        }
    }
}
