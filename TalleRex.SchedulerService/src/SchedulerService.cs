/*
 * Runs the Scheduler as a Windows service on a timer. On start it waits up to a minute for another
 * process with the same name to exit, killing it if it is still running. It then restarts run
 * tasks and calls Process every 5 seconds. A monitor on _isRunning lets only one Scheduler.Start
 * run at a time; ticks that overlap are skipped. On stop the timer is disposed with a wait of at
 * most 2 seconds before all tasks are stopped.
 */
using TalleRex.EnterpriseServer.Code.Scheduling;
using System;
using System.Diagnostics;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;

namespace TalleRex.SchedulerService
{
    class SchedulerService : ServiceBase
    {

        private readonly Scheduler _scheduler;
        private Timer _timer;
        private readonly object _isRunning = new object();

        public SchedulerService(Scheduler scheduler)
        {
            
            _scheduler = scheduler;
        }

        protected override void OnStart(String[] args)
        {
            // Going first means tasks are not restarted while a previous process is still running.
            KillRunningSchedulerProcess(TimeSpan.FromMinutes(1));
            _scheduler.RestartAllRunTasks();
            // The first tick comes after 5000 ms, then one every 5000 ms.
            _timer = new Timer(Process, null, 5000, 5000);
            base.OnStart(args);
        }

        private void KillRunningSchedulerProcess(TimeSpan timeout)
        {
            var curProcess = System.Diagnostics.Process.GetCurrentProcess();

            Func<System.Diagnostics.Process> getProcess = () => System.Diagnostics.Process.GetProcessesByName(curProcess.ProcessName).FirstOrDefault(x => x.Id != curProcess.Id);

            try
            {
                // A zero timeout skips waiting and kills at once. Otherwise the other process is
                // polled every 5 s. For example, with a 1-minute timeout and the process exiting
                // at 12 s, the loop ends at the 15 s poll, WaitAll returns true and nothing is
                // killed. If the process is still alive at 60 s, WaitAll returns false and the
                // process is killed.
                if (timeout == TimeSpan.Zero || !Task.WaitAll(new[] { Task.Run(async () =>
                {
                    while (getProcess() != null)
                    {
                        await Task.Delay(5000);
                    }
                })}, timeout))
                {
                    getProcess()?.Kill();
                }
            }
            catch (Exception e)
            {
                // Lookup or kill failures are logged and startup continues.
                LogException(e);
            }
        }

        protected override void OnStop()
        {
            using (ManualResetEvent mre = new ManualResetEvent(false))
            {
                // Dispose(WaitHandle) signals mre once pending callbacks finish. Tasks are stopped
                // after at most 2 s either way.
                _timer.Dispose(mre);
                mre.WaitOne(TimeSpan.FromSeconds(2));
                _scheduler.StopAllTasks();
                base.OnStop();
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
        }

        protected void Process(Object callback)
        {
            // TryEnter does not block, so a tick that arrives while the previous one is still
            // running is dropped rather than queued.
            if (!Monitor.TryEnter(_isRunning))
            {
                return;
            }

            try
            {
                _scheduler.Start();
            }
            catch (Exception e)
            {
                // Catching here keeps an exception from escaping the timer callback.
                LogException(e);
            }
            finally
            {
                // Being in finally, the lock is released even when Start throws.
                Monitor.Exit(_isRunning);
            }
        }


        public static void LogException(Exception ex)
        {
            // With the null-conditional operators, a null exception still yields a message with
            // empty parts. The inner exception comes first.
            string message = $"Scheduler unhandled error. {ex?.InnerException?.Message}. {ex?.InnerException?.StackTrace}. {ex?.Message}. {ex?.StackTrace}.";
            try
            {
                using (EventLog eLog = new EventLog("TalleRex"))
                {
                    eLog.Source = "TalleRex";
                    eLog.WriteEntry(message, EventLogEntryType.Error);
                }
            }
            // Where the event log cannot be written (off Windows there is none), the entry goes to the console.
            catch { Console.WriteLine($"{EventLogEntryType.Error}: {message}"); }
        }
    }
}
