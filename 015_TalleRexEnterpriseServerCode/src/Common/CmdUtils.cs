using System.Diagnostics;

namespace TalleRex.EnterpriseServer.Code.Common;

public class CmdUtils
{
    private const int DefaultAttemptCount = 30;
    private const int DefalutSleepInterval = 2000;

    private static IList<string>? result;
    private static readonly object syncRoot = new();

    public static IList<string> Execute(string cmd, string args)
    {
        lock (syncRoot)
        {
            result = [];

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

            proc.OutputDataReceived += OutputHandler;

            proc.Start();
            proc.BeginOutputReadLine();
            proc.WaitForExit();
            proc.Close();

            return result;
        }
    }

    private static void OutputHandler(object sendingProcess, DataReceivedEventArgs outLine)
    {
        if (outLine.Data != null)
        {
            result?.Add(outLine.Data);
        }
    }

    public static void DoSeveralAttempts(Action act, Action<Exception, int, int>? logError = null, int? attemptCount = null, int? sleepInterval = null, bool continueOnError = false)
    {
        attemptCount ??= DefaultAttemptCount;
        sleepInterval ??= DefalutSleepInterval;
        for (int i = 1; i <= attemptCount; ++i)
        {
            try
            {
                if (i > 1)
                {
                    Thread.Sleep(sleepInterval.Value);
                }

                act.Invoke();
                break;
            }
            catch (Exception ex)
            {
                if (i >= attemptCount && !continueOnError)
                {
                    throw;
                }

                logError?.Invoke(ex, i, attemptCount.Value);
            }
        }
    }
}
