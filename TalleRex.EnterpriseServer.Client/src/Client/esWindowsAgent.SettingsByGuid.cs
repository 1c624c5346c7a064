using System;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The one-argument form the portal's device screens call (Telemetry, DeviceDetails, ScreenConnectHelper):
    /// the older service's GetWinAgentSettingsByDeviceGuid(guid), which answered the device's settings as
    /// stored, without the ScreenConnect password from the vault.
    /// </summary>
    public partial class esWindowsAgent : ServiceProxy
    {
        public WinAgentSettings GetWinAgentSettingsByDeviceGuid(Guid guid)
        {
            return GetWinAgentSettingsByDeviceGuid(guid, false);
        }
    }
}
