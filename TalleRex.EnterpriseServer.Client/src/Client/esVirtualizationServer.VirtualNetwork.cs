using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>Whether a space's virtual machines have virtual networks, which the portal's VPS menu asks
    /// (esVirtualizationServer/IsVirtualNetworkEnabled).</summary>
    public partial class esVirtualizationServer : ServiceProxy
    {
        public bool IsVirtualNetworkEnabled(int packageId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esVirtualizationServer/IsVirtualNetworkEnabled"), new { packageId = packageId }));
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }
    }
}
