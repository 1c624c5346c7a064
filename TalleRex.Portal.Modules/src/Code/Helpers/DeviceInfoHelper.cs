/*
 * Turns the JSON a device agent reports into display values for the portal: CSS class strings for
 * coloured status dots, plain or HTML tooltip text, booleans and version strings.
 * DeserializeDeviceInfo parses the JSON once and keeps three things: the parsed tree, the raw
 * text, and a DeviceStatusHelper fed the same text. Most getters read the "SystemInfo" node and
 * deserialize the sub-section they need (disks, firewall, updates, software, IP) on each call.
 * Each dot-and-tooltip pair shares one private classifier (GetDeviceStatus,
 * GetDeviceFreeSpaceStatus or GetDeviceConnectStatus), so the colour and the text come from the
 * same decision. A missing section usually maps to a "no information" value.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Net;
using System.Web.Script.Serialization;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Helpers;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Interfaces;
using TalleRex.EnterpriseServer.Interfaces;
using TalleRex.Providers.WinAgent;
using TalleRex.Providers.WinAgent.Infos;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalleRex.Portal.Code.Helpers
{
    /// <summary>
    /// Holds one device's parsed report; create it with the JSON constructor, or call
    /// DeserializeDeviceInfo before any getter.
    /// </summary>
    public class DeviceInfoHelper
    {
        /// <summary>
        /// Root of the parsed report; null when nothing could be parsed, so every getter treats a
        /// null root as "no information".
        /// </summary>
        private JToken _deviseInfo;
        /// <summary>
        /// Raw JSON text, kept because the agent-version methods pass the unparsed string to
        /// WindowsAgentHelper.GetAgentVersion.
        /// </summary>
        private string _jsonInfo;
        /// <summary>
        /// Receives the same JSON and answers the boolean health checks (LowDriveSpace,
        /// FirewallNotOptimal, AntiVirusNotOptimal, MissingUpdates). It is created only inside
        /// DeserializeDeviceInfo, so those delegating methods need that call to have run first.
        /// </summary>
        private DeviceStatusHelper _deviceStatusHelper;

        /// <summary>
        /// GetAppVersion matches these names as substrings of the installed application names, not
        /// as exact names.
        /// </summary>
        public const string TsPringNameAppName = "TSPrint";
        public const string TsScanNameAppName = "TSScan";
        public const string LogAnaliticsAppName = "Microsoft Monitoring Agent";
        public const string O365AppName = "Microsoft Office 365";
        public const string OldOfficeAppName = "Microsoft Office";

        #region Properties

        /// <summary>
        /// Returns the "SystemInfo" node only when the root exists, has child values and contains
        /// that key; otherwise null. Every section lookup below goes through this property.
        /// </summary>
        private JToken DeviceSystemInfo
        {
            get
            {
                return _deviseInfo != null && _deviseInfo.HasValues && _deviseInfo.SelectToken("SystemInfo") != null
                    ? _deviseInfo?["SystemInfo"]
                    : null;
            }
        }

        /// <summary>
        /// The raw "AntiVirusStatus" token under SystemInfo, or null when either the node or the
        /// key is absent.
        /// </summary>
        private JToken DeviceSystemInfoAntivirusStatus
        {
            get
            {
                return (DeviceSystemInfo?.SelectToken("AntiVirusStatus") != null)
                    ? DeviceSystemInfo?["AntiVirusStatus"]
                    : null;
            }
        }

        /// <summary>
        /// Shorthand checked first by most getters, so that later indexers never run on a missing
        /// SystemInfo node.
        /// </summary>
        private bool DeviceSystemInfoIsNull => DeviceSystemInfo == null;

        #endregion


        public DeviceInfoHelper()
        {
        }

        /// <summary>
        /// Parses at construction, so the getters can be called straight away.
        /// </summary>
        public DeviceInfoHelper(string jsonInfo)
        {
            DeserializeDeviceInfo(jsonInfo);
        }

        /// <summary>
        /// Stores the raw text, parses it, then builds a fresh DeviceStatusHelper from the same
        /// text. If parsing throws, the tree is cleared and the raw text becomes empty, so later
        /// getters report no information instead of using the previous device's data.
        /// </summary>
        public void DeserializeDeviceInfo(string jsonInfo)
        {
            if (string.IsNullOrEmpty(jsonInfo))
            {
                _deviseInfo = null;
                _jsonInfo = string.Empty;
            }
            try
            {
                _jsonInfo = jsonInfo;
                _deviseInfo = JsonHelper.DeserializeExcludingNulls(jsonInfo);

                _deviceStatusHelper = new DeviceStatusHelper();
                _deviceStatusHelper.DeserializeDeviceInfo(jsonInfo);
            }
            catch (Exception)
            {
                _deviseInfo = null;
                _jsonInfo = string.Empty;
            }
        }

        /// <summary>
        /// Name fragments for the Is...Installed checks; like the constants above, they are used as
        /// substring matches.
        /// </summary>
        public static string ChromeAppName = "Chrome";
        public static string TeamsAppName = "Teams";
        public static string AdobeAcrobatAppName = "Adobe Acrobat";
        public static string AzureInformationProtection = "Azure Information Protection";

        /// <summary>
        /// Maps the antivirus token to a dot class. A missing node or key gives yellow, the exact
        /// string "Ok" gives green, and any other value gives red, so "ok" or "OK" also count as
        /// not ok.
        /// </summary>
        public string GetAntivirusStatus()
        {
            var statusDict = new Dictionary<string, string>
            {
                { "antivirusOk", "filledCircle green" },
                { "antivirusNotOk", "filledCircle red" },
                { "antivirusNoInfo", "filledCircle yellow" }
            };

            if (DeviceSystemInfoIsNull)
            {
                return statusDict["antivirusNoInfo"];
            }

            if (DeviceSystemInfoAntivirusStatus == null)
            {
                return statusDict["antivirusNoInfo"];
            }

            if (DeviceSystemInfoAntivirusStatus.ToString() == "Ok")
            {
                return statusDict["antivirusOk"];
            }


            return statusDict["antivirusNotOk"];
        }

        /// <summary>
        /// Tooltip counterpart of GetAntivirusStatus, using the same three-way decision so the text
        /// matches the dot colour.
        /// </summary>
        public string GetAntivirusStatusTooltip()
        {
            var statusDict = new Dictionary<string, string>
            {
                { "OkAntivirusTooltip", "Antivirus Ok" },
                { "NotOkAntivirusTooltip", "No Antivirus" },
                { "NoInfoTooltip", "No Information" }
            };

            if (DeviceSystemInfoIsNull)
            {
                return statusDict["NoInfoTooltip"];
            }

            if (DeviceSystemInfoAntivirusStatus == null)
            {
                return statusDict["NoInfoTooltip"];
            }

            if (DeviceSystemInfoAntivirusStatus.ToString() == "Ok")
            {
                return statusDict["OkAntivirusTooltip"];
            }


            return statusDict["NotOkAntivirusTooltip"];
        }

        /// <summary>
        /// Builds an HTML tooltip from two parts. The headline comes from GetDeviceFreeSpaceStatus;
        /// the detail lists every "Local Disk" as free/total GB, or shows "-" when there is no disk
        /// data.
        /// </summary>
        public string GetSpaceTooltip(OrganizationDeviceSettings orgDeviceSettigns, DeviceSettings settings)
        {
            var statusDict = new Dictionary<string, string>
            {
                { "SpaceOkTooltip", "Free space is ok" },
                { "LowSpaceTooltip", "Low space" },
                { "NoInfoTooltip", "No Information" }
            };

            var status = GetDeviceFreeSpaceStatus(orgDeviceSettigns, settings);

            string info;

            if (DeviceSystemInfoIsNull)
            {
                info = "-";
            }
            else if (string.IsNullOrEmpty(DeviceSystemInfo?["DisksLogical"]?.ToString()))
            {
                info = "-";
            }
            else
            {
                var ser = new JavaScriptSerializer();
                // Disk names are HTML-encoded before being placed in the markup, because the
                // tooltip is returned as HTML.
                var disks = ser.Deserialize<DeviceInfo_DisksLogical>(DeviceSystemInfo?["DisksLogical"]?.ToString());

                info = "<br />Free Space/Total Space (Gb)";

                foreach (var disk in disks.Disks)
                {
                    if (disk.DriveType == "Local Disk")
                    {
                        // A disk is shown in bold red when it is larger than 15 GB and has less
                        // free space than the organisation's LowSpaceAlert. For example, with a
                        // size of 100, free space of 5 and an alert of 10, it is red. This check
                        // does not apply the per-device excluded-drive list that
                        // GetDeviceFreeSpaceStatus applies.
                        if (disk.SizeGB > 15 && disk.FreeSpaceGB < orgDeviceSettigns.LowSpaceAlert)
                        {
                            info += "<br /><b>" + WebUtility.HtmlEncode(disk.Name) + "</b> <span style='color:red;'>" +
                                    disk.FreeSpaceGB.ToString() + "</span>/" + disk.SizeGB.ToString();
                        }
                        else
                        {
                            info += "<br />" + WebUtility.HtmlEncode(disk.Name) + " " + disk.FreeSpaceGB.ToString() + "/" +
                                    disk.SizeGB.ToString();
                        }
                    }
                }
            }

            switch (status)
            {
                case DeviceSpaceStatus.Ok:
                    // Only the Ok headline adds ". " before the detail. The other headlines are
                    // joined directly to a detail that starts with "<br />" or "-".
                    return "<p style='text-align: left;'>" + statusDict["SpaceOkTooltip"] + ". " + info + "</p>";
                case DeviceSpaceStatus.LowSpace:
                    return "<p style='text-align: left;'>" + statusDict["LowSpaceTooltip"] + info + "</p>";
                case DeviceSpaceStatus.NoInfo:
                    return "<p style='text-align: left;'>" + statusDict["NoInfoTooltip"] + info + "</p>";
                default:
                    return "<p style='text-align: left;'>" + statusDict["NoInfoTooltip"] + info + "</p>";
            }
        }


        /// <summary>
        /// Dot class for disk space, taken from the same classifier as GetSpaceTooltip: green when
        /// ok, red when low, yellow when there is no information.
        /// </summary>
        public string GetDeviceSpaceStatus(OrganizationDeviceSettings ordDeviceSettings, DeviceSettings settings)
        {
            var statusDict = new Dictionary<string, string>
            {
                { "SpaceOkStatus", "filledCircle green" },
                { "LowSpaceStatus", "filledCircle red" },
                { "SpaceNoInfoStatus", "filledCircle yellow" }
            };

            var status = GetDeviceFreeSpaceStatus(ordDeviceSettings, settings);

            switch (status)
            {
                case DeviceSpaceStatus.Ok:
                    return statusDict["SpaceOkStatus"];
                case DeviceSpaceStatus.LowSpace:
                    return statusDict["LowSpaceStatus"];
                case DeviceSpaceStatus.NoInfo:
                    return statusDict["SpaceNoInfoStatus"];
                default:
                    return statusDict["SpaceNoInfoStatus"];
            }
        }

        /// <summary>
        /// Text tooltip for the firewall section. When the Domain profile is reported, all three
        /// profiles must be on to read "FirewallEnabled". When it is null, only Home/Work and
        /// Public are listed and checked.
        /// </summary>
        public string GetFirewallTooltip()
        {
            if (DeviceSystemInfoIsNull)
            {
                return "Firewall No Information";
            }


            if (string.IsNullOrEmpty(DeviceSystemInfo?["Firewall"]?.ToString()))
            {
                return "Firewall No Information";
            }

            var ser = new JavaScriptSerializer();
            // The Firewall sub-section is a JSON string that is deserialized again into
            // DeviceInfo_Firewall; a null result is treated as no information.
            var firewall = ser.Deserialize<DeviceInfo_Firewall>(DeviceSystemInfo?["Firewall"]?.ToString());

            if (firewall == null)
            {
                return "Firewall No Information";
            }

            // The nullable domain flag chooses between the three-profile rule and the two-profile
            // rule. For example, domain false with the others true reads Disabled, but a null
            // domain flag with the others true reads Enabled.
            if (firewall.IsDomainNetworksEnabled != null)
            {
                var info = "Domain Networks Enabled: " + (firewall.IsDomainNetworksEnabled.Value ? "YES" : "NO") +
                           " | Home Or Work Networks Enabled: " + (firewall.IsHomeOrWorkNetworksEnabled ? "YES" : "NO") +
                           " | Public Networks Enabled: " + (firewall.IsPublicNetworksEnabled ? "YES" : "NO");

                if (firewall.IsDomainNetworksEnabled.Value && firewall.IsHomeOrWorkNetworksEnabled &&
                    firewall.IsPublicNetworksEnabled)
                {
                    return "FirewallEnabled | " + info;
                }
                else
                {
                    return "Firewall Disabled | " + info;
                }
            }
            else
            {
                var info = "Home Or Work Networks Enabled: " + (firewall.IsHomeOrWorkNetworksEnabled ? "YES" : "NO") +
                           " | Public Networks Enabled: " + (firewall.IsPublicNetworksEnabled ? "YES" : "NO");


                if (firewall.IsHomeOrWorkNetworksEnabled && firewall.IsPublicNetworksEnabled)
                {
                    return "FirewallEnabled | " + info;
                }
                else
                {
                    return "Firewall Disabled | " + info;
                }
            }
        }

        /// <summary>
        /// Dot class for the firewall: yellow when there is no data, green when every reported
        /// profile is enabled, and red otherwise. It applies the same domain-nullable rule as
        /// GetFirewallTooltip.
        /// </summary>
        public string GetFirewallStatus()
        {
            var statusDict = new Dictionary<string, string>
            {
                { "firewallNoInformation", "filledCircle yellow" },
                { "firewallEnabled", "filledCircle green" },
                { "firewallDisabled", "filledCircle red" }
            };

            if (DeviceSystemInfoIsNull)
            {
                return statusDict["firewallNoInformation"];
            }


            if (string.IsNullOrEmpty(DeviceSystemInfo?["Firewall"]?.ToString()))
            {
                return statusDict["firewallNoInformation"];
            }

            var ser = new JavaScriptSerializer();
            var firewall = ser.Deserialize<DeviceInfo_Firewall>(DeviceSystemInfo?["Firewall"]?.ToString());

            if (firewall == null)
            {
                return statusDict["firewallNoInformation"];
            }


            if (firewall.IsDomainNetworksEnabled != null)
            {
                if (firewall.IsDomainNetworksEnabled.Value && firewall.IsHomeOrWorkNetworksEnabled &&
                    firewall.IsPublicNetworksEnabled)
                {
                    return statusDict["firewallEnabled"];
                }
                else
                {
                    return statusDict["firewallDisabled"];
                }
            }
            else
            {
                if (firewall.IsHomeOrWorkNetworksEnabled && firewall.IsPublicNetworksEnabled)
                {
                    return statusDict["firewallEnabled"];
                }
                else
                {
                    return statusDict["firewallDisabled"];
                }
            }
        }

        /// <summary>
        /// Tooltip for the update state. The state comes from GetDeviceStatus, so an update in
        /// progress shows "Updating..." whatever the report contains.
        /// </summary>
        public string GetUpdatesTooltip(bool updateInProcess)
        {
            var statusDict = new Dictionary<string, string>
            {
                { "MissingCriticalUpdatesTooltip", "Missing Critical Updates" },
                { "MissingOptionalUpdatesTooltip", "Missing Optional Updates" },
                { "NoInfoTooltip", "No Information" },
                { "OkUpdatesTooltip", "All updates installed" },
                { "UpdatesUpdatingTooltip", "Updating..." }
            };

            switch (GetDeviceStatus(updateInProcess))
            {
                case DeviceStatus.MissingCriticalUpdates:
                    return statusDict["MissingCriticalUpdatesTooltip"];
                case DeviceStatus.MissingOptionalUpdates:
                    return statusDict["MissingOptionalUpdatesTooltip"];
                case DeviceStatus.NoInfo:
                    return statusDict["NoInfoTooltip"];
                case DeviceStatus.Ok:
                    return statusDict["OkUpdatesTooltip"];
                case DeviceStatus.Updating:
                    return statusDict["UpdatesUpdatingTooltip"];
                default:
                    return statusDict["NoInfoTooltip"];
            }
        }

        /// <summary>
        /// Dot class for the update state: red for critical, orange for optional, yellow for no
        /// information, green for ok and blue for updating.
        /// </summary>
        public string GetUpdatesStatus(bool updateInProcess)
        {
            var statusDict = new Dictionary<string, string>
            {
                { "MissingCriticalUpdatesStatus", "filledCircle red" },
                { "MissingOptionalUpdatesStatus", "filledCircle orange" },
                { "UpdatesNoInfoStatus", "filledCircle yellow" },
                { "UpdatesOkStatus", "filledCircle green" },
                { "UpdatesUpdatingStatus", "filledCircle blue" }
            };

            switch (GetDeviceStatus(updateInProcess))
            {
                case DeviceStatus.MissingCriticalUpdates:
                    return statusDict["MissingCriticalUpdatesStatus"];
                case DeviceStatus.MissingOptionalUpdates:
                    return statusDict["MissingOptionalUpdatesStatus"];
                case DeviceStatus.NoInfo:
                    return statusDict["UpdatesNoInfoStatus"];
                case DeviceStatus.Ok:
                    return statusDict["UpdatesOkStatus"];
                case DeviceStatus.Updating:
                    return statusDict["UpdatesUpdatingStatus"];
                default:
                    return statusDict["UpdatesNoInfoStatus"];
            }
        }

        /// <summary>
        /// Returns "Connect" when AllowScreenConnect permits a session and "Offline" otherwise. The
        /// decision depends on the report and the settings, not on the heartbeat time.
        /// </summary>
        public string GetScreenConnectStatus(DateTime lastHeartBeat, OrganizationDeviceSettings settings)
        {
            if (!AllowScreenConnect(lastHeartBeat, settings))
            {
                return "Offline";
            }

            return "Connect";
        }

        /// <summary>
        /// Three-state online flag: true when online, false when offline, and null when orphaned,
        /// so callers can tell an orphaned device from an offline one.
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

        public bool LowDriveSpace(OrganizationDeviceSettings deviceSettings, DeviceSettings settings)
        {
            return _deviceStatusHelper.LowDriveSpace(deviceSettings, settings);
        }

        public bool FirewallNotOptimal()
        {
            return _deviceStatusHelper.FirewallNotOptimal();
        }

        public bool AntiVirusNotOptimal()
        {
            return _deviceStatusHelper.AntiVirusNotOptimal();
        }

        public bool MissingUpdates()
        {
            return _deviceStatusHelper.MissingUpdates();
        }

        /// <summary>
        /// The timestamp in the text is the same value used to classify the device, formatted with
        /// default DateTime formatting.
        /// </summary>
        public string GetOnlineStatusTooltip(OrganizationDeviceSettings deviceSettings, DateTime dt)
        {
            var statusDict = new Dictionary<string, string>
            {
                { "Online", "Online" },
            };

            switch (GetDeviceConnectStatus(deviceSettings, dt))
            {
                case DeviceConnectStatus.Online:
                    return statusDict["Online"] + $", last check-in: {dt}";
                case DeviceConnectStatus.Offline:
                    return $"Offline, last seen: {dt}";
                case DeviceConnectStatus.Orphaned:
                    return $"Orphaned, last seen: {dt}";
                default:
                    return $"Offline, last seen: {dt}";
            }
        }

        /// <summary>
        /// Dot class for connectivity: green when online, red when offline, purple when orphaned.
        /// </summary>
        public string GetOnlineStatus(OrganizationDeviceSettings deviceSettings, DateTime dt)
        {
            var statusDict = new Dictionary<string, string>
            {
                { "userOrphaned", "filledCircle purple" },
                { "userOnline", "filledCircle green" },
                { "userOffline", "filledCircle red" }
            };

            switch (GetDeviceConnectStatus(deviceSettings, dt))
            {
                case DeviceConnectStatus.Online:
                    return statusDict["userOnline"];
                case DeviceConnectStatus.Offline:
                    return statusDict["userOffline"];
                case DeviceConnectStatus.Orphaned:
                    return statusDict["userOrphaned"];
                default:
                    return statusDict["userOffline"];
            }
        }

        /// <summary>
        /// Returns the OS caption under SystemInfo.OS, or "No info" when the node or the caption is
        /// missing or empty.
        /// </summary>
        public string GetOS()
        {
            if (DeviceSystemInfoIsNull)
            {
                return "No info";
            }


            var osCaption = DeviceSystemInfo?["OS"]?["Caption"]?.ToString();


            return string.IsNullOrEmpty(osCaption) ? "No info" : osCaption;
        }

        /// <summary>
        /// True only when the agent's version parses and is lower than
        /// DevicesHelper.LastAgentVersion. A missing version or a version that cannot be parsed
        /// gives false, so unknown versions are never flagged.
        /// </summary>
        public bool AgentsNotUpToDate()
        {
            var agentVersion = WindowsAgentHelper.GetAgentVersion(_jsonInfo);

            if (agentVersion == null)
            {
                return false;
            }

            try
            {
                return CampareAgentVersions(agentVersion, DevicesHelper.LastAgentVersion);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public string GetAgentVersion()
        {
            return WindowsAgentHelper.GetAgentVersion(_jsonInfo) ?? "No info";
        }

        /// <summary>
        /// Returns "red-font" when the agent is older than the latest known version, otherwise an
        /// empty string. Any parse failure also gives an empty string.
        /// </summary>
        public string GetAgentVersionCss()
        {
            var agentVersion = WindowsAgentHelper.GetAgentVersion(_jsonInfo);

            if (agentVersion == null)
            {
                return "";
            }

            try
            {
                var agentVer = new Version(agentVersion);
                var lastVer = new Version(DevicesHelper.LastAgentVersion);

                return agentVer.CompareTo(lastVer) < 0 ? "red-font" : "";
            }
            catch (Exception)
            {
                return "";
            }
        }


        /// <summary>
        /// Same check as the parameterless overload, but compares against a caller-supplied version
        /// instead of DevicesHelper.LastAgentVersion.
        /// </summary>
        public bool AgentsNotUpToDate(string lastVersion)
        {
            var agentVersion = WindowsAgentHelper.GetAgentVersion(_jsonInfo);

            if (agentVersion == null)
            {
                return false;
            }

            try
            {
                return CampareAgentVersions(agentVersion, lastVersion);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Allowed only when SystemInfo has a non-empty "ScreenConnectID" and the organisation has
        /// the integration enabled; a null settings object skips the organisation check. Any
        /// exception while reading the token results in false.
        /// </summary>
        public bool AllowScreenConnect(DateTime lastHeartBeat, OrganizationDeviceSettings settings = null)
        {
            try
            {
                return !DeviceSystemInfoIsNull &&
                       DeviceSystemInfo?.SelectToken("ScreenConnectID") != null &&
                       !string.IsNullOrEmpty(DeviceSystemInfo["ScreenConnectID"].ToString()) &&
                       (settings == null || settings.ScreenConnectIntegrationEnabled);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// A device that DevicesHelper reports as online is Online. Otherwise it is Orphaned once
        /// the last-seen time plus NumberOfDaysBeforeOrphaned is earlier than the local clock. For
        /// example, with a threshold of 7, a device last seen 10 days ago is Orphaned and one last
        /// seen 3 days ago is Offline.
        /// </summary>
        private DeviceConnectStatus GetDeviceConnectStatus(OrganizationDeviceSettings deviceSettings, DateTime dateTime)
        {
            if (DevicesHelper.IsDeviceOnline(dateTime))
            {
                return DeviceConnectStatus.Online;
            }

            if (dateTime.AddDays(deviceSettings.NumberOfDaysBeforeOrphaned) < DateTime.Now)
            {
                return DeviceConnectStatus.Orphaned;
            }

            return DeviceConnectStatus.Offline;
        }

        /// <summary>
        /// Uses System.Version, so components are compared as numbers: "2.9" is older than "2.10",
        /// and "2.1.5" versus "2.2.0" returns true. A malformed string throws, and the callers
        /// catch that.
        /// </summary>
        private bool CampareAgentVersions(string currentVersion, string lastVersion)
        {
            var currentVer = new Version(currentVersion);
            var lastVer = new Version(lastVersion);

            return currentVer.CompareTo(lastVer) < 0;
        }

        /// <summary>
        /// Steps are checked in order: an update in progress wins first, then missing data gives
        /// NoInfo, then critical categories, then optional ones. A report with only an optional
        /// driver update therefore yields MissingOptionalUpdates.
        /// </summary>
        private DeviceStatus GetDeviceStatus(bool upateInProcess)
        {
            if (upateInProcess)
            {
                return DeviceStatus.Updating;
            }

            if (DeviceSystemInfoIsNull)
            {
                return DeviceStatus.NoInfo;
            }

            if (string.IsNullOrEmpty(DeviceSystemInfo?["Updates"]?.ToString()))
            {
                return DeviceStatus.NoInfo;
            }

            var ser = new JavaScriptSerializer();
            var updates = ser.Deserialize<DeviceInfo_Updates>(DeviceSystemInfo?["Updates"]?.ToString());

            if (updates == null)
            {
                return DeviceStatus.NoInfo;
            }

            // Non-optional entries in the generic Updates list count as critical, alongside the
            // critical, security, service-pack and rollup lists.
            if (updates.CriticalUpdates.Count > 0 || updates.SecurityUpdates.Count > 0 ||
                updates.ServicePacks.Count > 0 || updates.UpdateRollups.Count > 0 ||
                updates.Updates.Count(o => !o.IsOptional) > 0)
            {
                return DeviceStatus.MissingCriticalUpdates;
            }

            if (updates.DefinitionUpdates.Count > 0 || updates.Drivers.Count > 0 ||
                updates.Tools.Count > 0 || updates.FeaturePacks.Count > 0 ||
                updates.Updates.Count(o => o.IsOptional) > 0)
            {
                return DeviceStatus.MissingOptionalUpdates;
            }

            return DeviceStatus.Ok;
        }

        private DeviceSpaceStatus GetDeviceFreeSpaceStatus(OrganizationDeviceSettings orgDeviceSettings, DeviceSettings deviceSettings)
        {
            if (DeviceSystemInfoIsNull)
            {
                return DeviceSpaceStatus.NoInfo;
            }

            if (string.IsNullOrEmpty(DeviceSystemInfo?["DisksLogical"]?.ToString()))
            {
                return DeviceSpaceStatus.NoInfo;
            }

            var ser = new JavaScriptSerializer();
            var disks = ser.Deserialize<DeviceInfo_DisksLogical>(DeviceSystemInfo?["DisksLogical"]?.ToString());

            // Low space needs all four conditions together: the drive letter is not excluded, the
            // disk is larger than 15 GB, free space is below LowSpaceAlert, and the type is "Local
            // Disk". Exclusion compares the first character of the caption, such as 'D' for "D:".
            // Small disks of 15 GB or less are never flagged.
            if (disks.Disks.Any(disk =>
                    !(deviceSettings?.ExcludedLowSpaceDrives?.Contains(disk.Caption[0]) ?? false) &&
                    disk.SizeGB > 15 &&
                    disk.FreeSpaceGB < orgDeviceSettings.LowSpaceAlert &&
                    disk.DriveType == "Local Disk"))
            {
                return DeviceSpaceStatus.LowSpace;
            }

            return DeviceSpaceStatus.Ok;
        }

        /// <summary>
        /// Returns the version of the first application whose name contains appname, skipping names
        /// that contain notContains when that is given. The match uses string.Contains, so it is
        /// case-sensitive and can match a longer product name. It returns null when there is no
        /// Software section or no match.
        /// </summary>
        public string GetAppVersion(string appname, string notContains = null)
        {
            var appinfo = DeviceSystemInfo?["Software"]?.ToString();

            if (string.IsNullOrEmpty(appinfo))
            {
                return null;
            }

            var ser = new JavaScriptSerializer();
            var apps = ser.Deserialize<DeviceInfo_Software>(appinfo)
                .Apps.FirstOrDefault(it =>
                    it.Name.Contains(appname) && (string.IsNullOrEmpty(notContains) || !it.Name.Contains(notContains)));

            return apps?.Version;
        }

        /// <summary>
        /// An application counts as installed only if a matching entry has a non-empty version; a
        /// match with an empty version counts as absent.
        /// </summary>
        public bool IsTssInstalled()
        {
            return !string.IsNullOrEmpty(GetAppVersion(TsScanNameAppName));
        }

        public bool IsTspInstalled()
        {
            return !string.IsNullOrEmpty(GetAppVersion(TsPringNameAppName));
        }

        public bool IsLogAnaliticsInstalled()
        {
            return !string.IsNullOrEmpty(GetAppVersion(LogAnaliticsAppName));
        }

        public bool IsO365Installed()
        {
            return !string.IsNullOrEmpty(GetAppVersion(O365AppName));
        }

        public bool IsAdobeAcrobatInstalled()
        {
            return !string.IsNullOrEmpty(GetAppVersion(AdobeAcrobatAppName));
        }

        public bool IsChromeInstalled()
        {
            return !string.IsNullOrEmpty(GetAppVersion(ChromeAppName));
        }

        public bool IsTeamsInstalled()
        {
            return !string.IsNullOrEmpty(GetAppVersion(TeamsAppName));
        }

        public bool IsAzureInformationProtectionInstalled()
        {
            return !string.IsNullOrEmpty(GetAppVersion(AzureInformationProtection));
        }


        /// <summary>
        /// Excludes names containing "365", because the substring "Microsoft Office" would also
        /// match Office 365 entries. Maps the major version prefix to a product name; for example,
        /// "15.0.4569" gives "Office 2013". An unrecognised prefix returns the raw version string.
        /// </summary>
        public string GetOldOfficeCaption()
        {
            var officeAppVersion = GetAppVersion(OldOfficeAppName, "365");
            if (string.IsNullOrEmpty(officeAppVersion))
            {
                return null;
            }
            if (officeAppVersion.StartsWith("16."))
            {
                return "Office 2016";
            }
            if (officeAppVersion.StartsWith("15."))
            {
                return "Office 2013";
            }
            if (officeAppVersion.StartsWith("14."))
            {
                return "Office 2010";
            }
            if (officeAppVersion.StartsWith("12."))
            {
                return "Office 2007";
            }
            if (officeAppVersion.StartsWith("11."))
            {
                return "Office 2003";
            }
            if (officeAppVersion.StartsWith("10."))
            {
                return "Office XP";
            }
            if (officeAppVersion.StartsWith("9."))
            {
                return "Office 2000";
            }

            return officeAppVersion;
        }

        /// <summary>
        /// Reads the AzureAdJoined flag from the "System" sub-section with Newtonsoft. A missing
        /// section gives false.
        /// </summary>
        public bool AzureAdJoined()
        {
            var systemInfo = DeviceSystemInfo?["System"]?.ToString();
            if (string.IsNullOrEmpty(systemInfo))
            {
                return false;
            }
            return JsonConvert.DeserializeObject<DeviceInfo_System>(systemInfo).AzureAdJoined;
        }


        /// <summary>
        /// GeoLocation is read from the root of the report, not from under SystemInfo.
        /// </summary>
        public string GetGeoLocation()
        {
            return _deviseInfo?["GeoLocation"]?.ToString();
        }

        /// <summary>
        /// Returns the device names of unsigned drivers joined with ", ", for example "Dev A, Dev
        /// B". It returns null when the section is missing or every driver is signed.
        /// </summary>
        public string GetUnsignedDrivers()
        {
            var driversInfo = DeviceSystemInfo?["Drivers"]?.ToString();
            if (string.IsNullOrEmpty(driversInfo))
            {
                return null;
            }

            var drivers = JsonConvert.DeserializeObject<DeviceInfo_Drivers>(driversInfo)?.Drivers
                ?.Where(o => !o.IsSigned).ToArray();

            if (drivers != null && drivers.Length > 0)
            {
                return string.Join(", ", drivers.Select(o => o.DeviceName));
            }
            return null;
        }

        #region External Ip

        /// <summary>
        /// The parameterless call returns the IPv4 external address.
        /// </summary>
        public string GetExternalIpAddress()
        {
            return GetExternalIpAddress(DevicePropertyFilter.ExternalIp);
        }

        /// <summary>
        /// With the IPv4 filter, ExternalIp is returned only if it contains no ':'. With the IPv6
        /// filter, ExternalIpV6 is preferred, and ExternalIp is used only when it contains ':'. Any
        /// other filter value returns null.
        /// </summary>
        public string GetExternalIpAddress(DevicePropertyFilter ipAddressVersion)
        {
            if (DeviceSystemInfoIsNull)
            {
                return null;
            }


            var ipinfo = DeviceSystemInfo?["Ip"]?.ToString();

            if (string.IsNullOrEmpty(ipinfo))
            {
                return null;
            }

            var ser = new JavaScriptSerializer();
            var ip = ser.Deserialize<DeviceInfo_Ip>(ipinfo);

            if (ip == null)
            {
                return null;
            }

            if (ipAddressVersion == DevicePropertyFilter.ExternalIp)
            {
                if (!string.IsNullOrEmpty(ip.ExternalIp) && !ip.ExternalIp.Contains(":"))
                {
                    return ip.ExternalIp;
                }

                return null;
            }
            if (ipAddressVersion == DevicePropertyFilter.ExternalIpV6)
            {
                if (!string.IsNullOrEmpty(ip.ExternalIpV6))
                {
                    return ip.ExternalIpV6;
                }

                // Covers reports that place an IPv6 address in the IPv4 field; the
                // null-conditional with ?? false treats a null ExternalIp as no match.
                if (ip.ExternalIp?.Contains(":")??false)
                {
                    return ip.ExternalIp;
                }

                return null;
            }

            return null;
        }

        #endregion
    }
}
