using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;

namespace TalleRex.Desktop.Agent.Common.Service.Services
{
    /// <summary>
    /// Installs the password filter DLL that lets the agent sync AD password changes: the DLL
    /// (shipped beside the service) is copied to System32 and named in LSA's "Notification
    /// Packages"; LSA loads it after the next restart.
    /// </summary>
    public class PasswordFilterService : Singleton<PasswordFilterService>
    {
        private const string FilterName = "TalleRexPasswordFilter";
        private const string LsaPath = @"SYSTEM\CurrentControlSet\Control\Lsa";
        private const string NotificationPackages = "Notification Packages";

        private PasswordFilterService()
        {
        }

        private static string[] Packages()
        {
            using (var key = Registry.LocalMachine.OpenSubKey(LsaPath, false))
                return key?.GetValue(NotificationPackages) as string[] ?? new string[0];
        }

        private static void SetPackages(string[] packages)
        {
            using (var key = Registry.LocalMachine.OpenSubKey(LsaPath, true))
                key.SetValue(NotificationPackages, packages, RegistryValueKind.MultiString);
        }

        public bool IsPasswodFilterDllInstalled()
        {
            return Packages().Contains(FilterName, StringComparer.OrdinalIgnoreCase);
        }

        public void InstallPasswodFilterDll()
        {
            var source = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? string.Empty, FilterName + ".dll");
            File.Copy(source, Path.Combine(Environment.SystemDirectory, FilterName + ".dll"), true);
            SetPackages(Packages().Concat(new[] { FilterName }).ToArray());
            Log.Info("Password filter installed; active after restart.");
        }

        public void UninstallPasswodFilterDll()
        {
            SetPackages(Packages().Where(p => !p.Equals(FilterName, StringComparison.OrdinalIgnoreCase)).ToArray());
            Log.Info("Password filter removed from LSA; the DLL is unloaded after restart.");
        }
    }
}
