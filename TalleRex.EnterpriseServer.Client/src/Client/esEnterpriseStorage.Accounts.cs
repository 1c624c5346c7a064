using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.OS;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The portal's proxy of an organization's cloud folders (the portal's esEnterpriseStorage service, which the
    /// enterprise server serves as esCynedexCloudFolders): each method posts its arguments, by name, to the action of
    /// its name there and throws the server's error when the call fails. Only the calls the portal's organization user
    /// and storage pages make.
    /// </summary>
    public partial class esEnterpriseStorage : ServiceProxy
    {
        public ExchangeAccount[] SearchESAccounts(int itemId, string filterColumn, string filterValue, string sortColumn)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeAccount[], object>(EnviromentHelper.GetUri("esCynedexCloudFolders/SearchESAccounts"), new { itemId, filterColumn, filterValue, sortColumn }));
            return response.EnsureSuccessWithData();
        }

        public ExchangeAccount[] SearchESAccountsWithPermissions(int itemId, string filterColumn, string filterValue, string sortColumn)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeAccount[], object>(EnviromentHelper.GetUri("esCynedexCloudFolders/SearchESAccountsWithPermissions"), new { itemId, filterColumn, filterValue, sortColumn }));
            return response.EnsureSuccessWithData();
        }

        public OrganizationStatistics GetStatisticsByOrganization(int itemId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<OrganizationStatistics, object>(EnviromentHelper.GetUri("esCynedexCloudFolders/GetStatisticsByOrganization"), new { itemId }));
            return response.EnsureSuccessWithData();
        }

        public bool CheckUsersDomainExists(int itemId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esCynedexCloudFolders/CheckUsersDomainExists"), new { itemId }));
            return response.EnsureSuccessWithData();
        }

        public SystemFile GetPersonalFolder(int itemId, int accountId, bool loadUsage)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<SystemFile, object>(EnviromentHelper.GetUri("esCynedexCloudFolders/GetPersonalFolder"), new { itemId, accountId, loadUsage }));
            return response.EnsureSuccessWithData();
        }
    }
}
