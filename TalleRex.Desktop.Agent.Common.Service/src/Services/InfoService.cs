/*
 * Builds the device information sent with heartbeats and keeps its last JSON form in InfoCached.
 * GetInfo gathers WSUS registry settings, local users, Azure Monitor install state, geolocation
 * and the ScreenConnect setting, serializes the result, and returns null when nothing has changed.
 * HeartbeatService reads InfoCached to decide whether a light heartbeat is allowed and to supply
 * firewall data for IoT, and SetWindows11Compatibility records a Windows 11 compatibility flag
 * after a successful heartbeat.
 */
using TalleRex.Desktop.Agent.Common.Service.Model;
using TalleRex.Desktop.Agent.Common.Service.Services.Intall;
using TalleRex.Desktop.Agent.Common.Service.Setting;
using TalleRex.Desktop.Agent.Common.Services;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Infos;
using Newtonsoft.Json;
using System;
using System.Globalization;
using DeviceInfo = TalleRex.Desktop.Agent.Common.Service.Model.DeviceInfo;
using DeviceSettings = TalleRex.Desktop.Agent.Common.Service.Setting.DeviceSettings;

namespace TalleRex.Desktop.Agent.Common.Service.Services
{
    /// <summary>
    /// Provides a mechanism for getting general info about the computer and data.
    /// </summary>
    public class InfoService : Singleton<InfoService>
    {
        /// <summary>
        /// Common Constructor
        /// </summary>
        private InfoService() { }

        /// <summary>
        /// Gets and sets the cache of the most recently generated information.
        /// </summary>
        public string InfoCached { get; set; }

        /// <summary>
        /// Gets the system information.
        /// </summary>
        /// <returns>
        /// An instance of <see cref="AgentInfo"/> containing the computer's information.
        /// </returns>
        public AgentInfo GetInfo()
        {
            try
            {
                AgentInfo agentInfo = new AgentInfo();

                // The nested initializer sets WsusServer on the existing GetSystemInfo object
                // instead of creating a new one.
                DeviceInfo deviceInfo = new DeviceInfo
                {
                    GetSystemInfo =
                    {
                        WsusServer = GetWsusServerInfo()
                    }
                };

                Log.Info("Get local users and groups info");
                LocalUsersInfo localUsersInfo = LocalUsersService.Inst.GetLocalUsersInfo();

                Log.Info("Get system info");

                agentInfo.SystemInfo = deviceInfo.GetSystemInfo;
                agentInfo.IsLogAnalyticsInstalled = AzureMonitorService.Inst.IsInstalled();
                agentInfo.GeoLocation = GeolocationService.Inst.Location;
                agentInfo.SystemInfo.ScreenConnectID = DeviceSettings.Inst[DeviceSettingKeys.ScreenConnectId];

                // Serialized before LocalUsersInfo is attached, so local user data never becomes
                // part of the cached string or the comparison.
                string strInfo = JsonConvert.SerializeObject(agentInfo);

                string infoCached = InfoCached;
                // Null is returned only when the new JSON equals a non-empty cache and no local
                // user info was found. Callers therefore get null both for unchanged data and for
                // errors.
                if (!string.IsNullOrEmpty(infoCached) && infoCached.Equals(strInfo) && localUsersInfo == null)
                {
                    Log.Info("GetInfo from cache");
                    return null;
                }
                Log.Info($"GetInfo get from new value. Old Info (length: {infoCached?.Length}) is different from New info (length: {strInfo.Length})");
                // The cache is updated before the info is returned. The next identical call
                // therefore returns null unless local user info is present.
                InfoCached = strInfo;

                agentInfo.LocalUsersInfo = localUsersInfo;
                Log.Info(CultureInfo.InvariantCulture, "Agent Info: " + strInfo);

                return agentInfo;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error getting info");
                return null;
            }
        }

        private DeviceInfo_WsusServer GetWsusServerInfo()
        {
            Log.Info("Get WSUS server info...");

            try
            {
                //See if WSUS is configured to be used
                bool isWsusServerUsed = Convert.ToBoolean(RegistryService.Inst.
                    GetHklmKey(@"SOFTWARE\Policies\Microsoft\Windows\WindowsUpdate\AU", "UseWUServer", false));

                //Get the url of the WSUS
                string wsusServerUrl = Convert.ToString(RegistryService.Inst.
                    GetHklmKey(@"SOFTWARE\Policies\Microsoft\Windows\WindowsUpdate", "WUServer", false));

                Log.Info("WSUS server info obtained.");
                return new DeviceInfo_WsusServer
                {
                    IsWsusServerUsed = isWsusServerUsed,
                    WsusServerUrl = wsusServerUrl
                };
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Sets the Win11Compatible DeviceSetting
        /// </summary>
        /// <param name="info"></param>
        public void SetWindows11Compatibility(AgentInfo info)
        {
            if (info == null)
                return;

            var tpmStatus = info.SystemInfo?.System?.Windows11Compatibility;

            // Only a value of "yes", in any letter case, writes True. Any other value leaves a
            // previously stored setting unchanged.
            if (!string.IsNullOrEmpty(tpmStatus) && tpmStatus.Equals("yes", StringComparison.InvariantCultureIgnoreCase))
            {
                DeviceSettings.Inst[DeviceSettingKeys.Windows11Compatible] = bool.TrueString;
            }
        }
    }
}
