using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.ResourcesChart;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The cloud-folders chart data the portal's CloudFoldersChartController asks esEnterpriseStorage for: the enterprise
    /// server serves it as esCynedexCloudFolders/GetResourcesData.
    /// </summary>
    public partial class esEnterpriseStorage : ServiceProxy
    {
        public CloudFoldersResourcesDataChart GetResourcesData(int itemId, string resourceCategory, string resourceGroup, bool isSystemLevelMode)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<CloudFoldersResourcesDataChart, object>(EnviromentHelper.GetUri("esCynedexCloudFolders/GetResourcesData"),
                new { itemId, resourceCategory, resourceGroup, isSystemLevelMode }));
            return response.EnsureSuccessWithData();
        }
    }
}
