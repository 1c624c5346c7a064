// The Windows version that the Hyper-V providers' IsInstalled compare
// (Runtime.OS.WindowsVersion), read from the registry of the machine the server agent runs on.
using Microsoft.Win32;
using TalleRex.Base.OS.Contracts;

namespace TalleRex.Providers.Virtualization.HyperV
{
    public enum WindowsVersions
    {
        Unknown, Windows2012R2, Windows2012R2Core, Windows2016, Windows2016Core, Windows2019, Windows2022
    }

    public static class WindowsVersionExtensions
    {
        extension(IOperatingSystem os)
        {
            /// <summary>The server version by its build number; Unknown off Windows and for any other build.</summary>
            public WindowsVersions WindowsVersion => GetWindowsVersion(
                TalleRex.Core.Runtime.IsWindows ? ReadCurrentVersion("CurrentBuildNumber") : null,
                TalleRex.Core.Runtime.IsWindows ? ReadCurrentVersion("InstallationType") : null);
        }

        internal static WindowsVersions GetWindowsVersion(string build, string installationType)
        {
            var core = installationType == "Server Core";
            switch (build)
            {
                case "9600": return core ? WindowsVersions.Windows2012R2Core : WindowsVersions.Windows2012R2;
                case "14393": return core ? WindowsVersions.Windows2016Core : WindowsVersions.Windows2016;
                case "17763": return WindowsVersions.Windows2019;
                case "20348": return WindowsVersions.Windows2022;
            }
            return WindowsVersions.Unknown;
        }

        private static string ReadCurrentVersion(string name)
        {
            using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
                return key?.GetValue(name) as string;
        }
    }
}

namespace TalleRex.Providers.Common
{
    /// <summary>The retry helper under the name HyperVSCVMM calls it by (TalleRex.Providers.Base holds it in Base.Common).</summary>
    internal static class Utils
    {
        public static void RepeatingRunAttempts(int maxAttempts, int delayBetweenAttemptsInMs, System.Action action)
        {
            TalleRex.Providers.Base.Common.Utils.RepeatingRunAttempts(maxAttempts, delayBetweenAttemptsInMs, action);
        }
    }
}
