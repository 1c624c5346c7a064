using System;
using Microsoft.Win32;
using TalleRex.Desktop.Agent.Common.Configuration;

namespace TalleRex.Desktop.Agent.Common.Services
{
    /// <summary>
    /// Registry reads and writes under HKLM and HKCU. With x64 set, HKLM is opened in its 64-bit
    /// view whatever the bitness of this process. A read of a missing key or value gives null; a
    /// delete of a missing value does nothing.
    /// </summary>
    public class RegistryService : Singleton<RegistryService>
    {
        private RegistryService()
        {
        }

        private static RegistryKey Hklm(bool x64) =>
            RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, x64 ? RegistryView.Registry64 : RegistryView.Default);

        public object GetHklmKey(string path, string key, bool x64 = false)
        {
            using (var root = Hklm(x64))
            using (var subKey = root.OpenSubKey(path))
                return subKey?.GetValue(key);
        }

        public object GetHklmKeyX64(string path, string key)
        {
            return GetHklmKey(path, key, true);
        }

        public object GetHkcuKey(string path, string key)
        {
            using (var subKey = Registry.CurrentUser.OpenSubKey(path))
                return subKey?.GetValue(key);
        }

        public void SetHklmKey(string path, string key, object value, RegistryValueKind kind = RegistryValueKind.Unknown)
        {
            SetHklmKey(path, key, value, false, kind);
        }

        public void SetHklmKey(string path, string key, object value, bool x64, RegistryValueKind kind = RegistryValueKind.Unknown)
        {
            using (var root = Hklm(x64))
            using (var subKey = root.CreateSubKey(path))
                SetValue(subKey, key, value, kind);
        }

        public void SetHkcuKey(string path, string key, object value, RegistryValueKind kind = RegistryValueKind.Unknown)
        {
            using (var subKey = Registry.CurrentUser.CreateSubKey(path))
                SetValue(subKey, key, value, kind);
        }

        /// <summary>
        /// Unknown stands for the kind the value's type implies, which SetValue without a kind
        /// picks; Mono's registry refuses Unknown as a kind.
        /// </summary>
        private static void SetValue(RegistryKey subKey, string key, object value, RegistryValueKind kind)
        {
            if (kind == RegistryValueKind.Unknown)
                subKey.SetValue(key, value);
            else
                subKey.SetValue(key, value, kind);
        }

        public void DeleteHklmKey(string path, string key, bool x64 = false)
        {
            using (var root = Hklm(x64))
            using (var subKey = root.OpenSubKey(path, true))
                subKey?.DeleteValue(key, false);
        }

        public void DeleteHkcuKey(string path, string key)
        {
            using (var subKey = Registry.CurrentUser.OpenSubKey(path, true))
                subKey?.DeleteValue(key, false);
        }

        public bool IsSoftwareInstalled(string displayNamePart, string versionPart)
        {
            return IsSoftwareInstalled(displayNamePart, versionPart, out _);
        }

        /// <summary>
        /// Looks through both uninstall lists for an application whose display name contains
        /// displayNamePart (and versionPart, when given), and gives its DisplayVersion.
        /// </summary>
        public bool IsSoftwareInstalled(string displayNamePart, string versionPart, out string version)
        {
            version = null;
            foreach (var listPath in new[] { ProjectConfiguration.UninstallAppX32RegistryPath, ProjectConfiguration.UninstallAppX64RegistryPath })
            {
                using (var root = Hklm(true))
                using (var list = root.OpenSubKey(listPath))
                {
                    if (list == null)
                        continue;
                    foreach (var name in list.GetSubKeyNames())
                    {
                        using (var app = list.OpenSubKey(name))
                        {
                            var displayName = app?.GetValue("DisplayName") as string;
                            if (displayName == null || displayName.IndexOf(displayNamePart, StringComparison.OrdinalIgnoreCase) < 0)
                                continue;
                            if (!string.IsNullOrEmpty(versionPart) && displayName.IndexOf(versionPart, StringComparison.OrdinalIgnoreCase) < 0)
                                continue;
                            version = app.GetValue("DisplayVersion") as string;
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }
}
