using System;
using System.Runtime.InteropServices;

namespace TalleRex.Core
{
    /// <summary>
    /// What the process runs on.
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

        private static readonly Lazy<TalleRex.Base.OS.Contracts.IOperatingSystem> os = new Lazy<TalleRex.Base.OS.Contracts.IOperatingSystem>(() =>
            IsWindows ? new LocalWindowsOperatingSystem() : UnixProvider() ?? TalleRex.Base.OS.Runtime.OS);

        /// <summary>
        /// The local system: on Windows, with what the Unix providers' WSL and Cygwin variants ask of it; elsewhere the
        /// Unix OS provider (TalleRex.Core.Unix) when the process holds it, as TalleRex.Core.Web's RemoteServer.TraceRoute asks of it, else
        /// TalleRex.Base's.
        /// </summary>
        public static TalleRex.Base.OS.Contracts.IOperatingSystem OS => os.Value;

        private static TalleRex.Base.OS.Contracts.IOperatingSystem UnixProvider()
        {
            var type = Type.GetType("TalleRex.Providers.OS.Unix, TalleRex.Core.Unix", false);
            return type == null ? null : Activator.CreateInstance(type) as TalleRex.Base.OS.Contracts.IOperatingSystem;
        }
    }
}
