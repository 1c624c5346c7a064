/*
 * Runs one Azure Defender synchronisation as a scheduled job. It reads two boolean switches from
 * the current background task's parameters, logs them, and passes them to the Microsoft Online
 * Services controller, which does the actual sync. Cancellation is rethrown. Any other exception
 * is written to the task log and not propagated, so a failed sync does not fail the run.
 */
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using System;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    public class AzureDefenderSyncTask : SchedulerTask
    {
        public const string ScheduleTaskId = "SCHEDULE_TASK_AZURE_DEFENDER_SYNC";

        /// <summary>
        /// Both keys must hold a value whose string form bool.Parse accepts, such as "True" or
        /// "false". Any other text throws a FormatException, which the general catch logs, and no
        /// sync is attempted.
        /// </summary>
        public const string SYNC_MASTER_DATA = "SYNC_MASTER_DATA";
        public const string SYNC_LINKS = "SYNC_LINKS";

        private readonly ITaskManager _taskManager;
        private readonly Defer<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;

        public AzureDefenderSyncTask(
            Defer<IMicrosoftOnlineServicesController> microsoftOnlineServicesController,
            ITaskManager taskManager)
        {
            _taskManager = taskManager;
            _microsoftOnlineServicesController = microsoftOnlineServicesController;
        }

        public override async Task DoWorkAsync()
        {

            // Awaiting an already completed task continues synchronously, so everything below runs
            // on the caller's thread as plain blocking calls.
            await Task.CompletedTask;
            
            try
            {
                _taskManager.Write("AzureDefenderSyncTask started...");

                var bgTask = _taskManager.TopTask;
                // GetParamValue returns an object, so it is turned back into text and parsed. A
                // stored value of "True" becomes true.
                var syncMasterData = bool.Parse(bgTask.GetParamValue(SYNC_MASTER_DATA).ToString());
                var syncLinks = bool.Parse(bgTask.GetParamValue(SYNC_LINKS).ToString());

                _taskManager.WriteParameter("syncMasterData", syncMasterData);
                _taskManager.WriteParameter("syncLinks", syncLinks);

                // The call is synchronous, and any exception it raises ends up in the catch blocks
                // below.
                _microsoftOnlineServicesController.Value.SyncAzureDefender(syncMasterData, syncLinks);
            }
            catch (OperationCanceledException)
            {
                // Rethrowing lets cancellation escape to the caller instead of being logged as an
                // ordinary error.
                throw;
            }

            catch (Exception ex)
            {
                // Swallowing the exception here means the task finishes normally from the
                // scheduler's point of view.
                _taskManager.WriteError(ex);
            }
        }
    }
}
