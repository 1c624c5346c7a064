/*
 * Runs an external command and collects its standard output lines, and retries an action a set
 * number of times with a pause before each retry.
 */
using System.Diagnostics;

namespace TalleRex.EnterpriseServer.Code.Common;

public class CmdUtils
{
    private const int DefaultAttemptCount = 30;
    private const int DefalutSleepInterval = 2000;

    public static IList<string> Execute(string cmd, string args)
    {
        // Each run collects into its own list, so runs on different threads do not share output.
        var result = new List<string>();

        var startInfo = new ProcessStartInfo(cmd, args)
        {
            WindowStyle = ProcessWindowStyle.Hidden,
            RedirectStandardOutput = true,
            UseShellExecute = false,
            CreateNoWindow = true
        };

        var proc = new Process()
        {
            StartInfo = startInfo
        };

        // The output event gives a null Data when the stream ends, so only real lines are kept.
        proc.OutputDataReceived += (_, outLine) =>
        {
            if (outLine.Data != null)
            {
                result.Add(outLine.Data);
            }
        };

        proc.Start();
        proc.BeginOutputReadLine();
        // WaitForExit without a timeout also waits for the asynchronous output to drain, so the
        // list is complete once it returns.
        proc.WaitForExit();
        proc.Close();

        return result;
    }

    public static void DoSeveralAttempts(Action act, Action<Exception, int, int>? logError = null, int? attemptCount = null, int? sleepInterval = null, bool continueOnError = false)
    {
        attemptCount ??= DefaultAttemptCount;
        sleepInterval ??= DefalutSleepInterval;
        for (int i = 1; i <= attemptCount; ++i)
        {
            try
            {
                // With attemptCount 3, attempt 1 runs at once, and attempts 2 and 3 each follow a
                // sleep.
                if (i > 1)
                {
                    Thread.Sleep(sleepInterval.Value);
                }

                act.Invoke();
                break;
            }
            catch (Exception ex)
            {
                // A final failure is rethrown without calling logError. With continueOnError it is
                // logged instead, and the method returns normally.
                if (i >= attemptCount && !continueOnError)
                {
                    throw;
                }

                logError?.Invoke(ex, i, attemptCount.Value);
            }
        }
    }
}
