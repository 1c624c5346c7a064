using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The device group actions of the portal (DeviceActions): send a device's logs (its unmap and remap
    /// drives calls are esWindowsAgent.DrivesAndRemoteAdUsers's), posted to the enterprise server's esWindowsAgent action of that name.
    /// </summary>
    public partial class esWindowsAgent : ServiceProxy
    {
        /// <summary>
        /// No recipient address: the server's defaults for the rest (SendLogs' minimal profile, no diagnosis).
        /// </summary>
        public void SendLogs(int id)
        {
            var raw = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/SendLogs"), new { email = (string)null, id = id }));
            if (!raw.IsSuccess) throw raw.GetException();
        }
    }
}
