/*
 * Fixed registry locations, file names, local service endpoints and a message size cap, shared as
 * compile-time constants.
 */
namespace TalleRex.Desktop.Agent.Common.Configuration
{
    public static class ProjectConfiguration
    {
        public const string DeviceSettingsRegistryPath = @"SOFTWARE\TalleRex\DeviceSettings";
        public const string LegacyRegistryPath = @"SYSTEM\CurrentControlSet\Services\WebClient\Parameters";
        /// <summary>
        /// A regular string, not verbatim, so each four-backslash run yields two backslash
        /// characters in the value, unlike the paths above.
        /// </summary>
        public const string AutomaticallyDetectSettingsRegistryPath = "Software\\\\Microsoft\\\\Windows\\\\CurrentVersion\\\\Internet Settings\\\\Connections";
        public const string UninstallAppX32RegistryPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
        public const string UninstallAppX64RegistryPath = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall";
        public const string AutomaticallyDetectSettingsRegistryKey = "DefaultConnectionSettings";
        public const string RemoteAppsConfigFile = "RemoteAppsConfig.wcx";
        public const string ApplicatrionsUpdateFileName = "SyteraUpdate.ps1";
        /// <summary>
        /// Both endpoints are local only: HTTP on port 1050 and a named pipe, both using the
        /// TalleRexDesktopAgent path.
        /// </summary>
        public const string ServiceHostUrl = @"http://localhost:1050/TalleRexDesktopAgent";
        public const string ServiceHostPipeUrl = @"net.pipe://localhost/TalleRexDesktopAgent";
        /// <summary>
        /// 1024 * 1024 * 10 = 10,485,760 bytes.
        /// </summary>
        public const int MaxMessageSize = 1024 * 1024 * 10; //10mb
    }
}
