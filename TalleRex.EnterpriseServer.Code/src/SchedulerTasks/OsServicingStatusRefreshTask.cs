/*
 * Asks the Windows agent service to refresh the OS servicing status of all devices and logs the
 * four counts from the returned summary. Errors other than cancellation are logged, and the start
 * and end lines carry the runtime type name.
 */
using System;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Services;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    public class OsServicingStatusRefreshTask : Base.Scheduling.SchedulerTask
    {
        private readonly ITaskManager _taskManager;
        private readonly Defer<IWindowsAgentService> _windowsAgentService;

        public OsServicingStatusRefreshTask(
            ITaskManager taskManager,
            Defer<IWindowsAgentService> windowsAgentService)
        {
            _taskManager = taskManager;
            _windowsAgentService = windowsAgentService;
        }

        public override async Task DoWorkAsync()
        {
            _taskManager.Write("Start " + GetType().Name);

            try
            {
                // A single synchronous call; nothing in this method is awaited except the already
                // completed task at the end.
                var summary = _windowsAgentService.Value.RefreshOsServicingStatusForAllDevices();

                _taskManager.WriteParameter("Devices evaluated", summary.Evaluated);
                _taskManager.WriteParameter("Skipped (no OS info)", summary.SkippedNoOsInfo);
                _taskManager.WriteParameter("Changed to serviced", summary.ChangedToServiced);
                _taskManager.WriteParameter("Changed to end of servicing", summary.ChangedToEndOfServicing);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }

            _taskManager.Write("End " + GetType().Name);

            // Task.CompletedTask is already finished, so this await returns at once and the method
            // completes synchronously.
            await Task.CompletedTask;
        }
    }
}
