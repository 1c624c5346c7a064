/*
 * Delays an action on a one-shot timer under a lock. Debounce restarts the delay on every call, so
 * only the last action runs once the calls stop. Throttle also replaces any pending action, but
 * shortens the delay by the time since the last run, so runs are spaced at least one interval
 * apart.
 */
namespace TalleRex.EnterpriseServer.Code.Common;

public class DebounceDispatcher
{
    private readonly object _lock = new object();
    private DateTime lastThrottled { get; set; } = DateTime.UtcNow.AddYears(-1);

    private Timer? timer;

    public void Debounce(int interval, Action action)
    {
        lock (_lock)
        {
            timer?.Dispose();
            timer = null;

            timer = new(s =>
            {
                lock (_lock)
                {
                    if (timer is null)
                    {
                        return;
                    }

                    timer?.Dispose();
                    timer = null;
                    action();
                }
            });

            timer.Change(interval, -1);
        }
    }

    public void Throttle(int interval, Action action)
    {
        lock (this)
        {
            timer?.Dispose();
            timer = null;

            // For example, with 300000 ms: lastThrottled starts a year back, so the first call
            // fires at once, and a call made one minute after that run waits 240000 ms.
            interval -= (int)DateTime.UtcNow.Subtract(lastThrottled).TotalMilliseconds;

            timer = new(s =>
            {
                lock (this)
                {
                    if (timer is null)
                    {
                        return;
                    }

                    timer?.Dispose();
                    timer = null;
                    lastThrottled = DateTime.UtcNow;
                    action();
                }
            });

            timer.Change(Math.Max(interval, 0), -1);
        }
    }
}
