/*
 * Holds the system inventory an agent reports and derives health answers from it: agent version,
 * lowest disk free space, primary connection type, firewall and antivirus state, update status and
 * pending reboot. Each instance query starts at SystemInfo and null-propagates through its nested
 * sections, so a missing section yields null or false. The update queries share IsRealUpdate to
 * skip the entry titled AgentTimeoutUpdateTitle. No method here reads Accounts or LocalUsersInfo.
 */
using System;
using System.Linq;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Infos;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Base
{
    public class AgentInfo
    {
        public const string AgentTimeoutUpdateTitle = "Time-out on getting updates by Agent";

        /// <summary>
        /// Cut-off used by GetCriticalUpdatesEarliestDate. Unset or earlier deployment dates fall
        /// below it and are dropped, so they cannot become the minimum.
        /// </summary>
        private static readonly DateTime MinValidDeploymentDate = new DateTime(2000, 1, 1);

        /// <summary>
        /// Only present for backward compatibility when connecting legacy Agent.
        /// </summary>
        [Obsolete("Please use LocalUsersInfo instead. This should be removed in future. And currently it's here because we need to support old agents.")]
        public AccountInfo[] Accounts { get; set; }

        public LocalUsersInfo LocalUsersInfo { get; set; }

        public SystemInfo SystemInfo { get; set; }

        public bool IsLogAnalyticsInstalled { get; set; }

        public string GeoLocation { get; set; }

        /// <summary>
        /// Returns the highest version among apps whose names match IsDesktopAgentOrAutopilot. It
        /// returns null when there are no apps, no matching app, or no matching app with a version.
        /// </summary>
        public string? GetAgentVersion()
        {
            if (SystemInfo?.Software?.Apps == null)
            {
                return null;
            }

            var agentApp = SystemInfo.Software.Apps
                .Where(it => it is not null && IsDesktopAgentOrAutopilot(it))
                .ToArray();

            if (agentApp != null && agentApp.Length == 0)
            {
                return null;
            }

            // Versions are parsed with System.Version and ordered numerically, so 10.0.1 beats 9.5
            // even though it sorts lower as text. A version string that Version cannot parse
            // throws.
            var lastVersion = agentApp
                .Where(x => !string.IsNullOrEmpty(x.Version))
                .Select(x => new Version(x.Version))
                .OrderByDescending(x => x)
                .FirstOrDefault();

            return lastVersion?.ToString();
        }

        /// <summary>
        /// Returns the lowest disk free space in GB
        /// </summary>
        /// <returns></returns>
        public int? GetLowestDiskFreeSpace(char[] excludedLowSpaceDrives = null)
        {
            if (SystemInfo?.DisksLogical?.Disks == null)
            {
                return null;
            }

            // Only disks of type "Local Disk" larger than 15 GB count, minus any whose caption
            // starts with an excluded character. The char match is exact, so 'c' does not exclude
            // "C:".
            var logicalDisks = SystemInfo.DisksLogical.Disks
                .Where(disk => (excludedLowSpaceDrives is null || !excludedLowSpaceDrives.Contains(disk.Caption[0]))
                               && disk.SizeGB > 15
                               && disk.DriveType == "Local Disk");

            if (logicalDisks.Any())
            {
                // Ordering by FreeSpaceB in bytes picks the disk with the least free space, then
                // reports its GB value. For example, C: with 20 GB free and E: with 8 GB free
                // gives 8.
                return logicalDisks
                    .OrderBy(x => x.FreeSpaceB)
                    .First()?
                    .FreeSpaceGB;
            }

            // When no disk qualifies the result is int.MaxValue, not null, so a "below limit"
            // check passes. Null means the disk section itself is missing.
            return int.MaxValue;
        }

        /// <summary>
        /// Returns null when adapter data is missing or empty, or when no adapter fits any rule.
        /// Virtual is accepted without a connected state.
        /// </summary>
        public NetworkAdapterConnectionTypeEnum? GetPrimaryConnectionType()
        {
            var adapters = SystemInfo?.Network?.Adapters;
            if (adapters == null || adapters.Count == 0)
            {
                return null;
            }

            // Priority: connected Wired > connected Wifi > any Virtual
            if (adapters.Any(a => a.ConnectionType == NetworkAdapterConnectionTypeEnum.Wired && IsConnected(a)))
            {
                return NetworkAdapterConnectionTypeEnum.Wired;
            }

            if (adapters.Any(a => a.ConnectionType == NetworkAdapterConnectionTypeEnum.Wifi && IsConnected(a)))
            {
                return NetworkAdapterConnectionTypeEnum.Wifi;
            }

            if (adapters.Any(a => a.ConnectionType == NetworkAdapterConnectionTypeEnum.Virtual))
            {
                return NetworkAdapterConnectionTypeEnum.Virtual;
            }

            return null;
        }

        /// <summary>
        /// MediaConnectState must equal "Connected" or "Up", ignoring case. Any other value,
        /// including null, counts as not connected.
        /// </summary>
        internal static bool IsConnected(DeviceInfo_NetworkAdapter a)
        {
            return string.Equals(a.MediaConnectState, "Connected", StringComparison.OrdinalIgnoreCase) ||
                   string.Equals(a.MediaConnectState, "Up", StringComparison.OrdinalIgnoreCase);
        }

        

        public bool GetIsFirewallOptimal()
        {
            var firewall = SystemInfo?.Firewall;
            if (firewall == null) 
                return false;

            // IsDomainNetworksEnabled is nullable
            if (firewall.IsDomainNetworksEnabled.HasValue)
            {
                return firewall.IsDomainNetworksEnabled.Value && firewall.IsHomeOrWorkNetworksEnabled && firewall.IsPublicNetworksEnabled;
            }
            else
            {
                // Without a domain reading, only the home/work and public profiles must be
                // enabled, so such a device can still pass.
                return firewall.IsHomeOrWorkNetworksEnabled && firewall.IsPublicNetworksEnabled;
            }
        }

        public bool GetIsAntivirusOptimal()
        {
            // Only a status equal to "Ok" in any case counts. A missing section or status gives
            // false.
            return SystemInfo?.Antivirus?.Status?.Equals("Ok", StringComparison.InvariantCultureIgnoreCase) ?? false;
        }

        /// <summary>
        /// Rejects null entries and the entry titled AgentTimeoutUpdateTitle, compared ignoring
        /// case, so that marker is never counted as an update.
        /// </summary>
        public static bool IsRealUpdate(DeviceInfo_Update update)
        {
            return update != null && !string.Equals(update.Title, AgentTimeoutUpdateTitle, StringComparison.OrdinalIgnoreCase);
        }

        public bool? HasOptionalUpdate()
        {
            var updates = SystemInfo?.Updates;
            if (updates == null)
            {
                return null;
            }

            // Only the critical list goes through IsRealUpdate. Security updates, service packs
            // and rollups count when non-empty, and general updates count when IsOptional is
            // false. All lists empty or null gives false.
            return updates.CriticalUpdates?.Any(IsRealUpdate) == true
                   || updates.SecurityUpdates?.Any() == true
                   || updates.ServicePacks?.Any() == true
                   || updates.UpdateRollups?.Any() == true
                   || updates.Updates?.Any(o => o.IsOptional == false) == true;
        }

        public DateTime? GetCriticalUpdatesEarliestDate()
        {
            var updates = SystemInfo?.Updates;
            if (updates == null)
            {
                return null;
            }

            // Merges all five lists, taking general updates only when IsOptional is false, then
            // keeps real updates dated on or after MinValidDeploymentDate.
            var list = (updates.CriticalUpdates ?? Enumerable.Empty<DeviceInfo_Update>())
                .Concat(updates.SecurityUpdates ?? Enumerable.Empty<DeviceInfo_Update>())
                .Concat(updates.ServicePacks ?? Enumerable.Empty<DeviceInfo_Update>())
                .Concat(updates.UpdateRollups ?? Enumerable.Empty<DeviceInfo_Update>())
                .Concat((updates.Updates ?? Enumerable.Empty<DeviceInfo_Update>()).Where(x => x.IsOptional == false))
                .Where(x => IsRealUpdate(x) && x.LastDeploymentChangeTime >= MinValidDeploymentDate)
                .ToArray();

            if (list.Length == 0)
            {
                return null;
            }

            // Returns the oldest remaining date; for example, two updates a month apart give the
            // older one.
            return list.Min(x => x.LastDeploymentChangeTime);
        }

        public bool HasPendingReboot()
        {
            var wuHealth = SystemInfo?.WindowsUpdateHealth;

            // The Windows Update health flag is checked first; if it is not set, the trimmed
            // PendingReboot text decides.
            if (wuHealth?.RebootPendingForUpdates == true)
            {
                return true;
            }

            var pendingReboot = SystemInfo?.System?.PendingReboot?.Trim();

            if (string.IsNullOrEmpty(pendingReboot))
            {
                return false;
            }

            // Any non-empty text other than No, None or False, ignoring case, means a reboot is
            // pending. For example, " no " trims to "no" and gives false, while "Yes" gives true.
            return !pendingReboot.Equals("No", StringComparison.OrdinalIgnoreCase) &&
                   !pendingReboot.Equals("None", StringComparison.OrdinalIgnoreCase) &&
                   !pendingReboot.Equals("False", StringComparison.OrdinalIgnoreCase);
        }

        public bool HasFailedUpdates()
        {
            // True only if a FailedUpdates list exists with at least one entry.
            return SystemInfo?.Updates?.FailedUpdates?.Any() == true;
        }

        public bool HasWuHealthError()
        {
            return string.Equals(SystemInfo?.WindowsUpdateHealth?.Status, "Error", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Matches an app name against four fixed prefixes, ignoring case. A null app or null name
        /// gives false.
        /// </summary>
        private static bool IsDesktopAgentOrAutopilot(DeviceInfo_App it)
        {
            return it?.Name?.StartsWith("TalleRex Desktop Agent", StringComparison.InvariantCultureIgnoreCase) == true
                   || it?.Name?.StartsWith("TalleRex Autopilot", StringComparison.InvariantCultureIgnoreCase) == true
                   || it?.Name?.StartsWith("Sytera Desktop Agent", StringComparison.InvariantCultureIgnoreCase) == true
                   || it?.Name?.StartsWith("Sytera Autopilot", StringComparison.InvariantCultureIgnoreCase) == true;
        }
    }
}
