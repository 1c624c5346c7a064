/*
 * Runs an external program with its standard output captured line by line, and retries an action a
 * set number of times with a pause between tries. Execute blocks until the process exits and
 * returns what it printed. DoSeveralAttempts either rethrows the last failure or, when
 * continueOnError is set, ends quietly after logging it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace TalleRex.EnterpriseServer.Code.Common
{
    /// <summary>
    /// Runs external commands and retries actions. Each call to Execute collects its output in a
    /// list of its own.
    /// </summary>
    public class CmdUtils
    {
        private const int DefaultAttemptCount = 30;
        private const int DefalutSleepInterval = 2000;

        public static IList<string> Execute(string cmd, string args)
        {
            var lines = new List<string>();
            var startInfo = new ProcessStartInfo(cmd, args)
            {
                WindowStyle = ProcessWindowStyle.Hidden,
                RedirectStandardOutput = true,
                UseShellExecute = false,
                CreateNoWindow = true
            };

            var process = new Process();
            // Output arrives on another thread through this event, so each add locks the list. The
            // event also fires with null Data when the stream closes, so the list can end with a
            // null entry.
            process.OutputDataReceived += (sendingProcess, outLine) => { lock (lines) { lines.Add(outLine.Data); } };
            process.StartInfo = startInfo;
            process.Start();
            process.BeginOutputReadLine();

            // The parameterless wait also waits for the asynchronous output handler to finish, so
            // the list is complete when it is returned.
            process.WaitForExit();
            process.Close();

            return lines;
        }

        public static void DoSeveralAttempts(Action act, Action<Exception, int, int> logError = null, int? attemptCount = null, int? sleepInterval = null, bool continueOnError = false)
        {
            if (!attemptCount.HasValue)
            {
                attemptCount = DefaultAttemptCount;
            }
            if (!sleepInterval.HasValue)
            {
                sleepInterval = DefalutSleepInterval;
            }

            // With the defaults this makes up to 30 tries with 29 pauses of 2000 ms, about 58
            // seconds of waiting. An attemptCount of zero or less never runs act.
            for (var i = 1; i <= attemptCount; i++)
            {
                try
                {
                    if (i > 1)
                    {
                        Thread.Sleep(sleepInterval.Value); // sleep standard
                    }
                    act();
                    break;
                }
                catch (Exception exception)
                {
                    // Only the final attempt can rethrow. Earlier failures, and a final one under
                    // continueOnError, go to logError if given and the loop moves on.
                    if (i >= attemptCount && !continueOnError)
                    {
                        throw;
                    }

                    if (logError != null)
                    {
                        logError(exception, i, attemptCount.Value);
                    }
                }
            }
        }
    }
}
