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

        /// <summary>True under the .NET Framework 4.0 itself, which lacks the 4.5 types (ReflectionContext) that Web API 2 needs.</summary>
        public static bool IsNet40 => IsNetFX && Type.GetType("System.Reflection.ReflectionContext", false) == null;

        public static TalleRex.Base.OS.Contracts.IOperatingSystem OS => TalleRex.Base.OS.Runtime.OS;
    }
}
