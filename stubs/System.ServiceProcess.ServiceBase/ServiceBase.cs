// Stand-in for System.ServiceProcess.ServiceBase (the Windows Service Control Manager's host), with the members
// TalleRex.SchedulerService's scheduler service calls. Run starts the service in this process, as the SCM's start command would, and stops
// it when the process is asked to end (Ctrl+C, SIGTERM), as the SCM's stop command would, also while it is starting.
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace System.ServiceProcess
{
    public class ServiceBase : IDisposable
    {
        public string ServiceName { get; set; }

        protected virtual void OnStart(string[] args)
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnPause()
        {
        }

        /// <summary>
        /// Starts the service and blocks until the process is asked to end; then stops it.
        /// </summary>
        public static void Run(ServiceBase service)
        {
            using var stopRequested = new ManualResetEventSlim(false);
            ConsoleCancelEventHandler onCancel = (_, e) => { e.Cancel = true; stopRequested.Set(); };
            Console.CancelKeyPress += onCancel;
            using var onTerm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, context => { context.Cancel = true; stopRequested.Set(); });
            try
            {
                // The service's state changes, which the SCM writes to the event log, go to the console. OnStart runs
                // beside the wait, so a stop asked for while the service is still starting ends the process at once
                // (OnStop is for a started service); a failed start ends Run with its exception.
                var name = service.ServiceName ?? service.GetType().Name;
                Console.WriteLine($"{name}: starting");
                var start = Task.Run(() => service.OnStart(Array.Empty<string>()));
                start.ContinueWith(t => Console.WriteLine($"{name}: running"), TaskContinuationOptions.OnlyOnRanToCompletion);
                start.ContinueWith(_ => stopRequested.Set(), TaskContinuationOptions.OnlyOnFaulted);
                stopRequested.Wait();
                if (!start.IsCompleted)
                {
                    Console.WriteLine($"{name}: stopped while starting");
                    return;
                }
                start.GetAwaiter().GetResult();
                service.OnStop();
                Console.WriteLine($"{name}: stopped");
            }
            finally
            {
                Console.CancelKeyPress -= onCancel;
            }
        }

        public void Dispose()
        {
        }
    }
}
