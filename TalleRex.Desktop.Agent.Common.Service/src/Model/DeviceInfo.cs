/*
 * Collects a one-time snapshot of the local Windows machine and exposes it as a single SystemInfo:
 * hardware, OS, installed software, antivirus, firewall, IP addresses and Windows Update state.
 * The constructor calls Populate, which runs each collector in turn and then hands every part to
 * the SystemInfo constructor. Most collectors query WMI, the registry, COM interfaces or agent
 * services, and they log and absorb their own failures by returning null, an empty object or a
 * partial result, so one failing source does not stop the others. The Windows Update search and
 * the update-history query run on background tasks with timeouts. Failed-update titles persisted
 * in device settings and a Windows Update health record are merged into the update data before the
 * final object is built.
 */
using TalleRex.Desktop.Agent.Common.Service.Services;
using TalleRex.Desktop.Agent.Common.Service.Services.Intall;
using TalleRex.Desktop.Agent.Common.Services;
using NetFwTypeLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.DirectoryServices.ActiveDirectory;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using WUApiLib;

namespace TalleRex.Desktop.Agent.Common.Service.Model
{
    using System.Collections.ObjectModel;
    using System.Device.Location;
    using System.Management.Automation;
    using Microsoft.Win32;
    using Newtonsoft.Json;
    using System.Globalization;
    using TalleRex.Desktop.Agent.Common.Service.Services.Intall;
    using EnterpriseServer.Base.WindowsAgent.Infos;
    using EnterpriseServer.Base.WindowsAgent;
    using EnterpriseServer.Base.WindowsAgent.Base;
    using Setting;
    using DeviceSettings = Setting.DeviceSettings;

    /// <summary>
    /// All collection work happens inside the constructor, so creating an instance blocks the
    /// caller until every query has returned or timed out. The wait for the update search alone can
    /// last up to RetrieveWindowsUpdatesTimeoutInMinutes, and the update-history query can add up
    /// to 30 seconds on top of that. The result is read through GetSystemInfo after construction.
    /// </summary>
    public class DeviceInfo
    {
        #region Fields
        /// <summary>
        /// HKLM registry path read by GetDeviceInfoOSBuildNumber and GetDeviceInfoOSDisplayVersion.
        /// It is opened through Registry.LocalMachine with the default view.
        /// </summary>
        private const string SoftwareMicrosoftWindowsNtCurrentVersion = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";
        /// <summary>
        /// WMI namespace suffix used when the OS major version is 5 or lower.
        /// GetAntiVirusObjectSearcher prefixes it with \\ and the machine name.
        /// </summary>
        private const string WinXpRootSecurityCenterName = @"\root\SecurityCenter";
        /// <summary>
        /// Shared "Yes" answer returned both by GetWindows11Compatibility and by
        /// GetPendingRebootStatus, so the server sees the same spelling for both fields.
        /// </summary>
        private const string yesString = "Yes";
        /// <summary>
        /// Namespace suffix used when the OS major version is above 5. For example, major version
        /// 10 on a machine named PC1 gives \\PC1\root\SecurityCenter2.
        /// </summary>
        private const string Win7AndHigherRootSecurityCenterName = @"\root\SecurityCenter2";
        /// <summary>
        /// Query run against the SecurityCenter namespace chosen by GetAntiVirusObjectSearcher.
        /// Each returned instance is one registered antivirus product.
        /// </summary>
        private const string SelectAntivirusExpression = @"SELECT * FROM AntivirusProduct";
        /// <summary>
        /// Reported by GetAntivirusStatus when the SecurityCenter query succeeds but returns zero
        /// products. In that case the manufacturer is left null.
        /// </summary>
        private const string AntivirusNotInstalledError = "Not installed";
        /// <summary>
        /// This status ranks last in GetAntivirusStatusOrder. It is also the status given to a
        /// stopped service in GetServerAntivirusStatus.
        /// </summary>
        private const string AntivirusDisabledError = "Disabled";
        private const string AntivirusOutOfDateAndDisabledError = "Antivirus disabled and out of date";
        /// <summary>
        /// The best-ranked status in GetAntivirusStatusOrder, and the status given to a running
        /// service on the server fallback path.
        /// </summary>
        private const string AntivirusOkStatus = "Ok";
        private const string AntivirusOutOfDateError = "Out of date";
        /// <summary>
        /// Result of ParseProductStateCode for any code string not listed in its switch.
        /// </summary>
        private const string UnknownAntivirusStatus = "Unknown status";
        /// <summary>
        /// ApplicationID value concatenated into the SoftwareLicensingProduct WQL filter in
        /// IsWindowsActivated. Changing it changes which licensing rows count as activated.
        /// </summary>
        private const string Windows_SLID = @"55c92734-d682-4d71-983e-d6ec3f16059f";
        /// <summary>
        /// Maximum wait in Populate for the Windows Update search task. The value is converted with
        /// TimeSpan.FromMinutes, so 15 means a fifteen-minute block of the constructor at worst.
        /// </summary>
        private const int RetrieveWindowsUpdatesTimeoutInMinutes = 15;
        #endregion


        #region Constructors
        public DeviceInfo()
        {
            // Populate is synchronous. Any exception from a call it does not wrap in try, such as
            // the warranty, driver, update-settings or TPM service calls, escapes the constructor
            // and no instance is produced.
            this.Populate();
        }

        #endregion

        #region PrivateProperties
        /// <summary>
        /// The logger is fetched through Log.For(this) on every access rather than stored in a
        /// field.
        /// </summary>
        private NLog.ILogger Log => Agent.Common.Log.For(this);
        #endregion

        #region Properties
        /// <summary>
        /// Assigned once at the end of Populate, so after a successful construction it holds the
        /// combined snapshot. The internal setter lets code in the same assembly replace it.
        /// </summary>
        public SystemInfo GetSystemInfo { get; internal set; }
        #endregion

        #region Methods
        /// <summary>
        /// Collectors run one after another on the calling thread. The order matters only for the
        /// update data, which must exist before the failed-update titles and the update date are
        /// attached to it. The health record is created only after that.
        /// </summary>
        private void Populate()
{
    this.Log.Info("Populating Device Info...");

    var DeviceInfo_Monitor = this.GetDeviceInfo_Monitor();
    var DeviceInfo_Network = this.GetDeviceInfo_Network();
    var DeviceInfo_Bios = this.GetDeviceInfo_Bios();
    var DeviceInfo_CPU = this.GetDeviceInfo_CPU();
    var DeviceInfo_DisksPhysical = this.GetDeviceInfo_DisksPhysical();
    var DeviceInfo_DisksLogical = this.GetDeviceInfo_DisksLogical();
    var DeviceInfo_System = this.GetDeviceInfo_System();
    var DeviceInfo_OS = this.GetDeviceInfo_OS();
    var DeviceInfo_Motherboard = this.GetDeviceInfo_Motherboard();
    var DeviceInfo_Software = this.GetDeviceInfo_Software();
    // May be null when the SecurityCenter query fails and the server service fallback does not
    // apply or finds nothing.
    var DeviceInfo_AntivirusInfo = GetAntivirusStatus();
    var DeviceInfo_Firewall = this.GetFirewallStatus();
    var DeviceInfo_Ip = GetIpInfo();
    var DeviceInfo_WsusServer = new DeviceInfo_WsusServer();
    // Warranty and driver data come from singleton services without a local try/catch. A throw
    // here ends Populate, as described for the constructor.
    var DeviceInfo_Warranty = WarrantyService.Inst.Get();
    var DeviceInfo_Drivers = DriversService.Inst.GetDrivers();

    var DeviceInfo_WindowsUpdateSettings = WindowsUpdateService.Inst.GetWindowsUpdateSettings();

    // The update history is read before the search task starts. Its own 30-second wait therefore
    // adds to, rather than overlaps, the search timeout.
    var lastWindowsUpdateDate = this.GetDateOfLastWindowsUpdate();
    // The search runs on a thread-pool task so the timeout below can stop the wait. GetUpdatesInfo
    // catches its own exceptions and returns an empty object, so the task does not fault through
    // it.
    var windowsUpdateTask = Task.Run(() =>
    {
        return GetUpdatesInfo();
    });
    DeviceInfo_Updates deviceUpdates;
    // Task.Wait with a timeout only stops waiting. On time-out the search keeps running in the
    // background and its eventual result is discarded.
    if (windowsUpdateTask.Wait(TimeSpan.FromMinutes(RetrieveWindowsUpdatesTimeoutInMinutes)))
    {
        deviceUpdates = windowsUpdateTask.Result;
    }
    else
    {
        // On time-out the snapshot still carries update data: an empty update set whose critical
        // list holds a single entry titled with the time-out text. This lets the condition surface
        // wherever critical updates are shown.
        this.Log.Error($"Can't get Update Infos - {RetrieveWindowsUpdatesTimeoutInMinutes} minute time-out exception.");
        deviceUpdates = new DeviceInfo_Updates();
        deviceUpdates.CriticalUpdates.Add(new DeviceInfo_Update { Title = "Time-out on getting updates by Agent" });
    }

    // Either branch ends with an update object carrying the date from the history query. That date
    // may be null when history was empty, failed or timed out.
    if (deviceUpdates != null)
    {
        deviceUpdates.DateOfLastWindowsUpdate = lastWindowsUpdateDate;
    }
    else
    {
        deviceUpdates = new DeviceInfo_Updates { DateOfLastWindowsUpdate = lastWindowsUpdateDate };
    }

    // Attach persisted failed update titles to UpdatesInfo so the server receives them.
    try
    {
        // The setting is expected to hold a JSON array of update titles. A missing or empty value
        // skips the whole block.
        var failedTitlesJson = DeviceSettingsHelper.Get<string>(DeviceSettings.Inst, DeviceSettingKeys.WuLastFailedUpdates);
        if (!string.IsNullOrEmpty(failedTitlesJson))
        {
            // For example, the text ["A","B"] deserializes to two titles and produces two failed
            // entries. A JSON null gives a null list, which the null-conditional count check
            // skips.
            var failedTitles = Newtonsoft.Json.JsonConvert.DeserializeObject<List<string>>(failedTitlesJson);
            if (failedTitles?.Count > 0)
            {
                // Replaces any FailedUpdates list on the object. Every entry is stamped with the
                // current UTC time of this collection, not the time the update failed.
                deviceUpdates.FailedUpdates = failedTitles
                    .Select(title => new DeviceInfo_Update { Title = title, UpdateType = "Failed", LastDeploymentChangeTime = DateTime.UtcNow })
                    .ToList();
                this.Log.Info($"DeviceInfo: attached {deviceUpdates.FailedUpdates.Count} failed update(s) to heartbeat.");
            }
        }
    }
    catch (Exception failedEx)
    {
        // Malformed JSON or a failed settings read only logs a warning. The update data is still
        // sent without a failed list.
        this.Log.Warn(failedEx, "DeviceInfo: failed to read persisted failed updates.");
    }

    // Stays null unless the whole health block succeeds. The later null check then leaves
    // SystemInfo's own health value untouched.
    DeviceInfo_WindowsUpdateHealth deviceInfo_WindowsUpdateHealth = null;
    try
    {
        WindowsUpdateHealthInfo healthInfo;
        // The full check, which may also attempt remediation, runs only when the service says it
        // is due. Otherwise the last persisted result is reported again.
        if (WindowsUpdateService.Inst.IsHealthCheckDue())
        {
            this.Log.Info("Running Windows Update health check...");
            healthInfo = WindowsUpdateService.Inst.CheckAndRemediateHealth();
        }
        else
        {
            healthInfo = WindowsUpdateService.Inst.GetPersistedHealthInfo();
        }

        // Fields are copied one by one from the service's record. A null healthInfo throws here
        // and is caught below, leaving the health record null.
        deviceInfo_WindowsUpdateHealth = new DeviceInfo_WindowsUpdateHealth
        {
            Status = healthInfo.Status,
            WuServiceRunning = healthInfo.WuServiceRunning,
            BitsServiceHealthy = healthInfo.BitsServiceHealthy,
            CryptSvcRunning = healthInfo.CryptSvcRunning,
            WuApiResponsive = healthInfo.WuApiResponsive,
            FreeDiskSpaceMB = healthInfo.FreeDiskSpaceMB,
            RebootPendingForUpdates = healthInfo.RebootPendingForUpdates,
            LastError = healthInfo.LastError,
            RemediationAttempted = healthInfo.RemediationAttempted,
            CheckTimeUtc = healthInfo.CheckTimeUtc,
            LastSearchSuccessDate = healthInfo.LastSearchSuccessDate
        };
    }
    catch (Exception healthEx)
    {
        this.Log.Error(healthEx, "Failed to collect Windows Update health info.");
    }

    // The SystemInfo constructor takes its parts by position, so any new part must be inserted at
    // the matching position. TPM data is fetched inline here without a try/catch.
    this.GetSystemInfo = new SystemInfo(DeviceInfo_OS, DeviceInfo_Network, DeviceInfo_Software, DeviceInfo_Bios,
        DeviceInfo_CPU, DeviceInfo_DisksPhysical, DeviceInfo_DisksLogical, DeviceInfo_Monitor,
        DeviceInfo_Motherboard, DeviceInfo_System, DeviceInfo_Firewall, deviceUpdates, DeviceInfo_Ip,
        DeviceInfo_WsusServer, DeviceInfo_Warranty, DeviceInfo_Drivers, DeviceInfo_AntivirusInfo,
        TpmService.Inst.GetTpmInfo(), DeviceInfo_WindowsUpdateSettings);

    // Assigned only when collection succeeded, so a failure leaves whatever value the SystemInfo
    // constructor set.
    if (deviceInfo_WindowsUpdateHealth != null)
    {
        this.GetSystemInfo.WindowsUpdateHealth = deviceInfo_WindowsUpdateHealth;
    }

    this.Log.Info("Device Info populated");
}

        /// <summary>
        /// Returns data for the first Win32_DesktopMonitor instance only, or null when there is
        /// none or the query fails before the object is built. Screen height and width come from
        /// WPF SystemParameters for the primary screen, not from the WMI monitor.
        /// </summary>
        private DeviceInfo_Monitor GetDeviceInfo_Monitor()
        {
            DeviceInfo_Monitor deviceInfoMonitor = null;

            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT Caption, Name, Description, MonitorManufacturer, DeviceID FROM Win32_DesktopMonitor"))
                {
                    using (ManagementObjectCollection infos = searcher.Get())
                    {
                        foreach (ManagementObject info in infos)
                        {
                            deviceInfoMonitor = new DeviceInfo_Monitor
                            {
                                Name = info.Properties["Name"].Value?.ToString(),
                                Caption = info.Properties["Caption"].Value?.ToString(),
                                Description = info.Properties["Description"].Value?.ToString(),
                                MonitorManufacturer = info.Properties["MonitorManufacturer"].Value?.ToString(),
                                DeviceID = info.Properties["DeviceID"].Value?.ToString(),
                                ScreenHeight = Convert.ToInt32(System.Windows.SystemParameters.PrimaryScreenHeight),
                                ScreenWidth = Convert.ToInt32(System.Windows.SystemParameters.PrimaryScreenWidth)
                            };


                            // The video adapter name is taken from the first Win32_VideoController
                            // instance and attached to the monitor object.
                            using (ManagementObjectSearcher getVideoAdapter = new ManagementObjectSearcher("SELECT Name FROM Win32_VideoController"))
                            {
                                using (ManagementObjectCollection resultsVideoAdapter = getVideoAdapter.Get())
                                {
                                    foreach (ManagementObject videoAdapter in resultsVideoAdapter)
                                    {
                                        // Disposes the adapter object before the break leaves the
                                        // loop.
                                        using (videoAdapter)
                                        {
                                            deviceInfoMonitor.VideoAdapterName = videoAdapter.Properties["Name"].Value?.ToString();
                                            break;
                                        }
                                    }
                                }
                                // This break exits the outer monitor loop, so later monitors are
                                // never read.
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // If the adapter query throws after the monitor object was built, that partly
                // filled object is still returned.
                this.Log.Info("Get device info monitor...");
                this.Log.Error(exc);
            }

            return deviceInfoMonitor;
        }

        /// <summary>
        /// Tries the MSFT_NetAdapter WMI class first. Any exception from it, for example when the
        /// namespace is absent, switches to the .NET NetworkInterface fallback, which fills fewer
        /// fields.
        /// </summary>
        private DeviceInfo_Network GetDeviceInfo_Network()
        {
            List<DeviceInfo_NetworkAdapter> networkAdapters;

            try
            {
                networkAdapters = GetNetworkInfoFromManagementObject().ToList();
            }
            catch (Exception exc)
            {
                this.Log.Info("Get device info network...");
                this.Log.Error(exc);
                // The fallback catches its own exceptions and returns an empty list, so this path
                // never leaves the adapter list null.
                networkAdapters = GetNetworkInfoFromNetTools().ToList();
            }

            return new DeviceInfo_Network
            {
                Adapters = networkAdapters
            };
        }

        /// <summary>
        /// NetworkInterface has no virtual flag here, so every adapter is marked non-virtual.
        /// MediaConnectState holds the OperationalStatus name, such as "Up" or "Down", rather than
        /// the "Connected"/"Disconnected" words of the WMI path.
        /// </summary>
        private IEnumerable<DeviceInfo_NetworkAdapter> GetNetworkInfoFromNetTools()
        {
            List<DeviceInfo_NetworkAdapter> networkAdapters = new List<DeviceInfo_NetworkAdapter>();

            try
            {
                NetworkInterface[] nic = NetworkInterface.GetAllNetworkInterfaces();
                this.Log.Info($"Count of adapters: {nic.Length}");
                // PhysicalAddress.ToString yields hex digits without separators, which matches the
                // hyphen-stripped form produced by the WMI path.
                networkAdapters.AddRange(nic.Select(adapter => new DeviceInfo_NetworkAdapter
                {
                    PhysicalAddress = GetPhysicalAddress(adapter),
                    InterfaceDescription = adapter.Description,
                    MediaConnectState = adapter.OperationalStatus.ToString(),
                    Name = adapter.Name,
                    Virtual = false
                }));
                return networkAdapters;
            }
            catch (Exception exc)
            {
                this.Log.Info("Get network info from .NET tools...");
                this.Log.Error(exc, exc.Message);

                // On failure any adapters already gathered are dropped and an empty list is
                // returned.
                return new List<DeviceInfo_NetworkAdapter>();
            }
        }

        /// <summary>
        /// A per-adapter guard: if reading one adapter's address fails, that adapter gets a null
        /// address instead of the whole list failing.
        /// </summary>
        private string GetPhysicalAddress(NetworkInterface adapter)
        {
            try
            {
                return adapter.GetPhysicalAddress().ToString();
            }
            catch (Exception exc)
            {
                this.Log.Error(exc, nameof(GetPhysicalAddress));
                return null;
            }
        }

        /// <summary>
        /// Has no try/catch on purpose for the caller: any WMI exception propagates to
        /// GetDeviceInfo_Network, which then uses the fallback.
        /// </summary>
        private IEnumerable<DeviceInfo_NetworkAdapter> GetNetworkInfoFromManagementObject()
        {
            var networkAdapters = new List<DeviceInfo_NetworkAdapter>();
            // Queried in root\StandardCimv2 rather than the default namespace, which is where this
            // adapter class is looked up.
            string queryString = "SELECT Name, Speed, InterfaceDescription, MediaConnectState, Virtual, PermanentAddress FROM MSFT_NetAdapter";

            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(@"root\StandardCimv2", queryString))
            {
                using (ManagementObjectCollection infos = searcher.Get())
                {
                    foreach (ManagementObject info in infos)
                    {
                        // Convert.ToInt32 turns a null property value into 0. Any value not
                        // matched by the three enum cases falls to "Unknown".
                        var mediaConnectStateValue = Convert.ToInt32(info.Properties[nameof(DeviceInfo_NetworkAdapter.MediaConnectState)].Value);
                        string mediaConnectStateString;
                        switch (mediaConnectStateValue)
                        {
                            case ((int)MediaConnectState.Connected):
                                mediaConnectStateString = "Connected";
                                break;
                            case ((int)MediaConnectState.Disconnected):
                                mediaConnectStateString = "Disconnected";
                                break;
                            case ((int)MediaConnectState.Unknown):
                                mediaConnectStateString = "Unknown";
                                break;
                            default:
                                mediaConnectStateString = "Unknown";
                                break;
                        }

                        networkAdapters.Add(new DeviceInfo_NetworkAdapter
                        {
                            Name = info.Properties[nameof(DeviceInfo_NetworkAdapter.Name)].Value?.ToString(),
                            InterfaceDescription = info.Properties[nameof(DeviceInfo_NetworkAdapter.InterfaceDescription)].Value?.ToString(),
                            MediaConnectState = mediaConnectStateString,
                            Virtual = Convert.ToBoolean(info.Properties[nameof(DeviceInfo_NetworkAdapter.Virtual)].Value),
                            PhysicalAddress = info.Properties["PermanentAddress"].Value?.ToString()?.Replace("-", "")
                        });
                    }
                    return networkAdapters;
                }
            }
        }

        /// <summary>
        /// Builds the system record from the first Win32_ComputerSystem instance. If anything
        /// inside the loop throws, including the compatibility check or the Azure AD call, the
        /// record stays null. The hardware hash is attached afterwards under its own guard.
        /// </summary>
        private DeviceInfo_System GetDeviceInfo_System()
        {
            DeviceInfo_System deviceInfoSystem = null;

            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT NumberOfProcessors, NumberOfLogicalProcessors, PCSystemType, DomainRole, Domain, Name, SystemType, TotalPhysicalMemory, UserName, Workgroup, PCSystemType FROM Win32_ComputerSystem"))
                {
                    using (ManagementObjectCollection infos = searcher.Get())
                    {
                        foreach (ManagementObject info in infos)
                        {
                            // A null DomainRole converts to 0. Both 0 and any value above 5 map to
                            // "Standalone Workstation" through the shared case/default label.
                            int domainRole = Convert.ToInt32(info.Properties["DomainRole"].Value);
                            string domainRoleString = string.Empty;
                            switch (domainRole)
                            {
                                case 0:
                                default:
                                    domainRoleString = "Standalone Workstation";
                                    break;

                                case 1:
                                    domainRoleString = "Member Workstation";
                                    break;

                                case 2:
                                    domainRoleString = "Standalone Server";
                                    break;

                                case 3:
                                    domainRoleString = "Member Server";
                                    break;

                                case 4:
                                    domainRoleString = "Backup Domain Controller";
                                    break;

                                case 5:
                                    domainRoleString = "Primary Domain Controller";
                                    break;
                            }

                            // Values outside 1 to 8, and a null that converts to 0, all map to
                            // "Unspecified".
                            int pCSystemType = Convert.ToInt32(info.Properties["PCSystemType"].Value);
                            string pCSystemTypeString = string.Empty;
                            switch (pCSystemType)
                            {
                                case 0:
                                default:
                                    pCSystemTypeString = "Unspecified";
                                    break;
                                case 1:
                                    pCSystemTypeString = "Desktop";
                                    break;
                                case 2:
                                    pCSystemTypeString = "Mobile";
                                    break;
                                case 3:
                                    pCSystemTypeString = "Workstation";
                                    break;
                                case 4:
                                    pCSystemTypeString = "Enterprise Server";
                                    break;
                                case 5:
                                    pCSystemTypeString = "Small Office and Home Office(SOHO) Server";
                                    break;
                                case 6:
                                    pCSystemTypeString = "Appliance PC";
                                    break;
                                case 7:
                                    pCSystemTypeString = "Performance Server";
                                    break;
                                case 8:
                                    pCSystemTypeString = "Maximum";
                                    break;
                            }


                            // TotalPhysicalMemoryGB divides bytes by 1,073,741,824 and rounds to
                            // two places. For example, 8,482,230,272 bytes is 7.8997, which is
                            // reported as 7.9.
                            long totalPhysicalMemory = Convert.ToInt64(info.Properties["TotalPhysicalMemory"].Value);
                            // Convert.ToString turns a null UserName into an empty string, which
                            // then selects the agent process's Environment.UserName instead.
                            string userName = Convert.ToString(info.Properties["UserName"].Value);
                            // May return null. In that case AzureAdJoined becomes false and
                            // AzureAdId null.
                            var azureAdInfo = Singleton<WindowsService>.Inst.GetAzureAdInfo();

                            // PendingReboot and Windows11Compatibility are computed while building
                            // this object. A throw from the compatibility check, which has no
                            // guard of its own, discards the whole system record.
                            deviceInfoSystem = new DeviceInfo_System
                            {
                                NumberOfProcessors = Convert.ToInt32(info.Properties["NumberOfProcessors"].Value),
                                NumberOfLogicalProcessors = Convert.ToInt32(info.Properties["NumberOfLogicalProcessors"].Value),
                                DomainRole = domainRoleString,
                                Domain = Convert.ToString(info.Properties["Domain"].Value),
                                Name = Convert.ToString(info.Properties["Name"].Value),
                                SystemType = Convert.ToString(info.Properties["SystemType"].Value),
                                TotalPhysicalMemory = totalPhysicalMemory,
                                TotalPhysicalMemoryGB = Math.Round(Convert.ToDouble(totalPhysicalMemory) / (1024 * 1024 * 1024), 2),
                                CurrentUserName = userName != "" ? userName : Environment.UserName,
                                ComputerDnsName = Dns.GetHostName(),
                                Workgroup = Convert.ToString(info.Properties["Workgroup"].Value),
                                PCSystemType = pCSystemTypeString,
                                PendingReboot = GetPendingRebootStatus(),
                                Windows11Compatibility = GetWindows11Compatibility(),
                                AzureAdJoined = azureAdInfo?.AzureAdJoined ?? false,
                                AzureAdId = azureAdInfo?.AzureAdId,
                                HardwareUuid = Singleton<WindowsService>.Inst.GetHardwareUuid()
                            };

                            // Only the first Win32_ComputerSystem instance is used.
                            break;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                this.Log.Info("Get device info system...");
                this.Log.Error(exc);
            }

            // Hardware hash
            try
            {
                // The hash is attempted only when the system record exists. Its own try keeps a
                // PowerShell failure from discarding the rest of the record.
                if (deviceInfoSystem != null)
                {
                    deviceInfoSystem.HardwareHash = GetHardwareHash();
                }
            }
            catch (Exception exc)
            {
                this.Log.Error(exc, "Error while getting Hardware hash");
            }

            return deviceInfoSystem;
        }

        /// <summary>
        /// Runs two PowerShell invocations in one runspace. The first prepares the session and
        /// installs the hash script; the second runs that script and selects its "Hardware Hash"
        /// property. Nothing is cached, so the installation step repeats on every snapshot.
        /// </summary>
        private string GetHardwareHash()
        {
            StringBuilder sb = new StringBuilder();
            // The security protocol and execution policy changes apply to this process and session
            // only. They must precede the provider and script installation that follow.
            sb.AppendLine("[Net.ServicePointManager]::SecurityProtocol = [Net.SecurityProtocolType]::Tls12");
            sb.AppendLine("Set-ExecutionPolicy -Scope Process -ExecutionPolicy RemoteSigned -Force");
            sb.AppendLine("Install-PackageProvider -Name NuGet -MinimumVersion 2.8.5.201 -Force");
            sb.AppendLine("Install-Script -Name Get-WindowsAutopilotInfo -Force");
            using (PowerShell psInstance = PowerShell.Create())
            {
                psInstance.AddScript(sb.ToString());
                psInstance.Invoke();

                // Clearing Commands keeps the setup script from running again with the second
                // invocation. Modules and scripts installed by the first invocation stay available
                // in the same runspace.
                psInstance.Commands.Clear();
                psInstance.AddScript("Get-WindowsAutopilotInfo | Select 'Hardware Hash'");
                Collection<PSObject> results = psInstance.Invoke();
                if (results != null && results.Count > 0 && results[0] != null)
                {
                    // The selected object prints as "@{Hardware Hash=VALUE}", and both
                    // replacements strip that wrapper to leave VALUE. Every "}" character is
                    // removed, including any inside the value itself.
                    return results[0].ToString().Replace("@{Hardware Hash=", string.Empty).Replace("}", string.Empty);
                }

                this.Log.Warn("No hardware hash data returned from PowerShell command");
                return null;
            }
        }


        /// <summary>
        /// Returns "Yes" when compatible or when a cached positive result exists, an empty string
        /// for non-workstation systems, and otherwise the validator's message. This method only
        /// reads the cached setting and never writes it.
        /// </summary>
        private string GetWindows11Compatibility()
        {
            // 1️⃣ Check if we already verified this before
            var cachedResult = DeviceSettings.Inst[DeviceSettingKeys.Windows11Compatible];
            // Only a cached "true", compared without regard to case, short-circuits. Any other
            // cached value causes a fresh check.
            if (!string.IsNullOrEmpty(cachedResult) &&
                cachedResult.Equals("true", StringComparison.InvariantCultureIgnoreCase))
            {
                this.Log.Info("Already checked. Windows 11 compatible.");
                return yesString;
            }

            this.Log.Info("Checking Windows 11 compatibility.");

            // 2️⃣ Detect and skip server operating systems
            var isServer = Singleton<WindowsService>.Inst.WindowsVersionInfo.ProductType != WindowsVersionInfoProductTypeEnum.WorkStation;
            // Any ProductType other than WorkStation counts as a server here.
            if (isServer)
            {
                this.Log.Info("Server OS detected. Skipping.");
                return string.Empty;
            }

            // 3️⃣ Perform Windows 11 compatibility check
            var validationResult = new Windows11Compatibility().Validate();

            // 4️⃣ Return the compatibility message
            if (validationResult.IsValid)
            {
                // No cached flag is written on this path, so a later call repeats the validation
                // unless the setting is stored elsewhere.
                this.Log.Info("Windows 11 compatible.");
                return yesString;
            }

            // The validator's message is returned as the field value itself, so the server
            // receives the reason text rather than a separate "No".
            this.Log.Info($"Not compatible with Windows 11: {validationResult.Message}");
            return validationResult.Message;
        }

        /// <summary>
        /// Collapses the service's RebootPending flag into "Yes" or "No". Any exception also yields
        /// "No", so a failed check looks the same as no pending reboot.
        /// </summary>
        private string GetPendingRebootStatus()
        {
            try
            {
                return Singleton<WindowsService>.Inst.RebootPending ? yesString : "No";
            }
            catch
            {
                return "No";
            }
        }

        /// <summary>
        /// Lists every Win32_DiskDrive instance. On failure, disks added before the exception are
        /// kept and returned.
        /// </summary>
        private DeviceInfo_DisksPhysical GetDeviceInfo_DisksPhysical()
        {
            var disks = new List<DeviceInfo_DisksPhysical.DeviceInfo_DiskPhysical>();

            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT Caption, DeviceID, FirmwareRevision, InterfaceType, Model, Name, SerialNumber, Partitions, Size, Manufacturer,Status FROM Win32_DiskDrive"))
                {
                    using (ManagementObjectCollection infos = searcher.Get())
                    {
                        foreach (ManagementObject info in infos)
                        {
                            // A null Size, such as on a drive without media, converts to 0. SizeGB
                            // uses integer division, so 500,107,862,016 bytes gives 465, not 466.
                            long size = Convert.ToInt64(info.Properties["Size"].Value);
                            disks.Add(new DeviceInfo_DisksPhysical.DeviceInfo_DiskPhysical
                            {
                                Name = info.Properties["Name"].Value?.ToString(),
                                Caption = info.Properties["Caption"].Value?.ToString(),
                                DeviceID = info.Properties["DeviceID"].Value?.ToString(),
                                FirmwareRevision = info.Properties["FirmwareRevision"].Value?.ToString(),
                                InterfaceType = info.Properties["InterfaceType"].Value?.ToString(),
                                Model = info.Properties["Model"].Value?.ToString(),
                                SerialNumber = info.Properties["SerialNumber"].Value?.ToString(),
                                Partitions = Convert.ToInt32(info.Properties["Partitions"].Value),
                                SizeB = size,
                                SizeGB = Convert.ToInt32(size / (1024 * 1024 * 1024)),
                                Manufacturer = info.Properties["Manufacturer"].Value?.ToString(),
                                Status = info.Properties["Status"].Value?.ToString()
                            });
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                this.Log.Info("Get device info disks physical...");
                this.Log.Error(exc);
            }

            return new DeviceInfo_DisksPhysical
            {
                Disks = disks
            };
        }

        /// <summary>
        /// Lists every Win32_LogicalDisk, including removable, network and optical volumes. For
        /// each volume the BitLocker service is asked about its DeviceID, for example "C:".
        /// </summary>
        private DeviceInfo_DisksLogical GetDeviceInfo_DisksLogical()
        {
            var disks = new List<DeviceInfo_DiskLogical>();

            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_LogicalDisk"))
                {
                    using (ManagementObjectCollection infos = searcher.Get())
                    {
                        foreach (ManagementObject info in infos)
                        {
                            // Missing Size or FreeSpace values convert to 0. The GB fields
                            // truncate, so 21,474,836,479 free bytes report as 19.
                            long size = Convert.ToInt64(info.Properties["Size"].Value);
                            long freeSpace = Convert.ToInt64(info.Properties["FreeSpace"].Value);
                            // The numeric DriveType is compared as a string. Values outside "0" to
                            // "6", and a null value, both map to "Unknown".
                            string driveTypeno = info.Properties["DriveType"].Value?.ToString();
                            string driveType;
                            switch (driveTypeno)
                            {
                                case "0":
                                    driveType = "Unknown";
                                    break;
                                case "1":
                                    driveType = "No Root Directory";
                                    break;
                                case "2":
                                    driveType = "Removable Disk";
                                    break;
                                case "3":
                                    driveType = "Local Disk";
                                    break;
                                case "4":
                                    driveType = "Network Drive";
                                    break;
                                case "5":
                                    driveType = "Compact Disc";
                                    break;
                                case "6":
                                    driveType = "RAM Disk";
                                    break;
                                default:
                                    driveType = "Unknown";
                                    break;
                            }

                            // A failure from the BitLocker call for one volume ends the loop, but
                            // the volumes added before it are kept.
                            var deviceId = info.Properties["DeviceID"].Value?.ToString();
                            disks.Add(new DeviceInfo_DiskLogical
                            {
                                Name = info.Properties["Name"].Value?.ToString(),
                                Caption = info.Properties["Caption"].Value?.ToString(),
                                DeviceID = deviceId,
                                SizeB = size,
                                SizeGB = Convert.ToInt32(size / (1024 * 1024 * 1024)),
                                FreeSpaceGB = Convert.ToInt32(freeSpace / (1024 * 1024 * 1024)),
                                FileSystem = info.Properties["FileSystem"].Value?.ToString(),
                                VolumeSerialNumber = info.Properties["VolumeSerialNumber"].Value?.ToString(),
                                VolumeName = info.Properties["VolumeName"].Value?.ToString(),
                                DriveType = driveType,
                                IsBitlockerEnabled = Singleton<BitLockerService>.Inst.IsBitLockerEnabled(deviceId)
                            });
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                this.Log.Info("Get device info disks logical...");
                this.Log.Error(exc);
            }

            return new DeviceInfo_DisksLogical
            {
                Disks = disks
            };
        }

        /// <summary>
        /// Reports only the first Win32_Processor instance. On a multi-socket machine the socket
        /// count is in DeviceInfo_System.NumberOfProcessors, not here.
        /// </summary>
        private DeviceInfo_CPU GetDeviceInfo_CPU()
        {
            DeviceInfo_CPU deviceInfoCpu = null;

            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT Caption, Name, NumberOfCores, ProcessorId, Revision, Status, MaxClockSpeed, Family FROM Win32_Processor"))
                {
                    using (ManagementObjectCollection infos = searcher.Get())
                    {
                        foreach (ManagementObject info in infos)
                        {
                            deviceInfoCpu = new DeviceInfo_CPU
                            {
                                Caption = info.Properties["Caption"].Value?.ToString(),
                                Name = info.Properties["Name"].Value?.ToString(),
                                NumberOfCores = Convert.ToInt32(info.Properties["NumberOfCores"].Value),
                                ProcessorId = info.Properties["ProcessorId"].Value?.ToString(),
                                Revision = Convert.ToInt32(info.Properties["Revision"].Value),
                                Status = info.Properties["Status"].Value?.ToString(),
                                MaxClockSpeed = info.Properties["MaxClockSpeed"].Value?.ToString(),
                                Family = info.Properties["Family"].Value?.ToString()
                            };
                            // The break keeps only the first instance.
                            break;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                this.Log.Info("Get CPU...");
                this.Log.Error(exc);
            }

            return deviceInfoCpu;
        }

        /// <summary>
        /// Mixes two sources: most fields come from the first Win32_OperatingSystem instance, while
        /// BuildNumber and DisplayVersion are read from the registry. Activation status is computed
        /// while building the object, so an activation failure yields a null status rather than a
        /// null OS record.
        /// </summary>
        private DeviceInfo_OS GetDeviceInfo_OS()
        {
            DeviceInfo_OS deviceInfo_OS = null;

            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT Caption, CSName, BuildNumber, OSArchitecture, WindowsDirectory, Version, CSDVersion, SerialNumber, InstallDate FROM Win32_OperatingSystem"))
                {
                    using (ManagementObjectCollection infos = searcher.Get())
                    {
                        foreach (ManagementObject info in infos)
                        {
                            // InstallDate is kept as the raw string WMI returns, without
                            // conversion to a DateTime.
                            deviceInfo_OS = new DeviceInfo_OS
                            {
                                Caption = info.Properties["Caption"].Value?.ToString(),
                                MachineName = info.Properties["CSName"].Value?.ToString(),
                                BuildNumber = GetDeviceInfoOSBuildNumber(SoftwareMicrosoftWindowsNtCurrentVersion),
                                Architecture = info.Properties["OSArchitecture"].Value?.ToString(),
                                WindowsDirectory = info.Properties["WindowsDirectory"].Value?.ToString(),
                                Version = info.Properties["Version"].Value?.ToString(),
                                DisplayVersion = GetDeviceInfoOSDisplayVersion(SoftwareMicrosoftWindowsNtCurrentVersion),
                                ServicePack = info.Properties["CSDVersion"].Value?.ToString(),
                                SerialNumber = info.Properties["SerialNumber"].Value?.ToString(),
                                InstallDate = info.Properties["InstallDate"].Value?.ToString(),
                                WindowsActivationStatus = GetWindowsActivationStatus()
                            };
                            break;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                this.Log.Info("Get OS info...");
                this.Log.Error(exc);
            }

            return deviceInfo_OS;
        }

        /// <summary>
        /// Formats CurrentBuildNumber and UBR as "build.revision". For example, 19045 and 3803 give
        /// "19045.3803"; a missing UBR gives "19045.", because a null formats as empty.
        /// </summary>
        private static string GetDeviceInfoOSBuildNumber(string key)
        {
            using (RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(key))
            {
                if (registryKey != null)
                {
                    return string.Format("{0}.{1}", registryKey.GetValue("CurrentBuildNumber"), registryKey.GetValue("UBR"));
                }
            }

            return null;
        }

        /// <summary>
        /// A missing DisplayVersion value yields an empty string, while a missing key yields null.
        /// </summary>
        private static string GetDeviceInfoOSDisplayVersion(string key)
        {
            using (RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(key))
            {
                if (registryKey != null)
                {
                    return string.Format("{0}", registryKey.GetValue("DisplayVersion"));
                }
            }

            return null;
        }

        /// <summary>
        /// Three outcomes: null when the check itself failed, and one of two fixed sentences
        /// otherwise.
        /// </summary>
        public string GetWindowsActivationStatus()
        {
            bool? isWindowsActivated = this.IsWindowsActivated();
            if (!isWindowsActivated.HasValue)
            {
                return null;
            }
            else if (!isWindowsActivated.Value)
            {
                return "Windows is not activated";
            }
            else
            {
                return "Windows is activated";
            }
        }

        /// <summary>
        /// Returns null on any exception, true or false from the licensing query on major versions
        /// above 5, and on older systems a value derived from Win32_WindowsProductActivation.
        /// </summary>
        private bool? IsWindowsActivated()
        {
            bool? result = null;
            try
            {

                this.Log.Info("Is Windows Activated started...");

                // Connects to the cimv2 namespace through the local machine's own name rather than
                // the default local scope.
                string path = "\\\\" + Environment.MachineName + "\\root\\cimv2";
                string query;
                // Windows Vista and later
                if (Environment.OSVersion.Version.Major > 5)
                {

                    // A row matches only when it has this ApplicationID and LicenseStatus equals
                    // 1. The count of matching rows decides the result: one or more gives true,
                    // zero gives false.
                    query = @"SELECT * FROM SoftwareLicensingProduct " +
                        "WHERE ApplicationID = '" + Windows_SLID + "' and " +
                        "LicenseStatus = 1";
                    using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(path, query))
                    {
                        using (ManagementObjectCollection results = searcher.Get())
                        {
                            // ManagementObjectCollection.Count enumerates the query results to
                            // count them.
                            result = results.Count > 0;
                        }
                        return result;
                    }
                }

                // Reached only when the major version is 5 or lower. The licensing branch above
                // always returns before this point.
                query = "SELECT * FROM Win32_WindowsProductActivation";
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(path, query))
                {
                    using (ManagementObjectCollection results = searcher.Get())
                    {
                        foreach (ManagementObject activation in results)
                        {
                            var val = activation.Properties["ActivationRequired"].Value;

                            if (val != null && int.TryParse(val.ToString(), out var activationRequired))
                            {
                                // Convert.ToBoolean on the parsed integer is true for any nonzero
                                // value. The loop stops at the first instance that yields true;
                                // otherwise the last parsed value remains.
                                result = Convert.ToBoolean(activationRequired);
                                if (result == true)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // On an exception the result stays at whatever it held, which is null when the
                // failure came before any assignment. The finally log line still runs after the
                // early return.
                this.Log.Error(exc, "Error on Is Windows Activated");
            }
            finally
            {
                this.Log.Info("Is Windows Activated ended.");
            }

            return result;
        }

        /// <summary>
        /// Reports the first Win32_BaseBoard instance only, or null when none exists or the query
        /// fails.
        /// </summary>
        private DeviceInfo_Motherboard GetDeviceInfo_Motherboard()
        {
            DeviceInfo_Motherboard deviceInfoMotherboard = null;

            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT Caption, Name, Description, Version, InstallDate, Manufacturer, Model, Product, Status, SerialNumber FROM Win32_BaseBoard"))
                {
                    using (ManagementObjectCollection infos = searcher.Get())
                    {
                        foreach (ManagementObject info in infos)
                        {
                            deviceInfoMotherboard = new DeviceInfo_Motherboard
                            {
                                Name = info.Properties["Name"].Value?.ToString(),
                                Caption = info.Properties["Caption"].Value?.ToString(),
                                Description = info.Properties["Description"].Value?.ToString(),
                                InstallDate = info.Properties["InstallDate"].Value?.ToString(),
                                Manufacturer = info.Properties["Manufacturer"].Value?.ToString(),
                                Model = info.Properties["Model"].Value?.ToString(),
                                Product = info.Properties["Product"].Value?.ToString(),
                                Status = info.Properties["Status"].Value?.ToString(),
                                Version = info.Properties["Version"].Value?.ToString(),
                                SerialNumber = info.Properties["SerialNumber"].Value?.ToString()
                            };
                            break;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                this.Log.Info("Get MotherBoard Info...");
                this.Log.Error(exc);
            }

            return deviceInfoMotherboard;
        }

        /// <summary>
        /// Reports the first Win32_BIOS instance. Version comes from SMBIOSBIOSVersion, while
        /// BIOSVersion holds the first entry of the BIOSVersion array.
        /// </summary>
        private DeviceInfo_Bios GetDeviceInfo_Bios()
        {
            DeviceInfo_Bios deviceInfoBios = null;

            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT Caption, BIOSVersion, Name, Description, ReleaseDate, InstallDate, Manufacturer, BuildNumber, SerialNumber, SMBIOSBIOSVersion FROM Win32_BIOS"))
                {
                    using (ManagementObjectCollection infos = searcher.Get())
                    {
                        foreach (ManagementObject info in infos)
                        {
                            string biosVersion = string.Empty;
                            // BIOSVersion is an array property. A non-array value or an empty
                            // array leaves the string empty.
                            var biosVersionObj = info.Properties["BIOSVersion"].Value;
                            if (biosVersionObj != null)
                            {
                                if (biosVersionObj is string[] biosVersions && biosVersions.Length > 0)
                                {
                                    biosVersion = biosVersions[0];
                                }
                            }

                            deviceInfoBios = new DeviceInfo_Bios
                            {
                                Name = info.Properties["Name"].Value?.ToString(),
                                Caption = info.Properties["Caption"].Value?.ToString(),
                                Description = info.Properties["Description"].Value?.ToString(),
                                InstallDate = info.Properties["InstallDate"].Value?.ToString(),
                                ReleaseDate = info.Properties["ReleaseDate"].Value?.ToString(),
                                Manufacturer = info.Properties["Manufacturer"].Value?.ToString(),
                                BuildNumber = info.Properties["BuildNumber"].Value?.ToString(),
                                SerialNumber = info.Properties["SerialNumber"].Value?.ToString(),
                                Version = info.Properties["SMBIOSBIOSVersion"].Value?.ToString(),
                                BIOSVersion = biosVersion
                            };
                            break;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                this.Log.Info("Get BIOS Info...");
                this.Log.Error(exc);
            }

            return deviceInfoBios;
        }

        /// <summary>
        /// Merges three uninstall registry locations with case-insensitive de-duplication by
        /// display name, where the first name seen wins. Current-user entries therefore take
        /// priority over machine entries. WinGet update info is gathered under a separate guard, so
        /// either part can fail alone.
        /// </summary>
        private DeviceInfo_Software GetDeviceInfo_Software()
        {
            var apps = new List<DeviceInfo_App>();
            var appsUpdatesInfo = new List<DeviceInfo_AppUpdateInfo>();

            try
            {
                // If a later step throws, the entries collected so far stay in apps and are still
                // returned.
                apps = GetDeviceInfo_Software(Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall"));

                // Opens HKLM in the 64-bit view on a 64-bit OS and in the 32-bit view otherwise.
                // Both machine-wide paths below are read through this same view.
                RegistryKey localMachine64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);
                foreach (var app in GetDeviceInfo_Software(localMachine64.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall")))
                {
                    // Each GetDeviceInfo_Software call also appends the Teams entry. When its name
                    // matches, later copies are dropped here, as with any repeated name.
                    if (!apps.Exists(a => a.Name.Equals(app.Name, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        apps.Add(app);
                    }
                }
                foreach (var app in GetDeviceInfo_Software(localMachine64.OpenSubKey(@"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall")))
                {
                    if (!apps.Exists(a => a.Name.Equals(app.Name, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        apps.Add(app);
                    }
                }
            }
            catch (Exception exc)
            {
                this.Log.Info("Get Software Info...");
                this.Log.Error(exc);
            }

            try
            {
                // A failure leaves the app-update list empty while still reporting installed apps.
                appsUpdatesInfo = Singleton<ApplicationsUpdateService>.Inst.GetWingetUpdatesInfo().ToList();
            }
            catch (Exception exc)
            {
                this.Log.Info("Get WinGet Updates Info...");
                this.Log.Error(exc);
            }

            // Tag managed apps with their settings key
            TagManagedApps(apps);

            return new DeviceInfo_Software
            {
                Apps = apps,
                AppUpdates = appsUpdatesInfo
            };
        }

        /// <summary>
        /// Stamps each <see cref="DeviceInfo_App"/> whose name matches a known managed
        /// package with the corresponding <see cref="DeviceInfo_App.WinAgentSettingsKey"/>.
        /// </summary>
        private static void TagManagedApps(List<DeviceInfo_App> apps)
        {
            // Map: partial display-name match → managed setting key
            var managedMappings = new (string NameFragment, string SettingKey)[]
            {
                (Singleton<GoogleChromeService>.Inst.ApplicationName,            WinAgentSettingsKey.GoogleChromeEnabled.Name),
                (Singleton<AcrobatReaderService>.Inst.ApplicationName,           WinAgentSettingsKey.AcrobatReaderEnabled.Name),
                (Singleton<ScreenConnectService>.Inst.ApplicationName,           WinAgentSettingsKey.ScreenConnectIntegration.Name),
                (Singleton<O365Service>.Inst.ApplicationName,                    WinAgentSettingsKey.SetupO365.Name),
                (Singleton<TsPrintService>.Inst.ApplicationName,                 WinAgentSettingsKey.TsPrintEnabled.Name),
                (Singleton<TsScanService>.Inst.ApplicationName,                  WinAgentSettingsKey.TsScanEnabled.Name),
                (Singleton<MimecastForOutlookService>.Inst.ApplicationName,      WinAgentSettingsKey.MimecastForOutlookEnabled.Name),
                (Singleton<PurviewInfoProtectionService>.Inst.ApplicationName,   WinAgentSettingsKey.PurviewInfoProtectionEnabled.Name),
                (Singleton<PhishAlertOutlookPluginService>.Inst.ApplicationName, WinAgentSettingsKey.PhishAlertOutlookPluginEnabled.Name),
                (Singleton<AzureMonitorService>.Inst.ApplicationName,            WinAgentSettingsKey.LogAnalyticsDependencyUrl.Name),
            };

            // Apps that already carry a settings key keep it. Tagging is done in place on the same
            // list that is returned.
            foreach (var app in apps)
            {
                // Skip if already tagged
                if (!string.IsNullOrEmpty(app.WinAgentSettingsKey))
                    continue;

                // Mappings are tried in array order and the first matching fragment wins. For
                // example, an app name containing two fragments is tagged with the key listed
                // first.
                foreach (var (nameFragment, settingKey) in managedMappings)
                {
                    // A service with an empty or null ApplicationName is skipped, since an empty
                    // fragment would match every app name.
                    if (string.IsNullOrEmpty(nameFragment))
                        continue;

                    // The match is a case-insensitive substring test. For a null Name the lifted
                    // comparison is null >= 0, which is false, so the app stays untagged.
                    if (app.Name?.IndexOf(nameFragment, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        app.WinAgentSettingsKey = settingKey;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the display name, comment, version, install date and publisher from each subkey,
        /// skipping subkeys without a DisplayName. It appends the Teams service's entry after the
        /// scan even when regKey is null.
        /// </summary>
        private List<DeviceInfo_App> GetDeviceInfo_Software(RegistryKey regKey)
        {
            var installedApps = new List<DeviceInfo_App>();

            try
            {
                // A null key, meaning the path was absent, skips the scan but still adds the Teams
                // entry.
                if(regKey != null)
                {
                    foreach (var subKeyName in regKey.GetSubKeyNames())
                    {
                        RegistryKey subKey = regKey.OpenSubKey(subKeyName);
                        // Values are read with "as string", so a value stored in a non-string
                        // registry type becomes null instead of throwing.
                        var appName = subKey.GetValue("DisplayName") as string;
                        if (!string.IsNullOrWhiteSpace(appName))
                        {
                            installedApps.Add(new DeviceInfo_App
                            {
                                Name = appName,
                                Description = subKey.GetValue("Comment") as string,
                                Version = subKey.GetValue("DisplayVersion") as string,
                                InstallDate = subKey.GetValue("InstallDate") as string,
                                Vendor = subKey.GetValue("Publisher") as string
                            });
                        }
                    }
                }

                // Appended on every call. The de-duplication in the caller handles repeats across
                // the three registry locations.
                var teamsInstalledApp = Singleton<MicrosoftTeamsService>.Inst.GetInstalledApp();
                if (teamsInstalledApp != null)
                {
                    installedApps.Add(teamsInstalledApp);
                }
            }
            catch (Exception exc)
            {
                this.Log.Info("Get Software Info by registry...");
                this.Log.Error(exc);
            }


            return installedApps;
        }

        /// <summary>
        /// Maps exact decimal productState strings to status texts; several codes share one result.
        /// Any string not listed, including a differently formatted number, gives the unknown
        /// status.
        /// </summary>
        private static string ParseProductStateCode(string code)
        {
            var result = UnknownAntivirusStatus;

            switch (code)
            {
                case "262144":
                    result = AntivirusDisabledError;
                    break;

                case "262160":
                    result = AntivirusOutOfDateAndDisabledError;
                    break;

                case "266240":
                    result = AntivirusOkStatus;
                    break;

                case "266256":
                    result = AntivirusOutOfDateError;
                    break;

                case "393216":
                    result = AntivirusDisabledError;
                    break;

                case "393232":
                    result = AntivirusOutOfDateAndDisabledError;
                    break;

                case "393488":
                    result = AntivirusOutOfDateAndDisabledError;
                    break;

                case "397312":
                    result = AntivirusOkStatus;
                    break;

                case "397328":
                    result = AntivirusOutOfDateError;
                    break;

                case "397584":
                    result = AntivirusOutOfDateError;
                    break;

                case "393472":
                    result = AntivirusDisabledError;
                    break;

                case "397568":
                    result = AntivirusOkStatus;
                    break;
            }

            return result;
        }

        /// <summary>
        /// The caller passes the OS major version. Values above 5 select SecurityCenter2 and
        /// anything else selects SecurityCenter.
        /// </summary>
        private ManagementObjectSearcher GetAntiVirusObjectSearcher(int windowsVersionNumber)
        {
            var name = windowsVersionNumber > 5
                ? @"\\" + Environment.MachineName + Win7AndHigherRootSecurityCenterName
                : @"\\" + Environment.MachineName + WinXpRootSecurityCenterName;

            return new ManagementObjectSearcher(name, SelectAntivirusExpression);
        }

        /// <summary>
        /// Sort key for choosing among products: the OK status ranks 0, disabled ranks 2, and every
        /// other status, including out of date and unknown, ranks 1.
        /// </summary>
        private int GetAntivirusStatusOrder(string status)
        {
            if (status == AntivirusOkStatus)
                return 0;

            if (status == AntivirusDisabledError)
                return 2;

            return 1;
        }

        /// <summary>
        /// Runs "sc query Windefend" and looks for a line whose key is STATE. For example, a line
        /// "STATE : RUNNING" gives Key "STATE" and Value "RUNNING", which returns true.
        /// </summary>
        private bool IsDefenderRunning()
        {
            try
            {
                string output = Singleton<ProcessService>.Inst.StartProcess("sc", "query Windefend",
                    ProcessWindowStyle.Hidden, true, false, true);

                // Lines are split on ':' and kept only when they yield exactly two parts, so a
                // line with extra colons is ignored. A missing STATE line or null output ends as
                // false through the final "?? false".
                var isRunning = output?
                                    .Split('\n')?
                                    .Select(x => x?.Trim())?
                                    .Where(x => !string.IsNullOrEmpty(x))?
                                    .Select(x => x.Split(':'))?
                                    .Where(x => x != null && x.Length == 2 && x[0]?.Length > 0)?
                                    .Select(x => new { Key = x[0]?.Trim(), Value = x[1]?.Trim() })?
                                    .FirstOrDefault(x => string.Equals(x.Key, "state", StringComparison.InvariantCultureIgnoreCase))?
                                    .Value?.ToLower()?.Contains("running") ?? false;

                this.Log.Info($"IsDefenderRunning: {isRunning}");
                return isRunning;
            }
            catch (Exception ex)
            {
                this.Log.Error(ex, "IsDefenderRunning");
                return false;
            }
        }

        // Services owned by known AV vendors.
        internal static readonly Dictionary<string, string> KnownAvServices = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "CSFalconService",          "CrowdStrike Falcon" },
            { "SentinelAgent",            "SentinelOne" },
            { "SentinelStaticEngine",     "SentinelOne" },
            { "McShield",                 "McAfee" },
            { "mfemms",                   "McAfee" },
            { "masvc",                    "McAfee" },
            { "SAVService",               "Sophos" },
            { "Sophos MCS Agent",         "Sophos" },
            { "CbDefense",                "Carbon Black" },
            { "SepMasterService",         "Symantec Endpoint Protection" },
            { "ekrn",                     "ESET" },
            { "ds_agent",                 "Trend Micro" },
            { "EPSecurityService",        "Bitdefender" },
            { "klnagent",                 "Kaspersky" },
            { "AVP",                      "Kaspersky" },
            { "WRSVC",                    "Belnetia" },
            { "CylanceSvc",               "Cylance" },
            { "MBAMService",              "Malwarebytes" },
            { "WinDefend",                "Windows Defender" },
        };

        /// <summary>
        /// Asks WMI only for the services listed in KnownAvServices and picks one. A running
        /// service beats a stopped one, and a non-Defender entry replaces a previously chosen
        /// WinDefend entry in the same group. Returns null when nothing matches or the query fails.
        /// </summary>
        private DeviceInfo_AntivirusInfo GetServerAntivirusStatus()
        {
            try
            {
                // Builds a filter such as "Name='A' OR Name='B'" from every key. Key values are
                // embedded inside single quotes.
                var filter = string.Join(" OR ", KnownAvServices.Keys.Select(k => $"Name='{k}'"));
                using (var searcher = new ManagementObjectSearcher(
                    "SELECT Name, State FROM Win32_Service WHERE " + filter))
                {
                    var results = searcher.Get();
                    DeviceInfo_AntivirusInfo firstRunning = null;   // first running known AV wins
                    DeviceInfo_AntivirusInfo firstInstalled = null; // installed (stopped) fallback

                    foreach (ManagementObject svc in results)
                    {
                        var name  = svc["Name"]?.ToString();
                        var state = svc["State"]?.ToString();
                        // The dictionary uses a case-insensitive comparer, so a service name
                        // returned in different casing still finds its vendor.
                        if (string.IsNullOrEmpty(name) || !KnownAvServices.TryGetValue(name, out var vendor))
                            continue;

                        // Any state other than "Running", compared without regard to case, counts
                        // as installed but stopped.
                        var isRunning = string.Equals(state, "Running", StringComparison.OrdinalIgnoreCase);

                        // Windows Defender ships with Windows; any other vendor's AV
                        // replaces a Defender entry chosen earlier.
                        var isNativeDefender = string.Equals(name, "WinDefend", StringComparison.OrdinalIgnoreCase);

                        var entry = new DeviceInfo_AntivirusInfo
                        {
                            Status       = isRunning ? AntivirusOkStatus : AntivirusDisabledError,
                            Manufacturer = vendor
                        };

                        if (isRunning)
                        {
                            // && binds tighter than ||, so the test reads: nothing chosen yet, or
                            // the current choice is the WinDefend vendor and this service is not
                            // WinDefend. Otherwise the earlier entry is kept.
                            if (firstRunning == null || firstRunning.Manufacturer == "Windows Defender" && !isNativeDefender)
                                firstRunning = entry;
                        }
                        else if (firstInstalled == null || firstInstalled.Manufacturer == "Windows Defender" && !isNativeDefender)
                        {
                            firstInstalled = entry;
                        }
                    }

                    // A running product is preferred. A stopped one is reported as disabled only
                    // when nothing is running.
                    var chosen = firstRunning ?? firstInstalled;
                    if (chosen != null)
                    {
                        this.Log.Info($"GetServerAntivirusStatus: {chosen.Manufacturer} ({chosen.Status})");
                        return chosen;
                    }
                }

                this.Log.Info("GetServerAntivirusStatus: no known AV services found");
                return null;
            }
            catch (Exception ex)
            {
                this.Log.Warn(ex, "GetServerAntivirusStatus - WMI query failed");
                return null;
            }
        }

        /// <summary>
        /// On success returns the best-ranked SecurityCenter product, or "Not installed" when the
        /// query returns zero products. When a ManagementException occurs on a server device, falls
        /// back to the service scan. Every other failure returns null after logging.
        /// </summary>
        private DeviceInfo_AntivirusInfo GetAntivirusStatus()
        {
            try
            {
                this.Log.Info("GetAntivirusStatus started..");

                // Passes the OS major version so the searcher targets SecurityCenter2 on newer
                // systems.
                var managementObjectCollection = this.GetAntiVirusObjectSearcher(Environment.OSVersion.Version.Major).Get();

                // Products are ordered by status rank, then by newest timestamp. For example, an
                // OK product with an old timestamp beats an out-of-date one with a newer
                // timestamp, because rank 0 sorts before rank 1.
                var result = managementObjectCollection.Count >= 1
                        ? managementObjectCollection.Cast<ManagementBaseObject>()
                        .Select(mo =>
                        {
                            // A null productState or displayName throws inside this projection,
                            // which sends control to the catch block.
                            var productState = ParseProductStateCode(mo["productState"].ToString());
                            var timestampRaw = mo["timestamp"]?.ToString();
                            // The timestamp is parsed with the invariant culture. An unparsable or
                            // missing value becomes DateTime.MinValue, so that product sorts last
                            // among those with the same status.
                            var timestamp = DateTime.TryParse(
                                timestampRaw,
                                CultureInfo.InvariantCulture,
                                DateTimeStyles.None,
                                out var parsedTimestamp)
                                    ? parsedTimestamp
                                    : DateTime.MinValue;

                            return new
                            {
                                Status = productState,
                                Manufacturer = mo["displayName"].ToString(),
                                Timestamp = timestamp
                            };
                        })
                        .Select(productState => productState)
                        .OrderBy(o => GetAntivirusStatusOrder(o.Status))
                        .ThenByDescending(o => o.Timestamp)
                        .Select(o => new DeviceInfo_AntivirusInfo
                        {
                            Status = o.Status,
                            Manufacturer = o.Manufacturer
                        }).FirstOrDefault()
                        : new DeviceInfo_AntivirusInfo
                        {
                            Status = AntivirusNotInstalledError,
                            Manufacturer = null
                        };


                this.Log.Info($@"ManagementObjectSearcher result: {result?.Status}, {result?.Manufacturer}");

                return result;
            }
            catch (Exception ex)
            {
                // The fallback is guarded so that an exception from it is logged together with the
                // original error instead of escaping.
                try
                {
                    // On Windows Server, SecurityCenter2 is not available — fall back to checking AV services
                    if (ex.GetType().Name.Equals(typeof(ManagementException).Name)
                        && Singleton<WindowsService>.Inst.DeviceType == DeviceType.Server)
                    {
                        this.Log.Info("GetAntivirusStatus - SecurityCenter2 unavailable on Server, falling back to service detection.");
                        var serverAv = GetServerAntivirusStatus();
                        if (serverAv != null)
                            return serverAv;
                        this.Log.Info("GetAntivirusStatus - no known AV services detected on server.");
                    }
                    else
                    {
                        this.Log.Info("Get antivirus status...");
                        this.Log.Error(ex, ex.Message);
                    }
                }
                catch (Exception exc2)
                {
                    this.Log.Info("Get antivirus status...");
                    this.Log.Error(ex, ex.Message);
                    this.Log.Error(exc2, ex.Message);
                }
            }
            finally
            {
                this.Log.Info("GetAntivirusStatus finished...");
            }

            // Reached after any handled failure. Callers receive null when neither path produced a
            // result.
            return null;
        }

        /// <summary>
        /// Reads the enabled flag of each firewall profile from the COM firewall policy object. The
        /// domain profile is reported only when the machine belongs to a domain and is null
        /// otherwise. Any COM failure returns null for the whole record.
        /// </summary>
        private DeviceInfo_Firewall GetFirewallStatus()
        {
            try
            {

                // Create the FirewallManager object
                INetFwPolicy2 firewallPolicy = (INetFwPolicy2)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FwPolicy2"));

                // Domain membership is tested by whether Domain.GetComputerDomain throws. A
                // machine that is not joined, or whose domain cannot be contacted, counts as not
                // in a domain.
                bool isInDomain = true;
                try
                {
                    Domain.GetComputerDomain();
                }
                catch (Exception exc)
                {
                    isInDomain = false;
                }

                // Each value is read through the policy's profile-indexed accessor, one read per
                // profile type.
                return new DeviceInfo_Firewall
                {
                    IsDomainNetworksEnabled = isInDomain ? (bool?)firewallPolicy[NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_DOMAIN] : null,
                    IsHomeOrWorkNetworksEnabled = firewallPolicy[NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PRIVATE],
                    IsPublicNetworksEnabled = firewallPolicy[NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PUBLIC]
                };
            }
            catch (Exception exc)
            {
                this.Log.Info("Get firewall status...");
                this.Log.Error(exc, exc.Message);
                return null;
            }

        }

        /// <summary>
        /// Performs an online Windows Update search and sorts each found update into a list by its
        /// classification name. Any exception returns an empty DeviceInfo_Updates, so this method
        /// does not return null.
        /// </summary>
        private DeviceInfo_Updates GetUpdatesInfo()
        {
            try
            {
                this.Log.Info("GetUpdatesInfo started...");

                var result = new DeviceInfo_Updates();

                var searcher = new WUApiLib.UpdateSession().CreateUpdateSearcher();
                searcher.Online = true;
                // The criteria select updates that are not installed, not present and not hidden.
                var searchResult = searcher.Search("IsInstalled=0 AND IsPresent=0 AND IsHidden=0");

                for (var i = 0; i < searchResult.Updates.Count; i++)
                {
                    var update = searchResult.Updates[i];
                    // Uses the name of the first category whose Type is "UpdateClassification".
                    // When no such category exists the name is null.
                    var updateType = update.Categories.Cast<WUApiLib.ICategory>()
                        .FirstOrDefault(category => category.Type == "UpdateClassification")
                        ?.Name;

                    // BrowseOnly is read through dynamic, so it is resolved at run time on the COM
                    // object. If it cannot be resolved, the exception ends the whole search and
                    // the catch returns an empty result.
                    var windowsUpdate = new DeviceInfo_Update
                    {
                        Title = update.Title,
                        Description = update.Description,
                        UpdateType = updateType,
                        IsOptional = ((dynamic)update).BrowseOnly,
                        LastDeploymentChangeTime = update.LastDeploymentChangeTime
                    };

                    // A missing classification and any name not in the switch, matched
                    // case-sensitively, both land in the general Updates list.
                    if (string.IsNullOrEmpty(updateType))
                    {
                        result.Updates.Add(windowsUpdate);
                    }
                    else
                    {
                        switch (updateType)
                        {
                            case "Critical Updates":
                                result.CriticalUpdates.Add(windowsUpdate);
                                break;

                            case "Definition Updates":
                                result.DefinitionUpdates.Add(windowsUpdate);
                                break;

                            case "Drivers":
                                result.Drivers.Add(windowsUpdate);
                                break;

                            case "Feature Packs":
                                result.FeaturePacks.Add(windowsUpdate);
                                break;

                            case "Security Updates":
                                result.SecurityUpdates.Add(windowsUpdate);
                                break;

                            case "Service Packs":
                                result.ServicePacks.Add(windowsUpdate);
                                break;

                            case "Tools":
                                result.Tools.Add(windowsUpdate);
                                break;

                            case "Update Rollups":
                                result.UpdateRollups.Add(windowsUpdate);
                                break;

                            case "Updates":
                                result.Updates.Add(windowsUpdate);
                                break;

                            default:
                                result.Updates.Add(windowsUpdate);
                                break;
                        }
                    }
                }

                this.Log.Info("GetUpdatesInfo ended...");
                return result;
            }
            catch (Exception exc)
            {
                this.Log.Info("Get updates info...");
                this.Log.Error(exc, exc.Message);
                // Any failure returns empty lists, so the snapshot carries no pending updates
                // rather than a null.
                return new DeviceInfo_Updates();
            }
        }

        /// <summary>
        /// Gets external addresses from the agent API and caches them in device settings, falling
        /// back to the cached values when the call fails or returns null. The internal address
        /// comes from DNS resolution of the local host name. The outer catch keeps any external
        /// values already set.
        /// </summary>
        private DeviceInfo_Ip GetIpInfo()
        {
            var deviceInfoIp = new DeviceInfo_Ip();

            try
            {
                try
                {
                    // Calls the agent API's GetIp endpoint with the agent's access model.
                    var result = Singleton<SystemApiService>.Inst.GetFromApi<DeviceInfo_Ip>(
                        Singleton<SystemApiService>.Inst.GetAgentAccessModel(), "/api/v2/device/GetIp");

                    // A null API result is treated like a failure: the previously stored addresses
                    // are reported unchanged.
                    if (result == null)
                    {
                        this.Log.Error("GetIpInfo api result is null");
                        deviceInfoIp.ExternalIp = DeviceSettings.Inst[DeviceSettingKeys.ExternalIp];
                        deviceInfoIp.ExternalIpV6 = DeviceSettings.Inst[DeviceSettingKeys.ExternalIpV6];
                    }
                    else
                    {
                        this.Log.Info($"GetIpInfo api external log: {result.Log}");
                        // The chained assignment writes the setting and reports the same value. A
                        // null field from the API keeps the stored value, so a reply with only an
                        // IPv4 address updates that one and leaves the stored IPv6 value in place.
                        deviceInfoIp.ExternalIp = DeviceSettings.Inst[DeviceSettingKeys.ExternalIp] = result.ExternalIp ?? DeviceSettings.Inst[DeviceSettingKeys.ExternalIp];
                        deviceInfoIp.ExternalIpV6 = DeviceSettings.Inst[DeviceSettingKeys.ExternalIpV6] = result.ExternalIpV6 ?? DeviceSettings.Inst[DeviceSettingKeys.ExternalIpV6];
                    }
                }
                catch (Exception exc)
                {
                    // Any API exception only logs a warning and reports the stored addresses.
                    this.Log.Warn($"GetIpInfo api exception: {exc}");
                    deviceInfoIp.ExternalIp = DeviceSettings.Inst[DeviceSettingKeys.ExternalIp];
                    deviceInfoIp.ExternalIpV6 = DeviceSettings.Inst[DeviceSettingKeys.ExternalIpV6];
                }

                // When no network is available, DNS resolution is skipped and InternalIp stays
                // null.
                var netAvailable = NetworkInterface.GetIsNetworkAvailable();
                if (netAvailable)
                {
                    // Takes whichever IPv4 address appears first in the host entry, or null if
                    // there is none. IPv6 addresses are ignored for this field.
                    var internalIp = Dns.GetHostEntry(Dns.GetHostName())
                        .AddressList.FirstOrDefault(ip => ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)?.ToString();
                    deviceInfoIp.InternalIp = internalIp;
                }
            }
            catch (Exception exc)
            {
                this.Log.Error(exc, "GetIpInfo error");
            }

            return deviceInfoIp;
        }

        /// <summary>
        /// Returns the date of the most recent successful installation in update history. Returns
        /// null when history is empty, the query fails or it exceeds 30 seconds.
        /// </summary>
        private DateTime? GetDateOfLastWindowsUpdate()
        {
            DateTime? dateOfLastWindowsUpdate = null;
            try
            {
                this.Log.Info("Get date of last windows update started...");

                // WU Search APIs can hang indefinitely when Windows Update service is stuck or offline.
                // Run on a background thread with timeout to prevent blocking the entire device info orchestration.
                var wuTask = Task.Run(() =>
                {
                    // This searcher is created inside the task, so the COM calls run on the
                    // thread-pool thread rather than the caller's.
                    var searcher = new UpdateSession().CreateUpdateSearcher();
                    int count = searcher.GetTotalHistoryCount();
                    if (count == 0)
                    {
                        return (DateTime?)null;
                    }

                    // Queries the full history range, from index 0 for count entries, in one call.
                    var historyUpdates = searcher.QueryHistory(0, count);
                    DateTime? latestDate = null;
                    for (int i = 0; i < historyUpdates.Count; i++)
                    {
                        var update = historyUpdates[i];
                        // Only successful installations with a real date count. For example, a
                        // successful install on day 10, an uninstall on day 12 and a failed
                        // install on day 14 give day 10.
                        if (update.Operation == UpdateOperation.uoInstallation &&
                            update.ResultCode == OperationResultCode.orcSucceeded &&
                            update.Date > DateTime.MinValue)
                        {
                            if (!latestDate.HasValue || update.Date > latestDate.Value)
                            {
                                latestDate = update.Date;
                            }
                        }
                    }
                    return latestDate;
                });

                // On time-out the task is left running and its result is ignored. If the task
                // faulted, Wait throws and the catch below leaves the date null.
                if (wuTask.Wait(TimeSpan.FromSeconds(30)))
                {
                    dateOfLastWindowsUpdate = wuTask.Result;
                }
                else
                {
                    this.Log.Warn("GetDateOfLastWindowsUpdate: WU API timed out after 30s.");
                }

                this.Log.Info($"GetDateOfLastWindowsUpdate: {dateOfLastWindowsUpdate?.ToString("o") ?? "null"}");
            }
            catch (Exception exc)
            {
                this.Log.Error(exc, "Error on get date of last Windows Update");
            }
            finally
            {
                this.Log.Info("Get date of last windows update ended.");
            }

            // Null means the date is unknown. Populate still attaches it to the update data.
            return dateOfLastWindowsUpdate;
        }
        #endregion
    }
}
