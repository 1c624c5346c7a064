/*
 * Runs work in the background, bounded by one process-wide limit on how many jobs run at once.
 * Each call captures a copy of the current user and queues a thread-pool job. The job optionally
 * waits, takes a semaphore slot, opens its own DI scope, and sets up the task manager and security
 * context before resolving the service and running the action. The first call reads the limit from
 * system settings.
 */
using TalleRex.EnterpriseServer.Code.Common;
using System;
using System.Threading;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Code.Tasks;
using Microsoft.Extensions.DependencyInjection;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Code.System;
using EventLog = System.Diagnostics.EventLog;
using System.Diagnostics;

namespace TalleRex.EnterpriseServer.Code.Background
{
    public class BackgroundController : IBackgroundController
    {
        /// <summary>
        /// Static, so it is shared by every instance; volatile for the double-checked creation
        /// below. Created once, so later settings changes do not resize it.
        /// </summary>
        private static volatile SemaphoreSlim concurrencyLimiter;
        private static readonly Lock initLock = new Lock();
        private SecurityContext securityContext;
        private IServiceScopeFactory scopeFactory;
        private ISystemController systemController;

        public BackgroundController(
            SecurityContext securityContext,
            IServiceScopeFactory scopeFactory,
            ISystemController systemController)
        {
            this.securityContext = securityContext;
            this.scopeFactory = scopeFactory;
            this.systemController = systemController;
        }

        /// <summary>
        /// Any failure while writing to the event log is swallowed so logging cannot throw from a
        /// worker thread.
        /// </summary>
        private static void LogException(Exception ex)
        {
            try
            {
                using (EventLog log = new EventLog("TalleRex"))
                {
                    log.Source = "TalleRex";
                    log.WriteEntry($"BackgroundController unhandled error. {ex?.InnerException?.Message}. {ex?.InnerException?.StackTrace}. {ex?.Message}. {ex?.StackTrace}.", EventLogEntryType.Error);
                }
            }
            catch
            {
                //skip logging errors
            }
        }

        private void ExecuteWithScope<T>(Func<T, Task> action, TimeSpan delay = default)
        {
            InitializeConcurrencyLimiter();

            // Copied on the caller's thread before queueing, so the job works from a copy taken at
            // call time.
            EnterpriseServerPrincipal currentUser = securityContext.User.DeepClone();
            SemaphoreSlim localLimiter = concurrencyLimiter;

            // The async lambda is void-returning, so no caller observes its outcome; the catch
            // below must handle every exception.
            ThreadPool.QueueUserWorkItem(async _ =>
            {
                // The delay comes before the wait, so delayed jobs hold no slot while sleeping.
                if (delay > TimeSpan.Zero)
                {
                    await Task.Delay(delay);
                }

                await localLimiter.WaitAsync();
                try
                {
                    using var scope = scopeFactory.CreateScope();

                    var taskManager = scope.ServiceProvider.GetRequiredService<ITaskManager>();
                    // T is resolved only after these are initialized, so a service that reads them
                    // when constructed sees the background user.
                    taskManager.InitAsyncLocalGuid(true);
                    var securityCtx = scope.ServiceProvider.GetRequiredService<SecurityContext>();
                    securityCtx.Initialize(null, null, currentUser, true, null);
                    var scopedService = scope.ServiceProvider.GetRequiredService<T>();
                    await action(scopedService);
                }
                catch (Exception ex)
                {
                    LogException(ex);
                }
                finally
                {
                    // Released in finally so a failing job still frees its slot.
                    localLimiter.Release();
                }
            });
        }

        public void Start<T>(Action<T> action)
        {
            ExecuteWithScope<T>(service =>
            {
                action(service);
                return Task.CompletedTask;
            });
        }

        public void StartAsync<T>(Func<T, Task> action)
        {
            ExecuteWithScope<T>(action);
        }

        public void StartAsync<T>(Func<T, Task> action, TimeSpan delay)
        {
            ExecuteWithScope<T>(action, delay);
        }

        /// <summary>
        /// Double-checked locking: the outer check skips the lock once the semaphore exists. A
        /// missing settings group gives 20, a missing key or a value of 0 or below gives 20, and 8
        /// allows 8 concurrent jobs.
        /// </summary>
        private void InitializeConcurrencyLimiter()
        {
            if (concurrencyLimiter != null)
                return;

            using (initLock.EnterScope())
            {
                if (concurrencyLimiter != null)
                    return;

                var settings = systemController.GetSystemSettings("MultithreadingSettings");
                int threadsNumber = settings?.GetInt("MaxThreadsNumber", 0) ?? 20;
                if (threadsNumber <= 0)
                    threadsNumber = 20;
                concurrencyLimiter = new SemaphoreSlim(threadsNumber, threadsNumber);
            }
        }
    }
}
