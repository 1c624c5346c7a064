using System.Diagnostics;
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
