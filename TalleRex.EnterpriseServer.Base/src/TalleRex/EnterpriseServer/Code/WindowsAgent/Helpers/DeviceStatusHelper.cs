/*
 * Reads a device's JSON report and answers health questions from its SystemInfo section: firewall,
 * antivirus, pending updates, low drive space, unsigned drivers, Azure AD join, OS and agent
 * version, Windows activation and Windows 11 readiness. DeserializeDeviceInfo, called directly or
 * by the string constructor, stores both the raw text and a parsed token, and every query reads
 * through DeviceSystemInfo. Missing data counts as a problem for the firewall and antivirus checks
 * but as no problem for the others. Connect status comes instead from a last-contact time and
 * organization settings, and overloads copy the Base settings model into the provider one.
 */
using System;
using System.Linq;
using System.Web.Script.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using DeviceSettings = TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceSettings;
using OrganizationDeviceSettings = TalleRex.Providers.WinAgent.OrganizationDeviceSettings;
using TalleRex.Providers.WinAgent.Infos;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Helpers
{
    public class DeviceStatusHelper
    {
        /// <summary>
        /// Parsed report from the last DeserializeDeviceInfo call. It is reset to null when parsing
        /// throws, and stays null with the parameterless constructor until that call.
        /// </summary>
        private JToken _deviseInfo;

        /// <summary>
        /// Recomputed on each access. It is null when nothing is parsed, when the token has no
        /// child values or when it lacks a SystemInfo token, so each query needs only one null
        /// guard.
        /// </summary>
        private JToken DeviceSystemInfo => _deviseInfo != null && _deviseInfo.HasValues && _deviseInfo.SelectToken("SystemInfo") != null ? _deviseInfo["SystemInfo"] : null;

        private JToken DeviceSystemInfoAntivirusStatus => DeviceSystemInfo?.SelectToken("AntiVirusStatus") != null ? DeviceSystemInfo["AntiVirusStatus"] : null;

        private bool DeviceSystemInfoIsNull => DeviceSystemInfo == null;

        /// <summary>
        /// Raw report text kept alongside the parsed token. Only AgentsNotUpToDateWithLastVersion
        /// reads it, handing it to the static GetAgentVersion.
        /// </summary>
        private string _jsonInfo;

        public DeviceStatusHelper()
        {
            
        }

        public DeviceStatusHelper(string jsonInfo)
        {
            DeserializeDeviceInfo(jsonInfo);
        }

        public void DeserializeDeviceInfo(string jsonInfo)
        {
            if (string.IsNullOrEmpty(jsonInfo))
            {
                _deviseInfo = null;
                _jsonInfo = string.Empty;
            }

            // Any parsing exception is swallowed and both fields are reset, so a malformed report
            // leaves the helper in its no-data state instead of failing the caller.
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
        /// Return Device Online/Offline status.
        /// </summary>
        /// <param name="deviceSettings">Parameters for filtering Devices</param>
        /// <param name="dt">Last connected device datetime</param>
        public bool? OnlineStatus(OrganizationDeviceSettings deviceSettings, DateTime dt)
        {
            var status = GetDeviceConnectStatus(deviceSettings, dt);
            // Maps the three connect states to true, false and null. Example with a 30-day orphan
            // period: last contact 5 minutes ago gives true, 3 days ago gives false, and 40 days
            // ago gives null; any other enum value falls to false.
            switch (status)
            {
                case DeviceConnectStatus.Online:
                    return new System.Nullable<bool>(true);

                case DeviceConnectStatus.Offline:
                    return new System.Nullable<bool>(false);

                case DeviceConnectStatus.Orphaned:
                    return null;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Return Device Online/Low Space status.
        /// </summary>
        /// <param name="deviceSettings">Parameters for filtering Devices</param>
        /// <param name="settings">Organization Windows Agent settings</param>
        public bool LowDriveSpace(OrganizationDeviceSettings deviceSettings, DeviceSettings settings)
        {
            var status = GetDeviceFreeSpaceStatus(deviceSettings, settings);
            // Only LowSpace yields true, so a device that sent no disk data is never flagged.
            switch (status)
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
        /// Return Device Firewall Security Issues
        /// </summary>
        public bool FirewallNotOptimal()
        {
            // A missing SystemInfo or Firewall section counts as an issue, unlike the drive,
            // update and driver checks.
            if (DeviceSystemInfoIsNull)
                return true;

            if (string.IsNullOrEmpty(DeviceSystemInfo?["Firewall"]?.ToString()))
                return true;

            var firewall = new JavaScriptSerializer().Deserialize<DeviceInfo_Firewall>(DeviceSystemInfo?["Firewall"]?.ToString());
            
            if (firewall == null)
                return true;

            // The domain flag is nullable. When it is reported, it must be true along with the
            // home/work and public flags; when it is absent, only those two are required. Example:
            // domain null with home and public true gives false (optimal), while domain false with
            // the other two true gives true.
            if (firewall.IsDomainNetworksEnabled != null)
            {
                if (firewall.IsDomainNetworksEnabled == true && firewall.IsHomeOrWorkNetworksEnabled && firewall.IsPublicNetworksEnabled)
                    return false;
            }
            else
            {
                if (firewall.IsHomeOrWorkNetworksEnabled && firewall.IsPublicNetworksEnabled)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Return Device Anti-Virus Security Issues
        /// </summary>
        public bool AntiVirusNotOptimal()
        {
            if (DeviceSystemInfoIsNull)
                return true;

            // The text is compared with "Ok" using ordinal, case-sensitive inequality, so "OK",
            // any other value or a missing token all count as not optimal.
            if (DeviceSystemInfo?.SelectToken("AntiVirusStatus") != null)
                return DeviceSystemInfo["AntiVirusStatus"].ToString() != "Ok";

            return true;
        }

        /// <summary>
        /// Return Device Updates Security Issues
        /// </summary>
        public bool MissingUpdates()
        {
            var status = GetDeviceStatus();
            // A device without update data, or one reported as Updating, is not flagged.
            switch (status)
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

        public bool AnyUnsignedDrivers()
        {
            // The Drivers section is turned back into JSON text and deserialized with
            // Newtonsoft.Json. A missing section, a null result or a null list gives false; true
            // needs at least one driver with IsSigned false.
            var jsonString = DeviceSystemInfo?["Drivers"]?.ToString();

            if (string.IsNullOrEmpty(jsonString))
                return false;
            
            var driversInfo = JsonConvert.DeserializeObject<DeviceInfo_Drivers>(jsonString);

            return driversInfo?.Drivers?.Where(o => !o.IsSigned)?.Any() == true;
        }

        public bool AzureAdJoined()
        {
            var jsonString = DeviceSystemInfo?["System"]?.ToString();

            if (string.IsNullOrEmpty(jsonString))
                return false;
            
            var azureAdStatus = JsonConvert.DeserializeObject<DeviceInfo_System>(jsonString);

            return azureAdStatus.AzureAdJoined;
        }

        public Version OsVersion()
        {
            // The text is parsed by System.Version, so "10.0.19045" gives 10.0.19045. The
            // constructor throws on text that isn't two to four dot-separated numbers, and nothing
            // here catches it; a missing value gives null.
            var jsonString = DeviceSystemInfo?["OS"]?["Version"]?.ToString();

            if (string.IsNullOrEmpty(jsonString))
                return null;

            return new Version(jsonString);
        }

        public bool AgentsNotUpToDateWithLastVersion(string lastVersion)
        {
            // Re-parses the stored raw text rather than the parsed token. An unknown installed
            // version, or any exception while parsing either string, gives false, so only a
            // readable version strictly below lastVersion yields true.
            string currentVersion = GetAgentVersion(_jsonInfo);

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
        /// Being static, it needs no helper instance. It returns null for empty input, for a
        /// missing Software section, or when no app's Name equals either agent name exactly; the
        /// first matching app wins.
        /// </summary>
        public static string GetAgentVersion(string deviceInfo)
        {
            if (string.IsNullOrEmpty(deviceInfo))
                return null;

            var deviceSystemInfo = JsonHelper.DeserializeExcludingNulls(deviceInfo)["SystemInfo"];

            var jsonString = deviceSystemInfo?["Software"]?.ToString();
            if (string.IsNullOrEmpty(jsonString))
                return null;

            var software = new JavaScriptSerializer().Deserialize<DeviceInfo_Software>(jsonString);

            var agent = software.Apps.FirstOrDefault(it => it.Name == "TalleRex Desktop Agent" || it.Name == "TalleRex Autopilot");

            return agent?.Version;
        }

        /// <summary>
        /// System.Version treats unset parts as lower than zero. Current "2.3.1" against "2.4"
        /// gives true because minor 3 &lt; 4, and "2.4" against "2.4.0" also gives true because the
        /// missing build counts as below 0.
        /// </summary>
        private bool CampareAgentVersions(string currentVersion, string lastVersion)
        {
            var currVersion = new Version(currentVersion);
            var laterVersion = new Version(lastVersion);

            return currVersion.CompareTo(laterVersion) < 0;
        }

        /// <summary>
        /// Critical categories are checked first, so a device missing both kinds reports
        /// MissingCriticalUpdates. Entries in the general Updates list are split by IsOptional: one
        /// non-optional entry makes the state critical, while an optional one matters only when
        /// every critical list is empty.
        /// </summary>
        private DeviceStatus GetDeviceStatus()
        {
            if (DeviceSystemInfoIsNull)
                return DeviceStatus.NoInfo;

            if (string.IsNullOrEmpty(DeviceSystemInfo?["Updates"]?.ToString()))
                return DeviceStatus.NoInfo;

            var updates = new JavaScriptSerializer().Deserialize<DeviceInfo_Updates>(DeviceSystemInfo?["Updates"]?.ToString());
            if (updates == null)
                return DeviceStatus.NoInfo;

            // If any missing critical update
            if (updates.CriticalUpdates.Count > 0
                || updates.SecurityUpdates.Count > 0
                || updates.ServicePacks.Count > 0
                || updates.UpdateRollups.Count>0
                || updates.Updates.Count(o => !o.IsOptional)>0
                )
                return DeviceStatus.MissingCriticalUpdates;

            // If any missing any update
            if (updates.DefinitionUpdates.Count > 0
                || updates.Drivers.Count > 0
                || updates.Tools.Count > 0
                || updates.FeaturePacks.Count > 0
                || updates.Updates.Count(o => o.IsOptional) > 0)
                return DeviceStatus.MissingOptionalUpdates;
            
            return DeviceStatus.Ok;
        }

        /// <summary>
        /// A disk triggers LowSpace only when all four hold: the first character of its Caption
        /// (e.g. 'D' for "D:") isn't in ExcludedLowSpaceDrives, it is over 15 GB, its FreeSpaceGB
        /// is below LowSpaceAlert, and its DriveType is exactly "Local Disk". Example with
        /// LowSpaceAlert 10: a 500 GB "D:" with 8 GB free is low, while a 12 GB disk is skipped
        /// whatever its free space. Null device settings or a null exclusion list exclude nothing.
        /// </summary>
        private DeviceSpaceStatus GetDeviceFreeSpaceStatus(OrganizationDeviceSettings orgDeviceSettings, DeviceSettings deviceSettings)
        {
            if (DeviceSystemInfoIsNull)
                return DeviceSpaceStatus.NoInfo;

            if (string.IsNullOrEmpty(DeviceSystemInfo?["DisksLogical"]?.ToString()))
                return DeviceSpaceStatus.NoInfo;

            var disksLogical = new JavaScriptSerializer().Deserialize<DeviceInfo_DisksLogical>(DeviceSystemInfo?["DisksLogical"]?.ToString());
            if (disksLogical.Disks.Any(disk => !(deviceSettings?.ExcludedLowSpaceDrives?.Contains(disk.Caption[0]) == true)
                                                                && disk.SizeGB > 15 && disk.FreeSpaceGB < orgDeviceSettings.LowSpaceAlert
                                                                && disk.DriveType == "Local Disk")
                )
                return DeviceSpaceStatus.LowSpace;

            return DeviceSpaceStatus.Ok;
        }

        /// <summary>
        /// Online is checked first, so a recent contact wins over the orphan rule. Otherwise the
        /// device is Orphaned once last contact plus NumberOfDaysBeforeOrphaned days lies before
        /// now, and Offline before that. The time is compared with DateTime.Now without any Kind
        /// conversion, so it is read as local time.
        /// </summary>
        private DeviceConnectStatus GetDeviceConnectStatus(OrganizationDeviceSettings deviceSettings, DateTime dateTime)
        {
            if (IsDeviceOnline(dateTime))
                return DeviceConnectStatus.Online;

            // Check if device is Orphaned
            if (dateTime.AddDays(deviceSettings.NumberOfDaysBeforeOrphaned) < DateTime.Now)
                return DeviceConnectStatus.Orphaned;

            return DeviceConnectStatus.Offline;
        }

        /// <summary>
        /// A device counts as online when its last contact is within 600 seconds of now. Contact at
        /// 12:00 is online at 12:09 and not at 12:11, and a future timestamp also counts as online.
        /// </summary>
        public static bool IsDeviceOnline(DateTime dt)
        {
            return dt.AddSeconds(600) >= DateTime.Now;
        }

        public string ExternalIPAddress()
        {
            var externalIp = DeviceSystemInfo?["Ip"]?["ExternalIp"]?.ToString();
            if (string.IsNullOrEmpty(externalIp))
                return null;

            return externalIp;
        }

        public bool WindowsIsNotActivated()
        {
            // Lower-casing makes the match case-insensitive, but the whole text must equal the
            // phrase; any other text, or none, gives false.
            var jsonString = DeviceSystemInfo?["OS"]?["WindowsActivationStatus"]?.ToString();
            if (string.IsNullOrEmpty(jsonString))
                return false;

            return jsonString.ToLower() == "windows is not activated";
        }

        /// <summary>
        /// Whether the agent reports the machine Windows 11 compatible ("Yes", "Capable" or "Compatible" in
        /// System.Windows11Compatibility, as the health score reads it); no value counts as not compatible.
        /// </summary>
        public bool Windows11Compatible()
        {
            var value = DeviceSystemInfo?["System"]?["Windows11Compatibility"]?.ToString()?.Trim();
            return value != null && (value.Equals("Yes", StringComparison.OrdinalIgnoreCase)
                || value.Equals("Capable", StringComparison.OrdinalIgnoreCase)
                || value.Equals("Compatible", StringComparison.OrdinalIgnoreCase));
        }

        // TalleRex.EnterpriseServer.Code hands the organization's settings as TalleRex.EnterpriseServer.Base's model (GetOrganizationDeviceSettingsBySettingId); the status
        // rules above read only its orphan period and low-space threshold.
        private static OrganizationDeviceSettings ToProviderSettings(
            TalleRex.EnterpriseServer.Base.WindowsAgent.Base.OrganizationDeviceSettings settings) =>
            settings == null ? null : new OrganizationDeviceSettings
            {
                LowSpaceAlert = settings.LowSpaceAlert,
                NumberOfDaysBeforeOrphaned = settings.NumberOfDaysBeforeOrphaned
            };

        /// <summary>
        /// Copies the settings through ToProviderSettings, where a null model stays null. A model
        /// is therefore required whenever the device isn't online, because the orphan check reads
        /// NumberOfDaysBeforeOrphaned.
        /// </summary>
        public bool? OnlineStatus(TalleRex.EnterpriseServer.Base.WindowsAgent.Base.OrganizationDeviceSettings deviceSettings, DateTime dt)
            => OnlineStatus(ToProviderSettings(deviceSettings), dt);

        /// <summary>
        /// Same conversion. Because of short-circuit evaluation, the copied LowSpaceAlert is read
        /// only for disks that pass the exclusion and size tests, and a model must be present once
        /// one does.
        /// </summary>
        public bool LowDriveSpace(TalleRex.EnterpriseServer.Base.WindowsAgent.Base.OrganizationDeviceSettings deviceSettings, DeviceSettings settings)
            => LowDriveSpace(ToProviderSettings(deviceSettings), settings);

        /// <summary>
        /// The connect status as TalleRex.EnterpriseServer.Code asks for it (DevicesTemplateReportManager), from the organization's Windows agent
        /// settings model of TalleRex.EnterpriseServer.Base: the same rule as the settings overload above.
        /// </summary>
        public static DeviceConnectStatus GetDeviceConnectStatus(
            TalleRex.EnterpriseServer.Base.WindowsAgent.Base.OrganizationDeviceSettings deviceSettings, DateTime dateTime)
        {
            if (IsDeviceOnline(dateTime))
                return DeviceConnectStatus.Online;
            // Example with NumberOfDaysBeforeOrphaned 30: last contact 31 days ago gives Orphaned,
            // 2 days ago gives Offline, and 5 minutes ago gives Online.
            return dateTime.AddDays(deviceSettings.NumberOfDaysBeforeOrphaned) < DateTime.Now
                ? DeviceConnectStatus.Orphaned
                : DeviceConnectStatus.Offline;
        }
    }
}
