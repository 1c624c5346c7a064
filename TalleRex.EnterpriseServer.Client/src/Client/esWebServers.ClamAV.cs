using System.Threading;
using TalleRex.Base.BaseProxy.Helpers;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// Whether the space's web sites are scanned by ClamAV (the portal's space items grid), on the route its name gives
    /// (TalleRex.EnterpriseServer.WebServices's esWebServersController has the action). No controller of TalleRex.EnterpriseServer serves it: the grid answers as the server answers.
    /// </summary>
    public partial class esWebServers
    {
        public bool IsClamAVEnabled(int packageId)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(
                EnviromentHelper.GetUri("esWebServers/IsClamAVEnabled"), new { packageId }, true, CancellationToken.None));
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }
    }
}
