/*
 * Parses one device's agent-reported JSON and answers health checks from its SystemInfo section:
 * disk space, firewall and antivirus, updates, drivers, Azure AD join, OS and agent version,
 * external IP and Windows activation. Online, offline and orphaned status comes from a timestamp
 * alone. The string constructor runs DeserializeDeviceInfo; an instance from the parameterless
 * constructor has no parsed data until that method is called. With no data, FirewallNotOptimal and
 * AntiVirusNotOptimal answer true, and the other JSON checks answer false or null.
 */
using System;
using System.Linq;
using TalleRex.Core.Common.Providers.Base.WinAgent;
using TalleRex.CoreEnterpriseServer.Base.WindowsAgent;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TalleRex.Core.Common.Providers.Base.WinAgent.Infos;
 using TalleRex.CoreEnterpriseServer.Base.Common;

namespace TalleRex.CoreEnterpriseServer.Code.WindowsAgent.Helpers
{
    public class DeviceStatusHelper
    {
        /// <summary>
        /// Parsed root token; null when parsing threw.
        /// </summary>
        private JToken _deviseInfo;
        /// <summary>
        /// Raw JSON kept so AgentsNotUpToDateWithLastVersion can hand it to GetAgentVersion, which
        /// parses it again.
        /// </summary>
        private string _jsonInfo;

        /// <summary>
        /// Recomputed on each read. It yields the SystemInfo child only when the root exists, has
        /// children and contains that key; otherwise it yields null.
        /// </summary>
        private JToken DeviceSystemInfo
        {
            get
            {
                if (_deviseInfo == null || !_deviseInfo.HasValues || _deviseInfo.SelectToken("SystemInfo") == null)
                    return null;
                return _deviseInfo?["SystemInfo"];
            }
        }

        private JToken DeviceSystemInfoAntivirusStatus
        {
            get
            {              
                if (DeviceSystemInfo?.SelectToken("AntiVirusStatus") == null)
                    return null;
                return DeviceSystemInfo?["AntiVirusStatus"];
            }
        }

        private bool DeviceSystemInfoIsNull => DeviceSystemInfo == null;

        public DeviceStatusHelper()
        { }

        public DeviceStatusHelper(string jsonInfo)
        {
            DeserializeDeviceInfo(jsonInfo);
        }

        public void DeserializeDeviceInfo(string jsonInfo)
        {
            // Any exception from parsing is caught below and clears both fields, so the checks
            // fall back to their no-info answers.
            if (string.IsNullOrEmpty(jsonInfo))
            {
                _deviseInfo = null;
                _jsonInfo = string.Empty;
            }
            try
            {
                _jsonInfo = jsonInfo;
                _deviseInfo = JsonHelper.DeserializeExcludingNulls(jsonInfo);
            }
            catch (Exception)
            {
                _deviseInfo = null;
                _jsonInfo = string.Empty;
            }
        }

        /// <summary>
        /// Maps the connection state to a tri-state: true for online, false for offline, and null
        /// for orphaned.
        /// </summary>
        public bool? OnlineStatus(OrganizationDeviceSettings deviceSettings, DateTime dt)
        {
            switch (GetDeviceConnectStatus(deviceSettings, dt))
            {
                case DeviceConnectStatus.Online:
                    return true;
                case DeviceConnectStatus.Offline:
                    return false;
                case DeviceConnectStatus.Orphaned:
                    return null;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Only LowSpace yields true; missing disk data yields false, so a device without data is
        /// not flagged.
        /// </summary>
        public bool LowDriveSpace(OrganizationDeviceSettings deviceSettings, DeviceSettings settings)
        {
            switch (GetDeviceFreeSpaceStatus(deviceSettings, settings))
            {
                case DeviceSpaceStatus.Ok:
                    return false;
                case DeviceSpaceStatus.LowSpace:
                    return true;
                case DeviceSpaceStatus.NoInfo:
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Missing or undeserializable firewall data counts as not optimal.
        /// </summary>
        public bool FirewallNotOptimal()
        {
            if (DeviceSystemInfoIsNull)
                return true;

            var firewallInfoToken = DeviceSystemInfo?["Firewall"];
            if (string.IsNullOrEmpty(firewallInfoToken?.ToString()))
                return true;

            var firewallInfo = JsonConvert.DeserializeObject<DeviceInfo_Firewall>(firewallInfoToken?.ToString());
            if (firewallInfo == null)
                return true;

            // The domain profile flag is nullable. When it is reported, all three profiles must be
            // enabled. When it is null, only home/work and public are checked. For example, domain
            // false with the other two true returns true.
            if (firewallInfo.IsDomainNetworksEnabled != null)
            {
                return firewallInfo.IsDomainNetworksEnabled.Value &&
                       firewallInfo.IsHomeOrWorkNetworksEnabled &&
                       firewallInfo.IsPublicNetworksEnabled
                    ? false
                    : true;
            }

            return firewallInfo.IsHomeOrWorkNetworksEnabled && firewallInfo.IsPublicNetworksEnabled ? false : true;
        }

        /// <summary>
        /// Only the exact, case-sensitive text "Ok" counts as optimal; a missing status counts as
        /// not optimal.
        /// </summary>
        public bool AntiVirusNotOptimal()
        {
            if (DeviceSystemInfoIsNull)
                return true;

            if (DeviceSystemInfo?.SelectToken("AntiVirusStatus") != null)
            {
                return DeviceSystemInfo["AntiVirusStatus"].ToString() == "Ok" ? false : true;
            }
            return true;
        }

        /// <summary>
        /// Critical and optional gaps both count as missing updates. GetDeviceStatus never produces
        /// Updating.
        /// </summary>
        public bool MissingUpdates()
        {
            switch (GetDeviceStatus())
            {
                case DeviceStatus.MissingCriticalUpdates:
                    return true;
                case DeviceStatus.MissingOptionalUpdates:
                    return true;
                case DeviceStatus.NoInfo:
                    return false;
                case DeviceStatus.Ok:
                    return false;
                case DeviceStatus.Updating:
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns true only if the deserialized list holds at least one driver whose IsSigned is
        /// false; a missing section or list gives false.
        /// </summary>
        public bool AnyUnsignedDrivers()
        {
            var jToken = DeviceSystemInfo?["Drivers"];
            if (string.IsNullOrEmpty(jToken?.ToString()))
            {
                return false;
            }

            var driversInfo = JsonConvert.DeserializeObject<DeviceInfo_Drivers>(jToken?.ToString());
            return driversInfo?.Drivers?.Where(o => !o.IsSigned).Any() == true;
        }

        public bool AzureAdJoined()
        {
            var jToken = DeviceSystemInfo?["System"];
            if (string.IsNullOrEmpty(jToken?.ToString()))
            {
                return false;
            }

            var driversInfo = JsonConvert.DeserializeObject<DeviceInfo_System>(jToken?.ToString());
            return driversInfo.AzureAdJoined;
        }

        /// <summary>
        /// Parses OS.Version with System.Version, so "10.0.19045" works. A value with fewer than
        /// two numeric parts throws from the Version constructor.
        /// </summary>
        public Version OsVersion()
        {
           var jToken = DeviceSystemInfo?["OS"]?["Version"];
            if (string.IsNullOrEmpty(jToken?.ToString()))
            {
                return null;
            }

            return new Version(jToken.ToString());
        }      

        /// <summary>
        /// Parse failures in either version string are caught and answered false, as is a missing
        /// agent version.
        /// </summary>
        public bool AgentsNotUpToDateWithLastVersion(string lastVersion)
        {
            var currentVersion = GetAgentVersion(_jsonInfo);
            if (currentVersion == null)
                return false;

            try
            {
                return CampareAgentVersions(currentVersion, lastVersion);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Parses the JSON independently of any instance and returns the Version string of the
        /// first Software app with either agent name, or null.
        /// </summary>
        public static string GetAgentVersion(string deviceInfo)
        {
            if (string.IsNullOrEmpty(deviceInfo))
                return null;

            var systemInfo = JsonHelper.DeserializeExcludingNulls(deviceInfo);
            var apps = systemInfo["SystemInfo"]?["Software"]?.ToString();
            if (string.IsNullOrEmpty(apps))
                return null;

            var software = JsonConvert.DeserializeObject<DeviceInfo_Software>(apps);
            var appInfo = software.Apps.FirstOrDefault(it => it.Name == "TalleRex Desktop Agent" || it.Name == "TalleRex Autopilot");
            return appInfo?.Version;
        }

        /// <summary>
        /// True only when current is strictly older. Version compares parts numerically, so "2.1.0"
        /// is older than "2.10.0". Likewise "2.1" is older than "2.1.0", because its undefined
        /// build part ranks lowest.
        /// </summary>
        private bool CampareAgentVersions(string currentVersion, string lastVersion)
        {
            var current = new Version(currentVersion);
            var last = new Version(lastVersion);
            return current.CompareTo(last) < 0;
        }

        /// <summary>
        /// Critical categories are tested first, so a device missing both kinds reports
        /// MissingCriticalUpdates. Updates entries split by IsOptional. Count is called on every
        /// list directly, so the deserialized object must supply all of them.
        /// </summary>
        private DeviceStatus GetDeviceStatus()
        {
            if (DeviceSystemInfoIsNull)
                return DeviceStatus.NoInfo;

            if (string.IsNullOrEmpty(DeviceSystemInfo?["Updates"]?.ToString()))
                return DeviceStatus.NoInfo;

            var updatesInfo = JsonConvert.DeserializeObject<DeviceInfo_Updates>(DeviceSystemInfo?["Updates"]?.ToString());
            if (updatesInfo == null)
                return DeviceStatus.NoInfo;

            if (updatesInfo.CriticalUpdates.Count > 0 ||
                updatesInfo.SecurityUpdates.Count > 0 ||
                updatesInfo.ServicePacks.Count > 0 ||
                updatesInfo.UpdateRollups.Count > 0 ||
                updatesInfo.Updates.Count(o => !o.IsOptional) > 0)
                return DeviceStatus.MissingCriticalUpdates;                             

            if (updatesInfo.DefinitionUpdates.Count > 0 ||
                updatesInfo.Drivers.Count > 0 || 
                updatesInfo.Tools.Count > 0 ||
                updatesInfo.FeaturePacks.Count > 0 ||
                updatesInfo.Updates.Count(o => o.IsOptional) > 0) 
                return DeviceStatus.MissingOptionalUpdates;

            return DeviceStatus.Ok;
        }

        private DeviceSpaceStatus GetDeviceFreeSpaceStatus(OrganizationDeviceSettings orgDeviceSettings, DeviceSettings deviceSettings)
        {
            if (DeviceSystemInfoIsNull)
                return DeviceSpaceStatus.NoInfo;

            if (string.IsNullOrEmpty(DeviceSystemInfo?["DisksLogical"]?.ToString()))
                return DeviceSpaceStatus.NoInfo;

            var disksInfo =
                JsonConvert.DeserializeObject<DeviceInfo_DisksLogical>(
                    DeviceSystemInfo?["DisksLogical"]?.ToString());

            // A disk triggers LowSpace only if all four tests pass; its drive letter is the first
            // character of Caption. For example, a 100 GB Local Disk C with 8 GB free and
            // LowSpaceAlert 10 triggers it. That disk is skipped if 'C' is in
            // ExcludedLowSpaceDrives. The != true test treats a null settings object or list as
            // excluding nothing.
            return
                disksInfo.Disks
                    .Any(
                        disk =>
                            (deviceSettings?.ExcludedLowSpaceDrives?.Contains(disk.Caption[0]) != true) 
                            && disk.SizeGB > 15 // exclude ram
                            && disk.FreeSpaceGB < orgDeviceSettings.LowSpaceAlert
                            && disk.DriveType == "Local Disk") ?
                    DeviceSpaceStatus.LowSpace : DeviceSpaceStatus.Ok;
        }

        /// <summary>
        /// Online is tested first. Otherwise, with NumberOfDaysBeforeOrphaned 30, a timestamp 40
        /// days old is Orphaned and one an hour old is Offline.
        /// </summary>
        private DeviceConnectStatus GetDeviceConnectStatus(OrganizationDeviceSettings deviceSettings, DateTime dateTime)
        {
            if (IsDeviceOnline(dateTime))
                return DeviceConnectStatus.Online;

            return dateTime.AddDays(deviceSettings.NumberOfDaysBeforeOrphaned) < DateTime.Now
                ? DeviceConnectStatus.Orphaned
                : DeviceConnectStatus.Offline;
        }

        /// <summary>
        /// Online if dt is no more than 600 seconds behind DateTime.Now: 9 minutes old is online,
        /// 11 minutes is not. dt must be local time to compare meaningfully.
        /// </summary>
        public static bool IsDeviceOnline(DateTime dt)
        {
            return (dt.AddSeconds(600) >= DateTime.Now);  // 10 minutes 
        }

        /// <summary>
        /// Returns null rather than an empty string when Ip.ExternalIp is missing or blank.
        /// </summary>
        public string ExternalIPAddress()
        {
            if (string.IsNullOrEmpty(DeviceSystemInfo?["Ip"]?["ExternalIp"]?.ToString()))
                return null;

            return DeviceSystemInfo?["Ip"]?["ExternalIp"]?.ToString();
        }
        
        /// <summary>
        /// Missing data answers false, so an unknown state is not reported as unactivated. Only the
        /// phrase compared after lowercasing yields true.
        /// </summary>
        public bool WindowsIsNotActivated()
        {
            if (DeviceSystemInfoIsNull)
                return false;

            var winActStatus = DeviceSystemInfo?["OS"]?["WindowsActivationStatus"]?.ToString();
            if (string.IsNullOrEmpty(winActStatus))
                return false;

            return winActStatus.ToLower() == "windows is not activated";

        }        
        
    }
}
