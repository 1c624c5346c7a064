using System.Threading;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Providers.SharePoint;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The SharePoint Enterprise site collections page and disk space of the portal's grids, on the routes and bodies
    /// of 036's esHostedSharePointServersEntController. No controller of 023 serves them: each grid answers as the server answers.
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

        public SharePointSiteDiskSpace[] Enterprise_CalculateSharePointSitesDiskSpace(int itemId, out int errorCode)
        {
            // 036's answer: the disk space rows and the error code in one object.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<DiskSpaceAnswer, object>(
                EnviromentHelper.GetUri("esHostedSharePointServersEnt/Enterprise_CalculateSharePointSitesDiskSpace"), new { itemId }, true, CancellationToken.None));
            if (!result.IsSuccess)
                throw result.GetException();
            errorCode = result.Data == null ? 0 : result.Data.errorCode;
            return result.Data?.Result;
        }

        private class DiskSpaceAnswer
        {
            public SharePointSiteDiskSpace[] Result { get; set; }
            public int errorCode { get; set; }
        }
    }
}
