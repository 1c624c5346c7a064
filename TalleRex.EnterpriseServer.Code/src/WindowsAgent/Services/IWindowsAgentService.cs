using System;
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesReport;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Infos;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Services
{
    // The device reports, settings and update status that WindowsAgentService computes for the controllers.
    public interface IWindowsAgentService
    {
        HashSet<int> GetDeviceIdsWithSavedBitLockerKeys(int[] deviceIds);
        IEnumerable<DeviceReportBase> GetDevicesReport(DeviceInfo[] devices, HashSet<int> devicesWithBitLockerKeys, bool showDriveInfo = true,
            bool hideTpm = false, bool groupByLocation = true);
        IEnumerable<DeviceUserInfo> GetDeviceUsers(int deviceId, int itemId);
        WinAgentSettings GetWinAgentSettingsBySettingId(int itemId, int settingId);
        WinAgentSettings GetWinAgentSettingsBySettingId(int itemId, int? settingId, DeviceType deviceType);
        DeviceMissingUpdatesStatus? GetUpdatesStatus(DeviceReportSystemInfo info, int? criticalUpdateSlaDays);
        bool IsDeviceOperationSystemMeetSla(string osName, string buildNumber);
        OsServicingRefreshResult RefreshOsServicingStatusForAllDevices();
        DateTime GetTodayUtc();
        List<OsCatalogEntry> LoadOsServicingCatalog();
        DeviceMissingUpdatesStatus? GetVisibleUpdatesStatus(DeviceMissingUpdatesStatus? status);
        string UpdatesStatusToString(DeviceMissingUpdatesStatus? status);
        DeviceDefenderStats GetDeviceDefenderStats(int deviceId);
    }
}
