using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using TalleRex.Desktop.Agent.Common.Configuration;
using TalleRex.Desktop.Agent.Common.Services;
using static TalleRex.Desktop.Agent.Common.Service.Services.ProcessStarter;

namespace TalleRex.Desktop.Agent.Common.Service.Services
{
    /// <summary>
    /// Runs the user-session program (TalleRex.Desktop.Agent.Communication.exe, beside the service)
    /// with a command and optional content. On Windows it starts in the active user's session
    /// with that user's token; elsewhere it starts as the current user.
    /// </summary>
    public class SystemProcessService : Singleton<SystemProcessService>
    {
        private SystemProcessService()
        {
        }

        public static string CommunicationExePath => Path.Combine(
            Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? string.Empty,
            ProjectNames.CommunicationName + ".exe");

        /// <summary>
        /// Waits for the program to end. The content is passed as the second argument, with double
        /// quotes escaped as &amp;quot;.
        /// </summary>
        public void InvokeInUserScope(string command, string content = null, bool limitedTokenPermissions = false)
        {
            string arguments = command + (content != null ? " \"" + content.Replace("\"", "&quot;") + "\"" : string.Empty);
            Log.Info($"InvokeInUserScope: {command} (limited token: {limitedTokenPermissions})");

            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                using (var process = Process.Start(new ProcessStartInfo(CommunicationExePath, arguments) { UseShellExecute = false }))
                    process?.WaitForExit();
                return;
            }

            int sessionId = (int)WTSGetActiveConsoleSessionId();
            if (!WTSQueryUserToken(sessionId, out IntPtr token))
            {
                Log.Warn($"InvokeInUserScope: no user token for session {sessionId} (error {Marshal.GetLastWin32Error()}).");
                return;
            }

            IntPtr environment = IntPtr.Zero;
            try
            {
                CreateEnvironmentBlock(out environment, token, false);
                var startupInfo = new STARTUPINFO { cb = Marshal.SizeOf(typeof(STARTUPINFO)), lpDesktop = @"winsta0\default" };
                if (!CreateProcessAsUser(token, null, "\"" + CommunicationExePath + "\" " + arguments, IntPtr.Zero, IntPtr.Zero, false,
                    CREATE_NO_WINDOW | CREATE_UNICODE_ENVIRONMENT, environment, Path.GetDirectoryName(CommunicationExePath), ref startupInfo, out PROCESS_INFORMATION processInfo))
                {
                    Log.Error($"InvokeInUserScope: CreateProcessAsUser failed (error {Marshal.GetLastWin32Error()}).");
                    return;
                }
                WaitForSingleObject(processInfo.hProcess, 0xFFFFFFFF);
                CloseHandle(processInfo.hThread);
                CloseHandle(processInfo.hProcess);
            }
            finally
            {
                if (environment != IntPtr.Zero)
                    DestroyEnvironmentBlock(environment);
                CloseHandle(token);
            }
        }
    
        /// <summary>
        /// Uninstalls every program whose uninstall entry (both registry views) has a display name
        /// that starts with the application name and, when given, contains the suffix. MSI
        /// products are removed quietly through msiexec; others through their quiet uninstall
        /// command.
        /// </summary>
        public void Uninstall(string application, string suffix = null)
        {
            foreach (var path in new[] { ProjectConfiguration.UninstallAppX32RegistryPath, ProjectConfiguration.UninstallAppX64RegistryPath })
            {
                using (var root = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(path, false))
                {
                    if (root == null)
                        continue;
                    foreach (var name in root.GetSubKeyNames())
                    {
                        using (var entry = root.OpenSubKey(name, false))
                        {
                            var displayName = entry?.GetValue("DisplayName") as string;
                            if (displayName == null || !displayName.StartsWith(application, StringComparison.OrdinalIgnoreCase)
                                || (suffix != null && displayName.IndexOf(suffix, StringComparison.OrdinalIgnoreCase) < 0))
                                continue;

                            Log.Info($"Uninstall: {displayName}");
                            if (Guid.TryParse(name, out _))
                            {
                                Singleton<ProcessService>.Inst.StartSilentProcess("msiexec", $"/x {name} /qn /norestart", null);
                                continue;
                            }
                            var command = (entry.GetValue("QuietUninstallString") ?? entry.GetValue("UninstallString")) as string;
                            if (string.IsNullOrEmpty(command))
                                continue;
                            Singleton<ProcessService>.Inst.StartSilentProcess("cmd", "/C \"" + command + "\"", null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs a PowerShell script file hidden, bypassing the execution policy, and waits for it.
        /// </summary>
        public void RunPowershellScrypt(string scriptPath)
        {
            Singleton<ProcessService>.Inst.StartSilentProcess("powershell.exe",
                $"-NoProfile -ExecutionPolicy Bypass -File \"{scriptPath}\"", Path.GetDirectoryName(scriptPath), true);
        }
    }
}
