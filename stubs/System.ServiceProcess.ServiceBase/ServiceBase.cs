// Stand-in for System.ServiceProcess.ServiceBase (the Windows Service Control Manager's host), with the members
// 020's scheduler service calls. Run starts the service in this process, as the SCM's start command would, and stops
// it when the process is asked to end (Ctrl+C, SIGTERM), as the SCM's stop command would.
using System.Runtime.InteropServices;
using System.Threading;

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
                service.OnStart(Array.Empty<string>());
                stopRequested.Wait();
                service.OnStop();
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
