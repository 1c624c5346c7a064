using System.Threading;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Providers.SharePoint;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The SharePoint Enterprise site collections page and disk space of the portal's grids (esHostedSharePointServersEnt).
    /// </summary>
    public partial class esHostedSharePointServersEnt : TalleRex.Base.BaseProxy.Base.ServiceProxy
    {
        public SharePointEnterpriseSiteCollectionListPaged Enterprise_GetSiteCollectionsPaged(int packageId, int organizationId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<SharePointEnterpriseSiteCollectionListPaged, object>(
                EnviromentHelper.GetUri("esHostedSharePointServersEnt/Enterprise_GetSiteCollectionsPaged"),
                new { packageId, organizationId, filterColumn, filterValue, sortColumn, startRow, maximumRows }, true, CancellationToken.None));
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>The disk space of the organization's site collections; errorCode is negative when the server could not read it.</summary>
        public SharePointSiteDiskSpace[] Enterprise_CalculateSharePointSitesDiskSpace(int itemId, out int errorCode)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.SharePointSiteDiskSpacesResultObject, object>(
                EnviromentHelper.GetUri("esHostedSharePointServersEnt/Enterprise_CalculateSharePointSitesDiskSpace"), new { itemId }, true, CancellationToken.None));
            if (!result.IsSuccess)
                throw result.GetException();
            errorCode = result.Data == null || result.Data.IsSuccess ? 0 : -1;
            return result.Data?.Value;
        }
    }
}
