using TalleRex.Desktop.Agent.Common.Configuration;
using System;
using System.Diagnostics;
using System.Linq;
using System.Management;
using Microsoft.Win32;
using TalleRex.Desktop.Agent.Common.Service.Model;
using TalleRex.Desktop.Agent.Common.Services;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;

namespace TalleRex.Desktop.Agent.Common.Service.Services
{
    /// <summary>
    /// The machine itself: its name, kind, uptime, join state, and restarting or renaming it.
    /// </summary>
    public class WindowsService : Singleton<WindowsService>
    {
        private WindowsService()
        {
        }

        public string DeviceName => Environment.MachineName;

        /// <summary>
        /// Windows Server editions are servers; everything else is a workstation.
        /// </summary>
        public DeviceType DeviceType =>
            WindowsVersionInfo != null && WindowsVersionInfo.ProductType != WindowsVersionInfoProductTypeEnum.WorkStation
                ? DeviceType.Server
                : DeviceType.Workstation;

        /// <summary>
        /// From WMI Win32_OperatingSystem; null where WMI is not available.
        /// </summary>
        public WindowsVersionInfo WindowsVersionInfo
        {
            get
            {
                try
                {
                    using (var searcher = new ManagementObjectSearcher("SELECT Caption, Version, ProductType FROM Win32_OperatingSystem"))
                    {
                        var os = searcher.Get().Cast<ManagementObject>().FirstOrDefault();
                        if (os == null)
                            return null;
                        return new WindowsVersionInfo
                        {
                            Caption = os["Caption"]?.ToString(),
                            Version = os["Version"]?.ToString(),
                            ProductType = (WindowsVersionInfoProductTypeEnum)Convert.ToInt32(os["ProductType"])
                        };
                    }
                }
                catch (Exception e)
                {
                    Log.Warn(e, "WindowsVersionInfo is not available.");
                    return null;
                }
            }
        }

        /// <summary>
        /// Windows waits for a restart: component servicing or Windows Update asked for one, or
        /// files are queued to be replaced at the next start.
        /// </summary>
        public bool RebootPending =>
            KeyExists(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Component Based Servicing\RebootPending")
            || KeyExists(@"SOFTWARE\Microsoft\Windows\CurrentVersion\WindowsUpdate\Auto Update\RebootRequired")
            || RegistryService.Inst.GetHklmKey(@"SYSTEM\CurrentControlSet\Control\Session Manager", "PendingFileRenameOperations", true) != null;

        /// <summary>
        /// An update is being installed: the Windows Modules Installer worker is running.
        /// </summary>
        public bool IsUpdateInProgress => Process.GetProcessesByName("TiWorker").Length > 0;

        private static bool KeyExists(string path)
        {
            using (var root = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            using (var key = root.OpenSubKey(path))
                return key != null;
        }

        public TimeSpan GetUpTime()
        {
            return TimeSpan.FromMilliseconds(Environment.TickCount & int.MaxValue);
        }

        /// <summary>
        /// Reads the join state that dsregcmd /status reports.
        /// </summary>
        public AzureAdInfo GetAzureAdInfo()
        {
            var output = ProcessService.Inst.StartProcess("dsregcmd", "/status", ProcessWindowStyle.Hidden, true, false, true);
            if (string.IsNullOrEmpty(output))
                return null;

            string Value(string name) => output.Split('\n')
                .Select(l => l.Split(new[] { ':' }, 2))
                .Where(p => p.Length == 2 && p[0].Trim().Equals(name, StringComparison.OrdinalIgnoreCase))
                .Select(p => p[1].Trim())
                .FirstOrDefault();

            return new AzureAdInfo
            {
                AzureAdJoined = "YES".Equals(Value("AzureAdJoined"), StringComparison.OrdinalIgnoreCase),
                DomainJoined = "YES".Equals(Value("DomainJoined"), StringComparison.OrdinalIgnoreCase),
                AzureAdId = Guid.TryParse(Value("DeviceId"), out Guid id) ? id : (Guid?)null,
                TenantId = Value("TenantId"),
                WamDefaultSet = Value("WamDefaultSet")
            };
        }

        /// <summary>
        /// Restarts the machine after 5 seconds, closing applications.
        /// </summary>
        public void RebootSystem()
        {
            Log.Info("Rebooting system...");
            ProcessService.Inst.StartProcess("cmd", @"/C shutdown -f -r -t 5", ProcessWindowStyle.Hidden, true, false, true);
        }

        /// <summary>
        /// Renames the computer (effective after a restart); true when the name was changed.
        /// </summary>
        /// <summary>
        /// The SMBIOS UUID of the machine (Win32_ComputerSystemProduct), or null when WMI has none.
        /// </summary>
        public Guid? GetHardwareUuid()
        {
            using (var searcher = new ManagementObjectSearcher("SELECT UUID FROM Win32_ComputerSystemProduct"))
            {
                foreach (ManagementObject product in searcher.Get())
                    return Guid.TryParse(product["UUID"]?.ToString(), out Guid uuid) ? uuid : (Guid?)null;
            }
            return null;
        }

        /// <summary>
        /// Downloads and installs the updates Windows Update offers; true when all succeeded.
        /// </summary>
        public bool InstallUpdates()
        {
            var result = WindowsUpdateService.Inst.InstallUpdates(WindowsUpdateService.Inst.DownloadUpdates());
            Log.Info($"InstallUpdates: success {result?.OverallSuccess}, reboot required {result?.RebootRequired}");
            return result?.OverallSuccess == true;
        }

        /// <summary>
        /// Uninstalls the agent itself (its MSI product, found by the service's display name), as
        /// the portal's delete-device command asks.
        /// </summary>
        public void ForceRemoveApplication()
        {
            Log.Info("Removing the agent application...");
            Singleton<SystemProcessService>.Inst.Uninstall(ProjectNames.TalleRexWindowsServiceDisplayName);
        }

        public bool SetMachineName(string name)
        {
            if (string.IsNullOrEmpty(name) || string.Equals(name, DeviceName, StringComparison.OrdinalIgnoreCase))
                return false;

            using (var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_ComputerSystem"))
            {
                foreach (ManagementObject computer in searcher.Get())
                {
                    var args = computer.GetMethodParameters("Rename");
                    args["Name"] = name;
                    var result = computer.InvokeMethod("Rename", args, null);
                    var code = Convert.ToUInt32(result?["ReturnValue"]);
                    Log.Info($"Rename computer to {name}: {code}");
                    return code == 0;
                }
            }
            return false;
        }
    }
}
