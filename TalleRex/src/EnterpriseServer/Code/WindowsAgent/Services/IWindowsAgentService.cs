/*
 * Declares Windows agent data access: building device reports, listing a device's users, and
 * fetching agent settings for an item. The settingId may be null, and deviceType gives the device
 * kind.
 */
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.WindowsAgent;
using TalleRex.CoreEnterpriseServer.Base.WindowsAgent.DevicesReport;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Services
{
    public interface IWindowsAgentService
    {
        IEnumerable<DeviceReportBase> GetDevicesReport(DeviceInfo[] devices, bool showDriveInfo = true);

        IEnumerable<DeviceUserInfo> GetDeviceUsers(int deviceId, int itemId);

        WinAgentSettings GetWinAgentSettingsBySettingId(int itemId, int? settingId, Core.Common.Providers.Base.WinAgent.DeviceType deviceType);
    }
}
