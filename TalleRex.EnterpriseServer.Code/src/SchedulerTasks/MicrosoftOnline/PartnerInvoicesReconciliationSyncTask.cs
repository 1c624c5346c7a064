/*
 * Runs a partner invoice reconciliation sync as a scheduled task, over a look-back window taken
 * from the DAYS_BEFORE parameter. The controller does the actual work. This class only parses the
 * parameter and logs start, end and the value used. Any non-cancellation error is logged rather
 * than rethrown.
 */
using System;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks.MicrosoftOnline
{
    public class PartnerInvoicesReconciliationSyncTask : SchedulerTask
    {
        private readonly ITaskManager _taskManager;
        private readonly IMicrosoftOnlineServicesController _microsoftOnlineServicesController;

        public PartnerInvoicesReconciliationSyncTask(ITaskManager taskManager,
            IMicrosoftOnlineServicesController microsoftOnlineServicesController)
        {
            _taskManager = taskManager;
            _microsoftOnlineServicesController = microsoftOnlineServicesController;
        }

        public override async Task DoWorkAsync()
        {
            await Task.CompletedTask;
            _taskManager.Write("Start PartnerInvoicesReconciliationSyncTask");
            try
            {
                // A missing parameter falls back to 90. A non-numeric value makes int.Parse throw,
                // which the catch below logs, and the sync is skipped.
                var daysBefore = int.Parse(_taskManager.TopTask.GetParamValue("DAYS_BEFORE")?.ToString() ?? "90");
                _taskManager.WriteParameter("daysBefore", daysBefore);

                _microsoftOnlineServicesController.PartnerInvoicesItemsReconSync(daysBefore);
            }
            catch (OperationCanceledException)
            {
                // Cancellation propagates to the scheduler; all other exceptions end the task
                // quietly after logging.
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }

            _taskManager.Write("End PartnerInvoicesReconciliationSyncTask");
        }
    }
}
