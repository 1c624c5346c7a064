// What the Unix OS provider's WSL and Cygwin variants (TalleRex.Core.Unix) ask of the local
// Windows system through TalleRex.Core.Runtime.OS.
using System;
using System.IO;
using Microsoft.Win32;

namespace TalleRex.Core
{
    public interface ILocalWindowsOperatingSystem : TalleRex.Base.OS.Contracts.ILocalWindowsOperatingSystem
    {
        /// <summary>True when the Windows Subsystem for Linux is installed (System32\wsl.exe).</summary>
        bool HasWSL { get; }

        /// <summary>True when Cygwin is installed (its setup's root folder in the registry holds bin\bash.exe).</summary>
        bool HasCygwin { get; }
    }

    public class LocalWindowsOperatingSystem : TalleRex.Base.OS.LocalWindowsOperatingSystem, ILocalWindowsOperatingSystem
    {
        public bool HasWSL => File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "wsl.exe"));

        public bool HasCygwin
        {
            get
            {
                using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Cygwin\setup"))
                {
                    var root = key?.GetValue("rootdir") as string;
                    return !string.IsNullOrEmpty(root) && File.Exists(Path.Combine(root, "bin", "bash.exe"));
                }
            }
        }
    }
}
