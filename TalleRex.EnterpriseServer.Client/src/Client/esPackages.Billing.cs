using System.Data;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.Packages;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The esPackages calls of the portal's billing screens: each posts its arguments, by name, to the enterprise
    /// server's action of that name.
    /// </summary>
    public partial class esPackages
    {
        public HostingPlanContext GetHostingPlanContext(int planId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<HostingPlanContext, object>(EnviromentHelper.GetUri("esPackages/GetHostingPlanContext"), new { planId }));
            return response.EnsureSuccessWithData();
        }

        public DataSet GetRawMyPackages(int userId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<DataSet, object>(EnviromentHelper.GetUri("esPackages/GetRawMyPackages"), new { userId }));
            return response.EnsureSuccessWithData();
        }
    }
}
