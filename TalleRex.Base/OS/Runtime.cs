using System;
using System.Runtime.InteropServices;
using TalleRex.Base.OS.Contracts;

namespace TalleRex.Base.OS
{
    /// <summary>
    /// The operating system the process runs on.
    /// </summary>
    public static class Runtime
    {
        private static readonly Lazy<IOperatingSystem> os = new Lazy<IOperatingSystem>(() =>
            RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? new LocalWindowsOperatingSystem() : new LocalOperatingSystem());

        public static IOperatingSystem OS => os.Value;

        public static string NetCoreVersion => RuntimeInformation.FrameworkDescription;
    }
}
