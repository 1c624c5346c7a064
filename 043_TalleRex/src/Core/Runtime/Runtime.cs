using System;
using System.Runtime.InteropServices;

namespace TalleRex.Core
{
    /// <summary>
    /// What the process runs on. The operating system object is the one TalleRex.Base.OS.Runtime
    /// keeps.
    /// </summary>
    public static class Runtime
    {
        public static bool IsWindows => RuntimeInformation.IsOSPlatform(OSPlatform.Windows);

        /// <summary>True under the Mono runtime, which declares the type Mono.Runtime.</summary>
        public static bool IsMono => Type.GetType("Mono.Runtime") != null;

        /// <summary>True under the .NET Framework (Mono included), false under .NET (Core).</summary>
        public static bool IsNetFX => RuntimeInformation.FrameworkDescription.StartsWith(".NET Framework") || IsMono;

        public static bool IsNet => !IsNetFX;

        public static TalleRex.Base.OS.Contracts.IOperatingSystem OS => TalleRex.Base.OS.Runtime.OS;
    }
}
