using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using TalleRex.Desktop.Agent.Common.Helpers;

namespace TalleRex.Desktop.Agent.Common.Services
{
    /// <summary>
    /// Starts processes for the agent; StartProcess runs through ProcessHelper and returns the
    /// standard output when it is redirected.
    /// </summary>
    public class ProcessService : Singleton<ProcessService>
    {
        private ProcessService()
        {
        }

        /// <summary>
        /// The running processes of the program, named as Process.GetProcessesByName takes it; off Windows also
        /// those Mono runs, which carry the runtime's name (the program is the .exe in their command line).
        /// </summary>
        public Process[] GetProcessesByName(string name)
        {
            var processes = Process.GetProcessesByName(name);
            if (Environment.OSVersion.Platform == PlatformID.Win32NT || !Directory.Exists("/proc"))
                return processes;
            return processes.Concat(Directory.GetDirectories("/proc").Select(Path.GetFileName).Where(pid => pid.All(char.IsDigit))
                .Where(pid => IsMonoRunning($"/proc/{pid}/cmdline", name + ".exe"))
                .Select(pid => Process.GetProcessById(int.Parse(pid)))).ToArray();
        }

        private static bool IsMonoRunning(string cmdlineFile, string program)
        {
            try
            {
                var args = File.ReadAllText(cmdlineFile).Split('\0');
                return Path.GetFileName(args[0]).StartsWith("mono") && args.Any(arg => Path.GetFileName(arg) == program);
            }
            catch (IOException)
            {
                return false;
            }
        }

        public string StartProcess(string fileName, string arguments, ProcessWindowStyle windowStyle,
            bool createNoWindow, bool useShellExecute, bool redirectStandardOutput)
        {
            return ProcessHelper.StartProcess(fileName, arguments, windowStyle, createNoWindow, useShellExecute, redirectStandardOutput);
        }

        /// <summary>
        /// Runs the program hidden in the given working folder and waits for it to end; returns its
        /// exit code. With throwOnFailure a non-zero exit code throws.
        /// </summary>
        public int StartSilentProcess(string fileName, string arguments, string workingDirectory, bool throwOnFailure = false)
        {
            Log.Info($"Start silent process: {fileName} {arguments}");
            var startInfo = new ProcessStartInfo(fileName, arguments)
            {
                WorkingDirectory = workingDirectory,
                WindowStyle = ProcessWindowStyle.Hidden,
                CreateNoWindow = true,
                UseShellExecute = false
            };
            using (var process = Process.Start(startInfo))
            {
                process.WaitForExit();
                if (throwOnFailure && process.ExitCode != 0)
                    throw new System.InvalidOperationException($"{fileName} exited with code {process.ExitCode}");
                return process.ExitCode;
            }
        }
    }
}
