using System;
using System.Diagnostics;
using System.IO;
using TalleRex.Desktop.Agent.Common.Exceptions.Helpers;
using TalleRex.Desktop.Agent.Common.Services;

namespace TalleRex.Desktop.Agent.Common.Helpers
{
    /// <summary>
    /// Wraps process launching and logs each start; only the verb-less overload translates failures
    /// into ProcessHelperException.
    /// </summary>
    public static class ProcessHelper
    {
        public static string StartProcess(string fileName, string arguments, ProcessWindowStyle windowStyle,
            bool createNoWindow, bool useShellExecute, bool redirectStandardOutput)
        {
            // An empty verb leaves ProcessStartInfo.Verb unset, so the process starts with the
            // default action.
            return StartProcess(fileName, "", arguments, windowStyle, createNoWindow, useShellExecute, redirectStandardOutput);
        }

        private static string StartProcess(string fileName, string verb, string arguments, ProcessWindowStyle windowStyle,
            bool createNoWindow, bool useShellExecute, bool redirectStandardOutput)
        {
            try
            {
                var output = string.Empty;

                var startInfo = new ProcessStartInfo
                {
                    Arguments = arguments,
                    WindowStyle = windowStyle,
                    CreateNoWindow = createNoWindow,
                    FileName = fileName,
                    UseShellExecute = useShellExecute,
                    RedirectStandardOutput = redirectStandardOutput
                };

                if (!string.IsNullOrEmpty(verb))
                {
                    startInfo.Verb = verb;
                }

                Log.For(typeof(ProcessHelper)).Info(
                    $"Start process with parameters: Arguments: {startInfo.Arguments}, WindowsStyle: {startInfo.WindowStyle}, CreateNoWindow: {startInfo.CreateNoWindow}, FileName: {startInfo.FileName}, UseShellExecute: {startInfo.UseShellExecute}, RedirectStandardOutput: {startInfo.RedirectStandardOutput}");

                // Output is captured only when redirected; without redirection the method returns
                // null rather than an empty string, so callers must handle both.
                if (redirectStandardOutput)
                {
                    using (var proc = Process.Start(startInfo))
                    {
                        if (proc != null)
                        {
                            // ReadToEnd blocks until the child closes its standard output, so this
                            // call waits for the process to finish writing.
                            using (StreamReader reader = proc.StandardOutput)
                            {
                                string result = reader.ReadToEnd();
                                // Process.Start can return null when shell execution reuses an
                                // existing process; the result is then an empty string.
                                output = output + result;
                            }
                        }
                    }

                    Log.For(typeof(ProcessHelper)).Info($"Output result {output}");
                    return output;
                }
                else
                {
                    Log.For(typeof(ProcessHelper)).Info($"Redirect Standard Output is empty.");
                    return null;
                }
            }
            catch (Exception e)
            {
                Log.For(typeof (ProcessHelper)).Error(e.Message, e);
                throw new ProcessHelperException(e.Message, e);
            }
        }

        /// <summary>
        /// Unlike the other overloads, this one neither logs nor wraps exceptions; failures from
        /// Process.Start reach the caller unchanged.
        /// </summary>
        public static void StartProcess(string fileName, string arguments, ProcessWindowStyle windowStyle, string verb, bool useShellExecute)
        {
            Process.Start(new ProcessStartInfo
                {
                    FileName = fileName,
                    Verb = verb,
                    Arguments = arguments,
                    UseShellExecute = useShellExecute,
                    WindowStyle = windowStyle
                });
        }

        /// <summary>
        /// Every process named explorer is ended before a new shell is started, so the desktop and
        /// taskbar disappear briefly.
        /// </summary>
        public static void RestartExplorerProcess()
        {
            // A failure to kill any one process stops the loop, but the restart below still runs
            // because the exception is logged and swallowed.
            try
            {
                var processlist = Process.GetProcessesByName("explorer");
                foreach (var process in processlist)
                {
                    process.Kill();
                }
            }
            catch (Exception ex)
            {
                Log.For(typeof(ProcessHelper)).Error(ex.Message, ex);
            }

            // The shell is relaunched through cmd's start command with the runas verb, which may
            // show an elevation prompt.
            StartProcess("cmd.exe", "/C start explorer.exe", ProcessWindowStyle.Hidden, "runas", true);
        }
    }
}
