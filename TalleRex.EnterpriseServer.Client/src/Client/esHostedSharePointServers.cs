using System.Threading;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Providers.SharePoint;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The hosted SharePoint site collections page of the portal's grid (esHostedSharePointServers/GetSiteCollectionsPaged).
    /// </summary>
    public partial class esHostedSharePointServers : TalleRex.Base.BaseProxy.Base.ServiceProxy
    {
        public SharePointSiteCollectionListPaged GetSiteCollectionsPaged(int packageId, int organizationId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<SharePointSiteCollectionListPaged, object>(
                EnviromentHelper.GetUri("esHostedSharePointServers/GetSiteCollectionsPaged"),
                new { packageId, organizationId, filterColumn, filterValue, sortColumn, startRow, maximumRows }, true, CancellationToken.None));
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }
    }
}
