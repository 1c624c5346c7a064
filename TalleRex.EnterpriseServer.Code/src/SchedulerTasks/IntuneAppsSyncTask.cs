/*
 * Runs a scheduled Intune app sync by reading an optional organization item id from the top task's
 * parameters, logging it, and passing it to the Microsoft Online Services controller, where null
 * means no specific organization. Exceptions other than cancellation are logged instead of
 * rethrown, and the one-time schedule of the top task is attempted to be deleted after any
 * outcome.
 */
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    /// <summary>
    /// Scheduler task for syncing Intune apps.
    /// </summary>
    public class IntuneAppsSyncTask : SchedulerTask
    {
        public const string ScheduleTaskId = "SCHEDULE_TASK_INTUNE_APPS_SYNC";
        public const string OrgItemIdParam = "ORG_ITEM_ID";

        private readonly ITaskManager _taskManager;

        private readonly Defer<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;

        public IntuneAppsSyncTask(
            Defer<IMicrosoftOnlineServicesController> microsoftOnlineServicesController,
            ITaskManager taskManager)
        {
            _taskManager = taskManager;
            _microsoftOnlineServicesController = microsoftOnlineServicesController;
        }

        public override async Task DoWorkAsync()
        {
            _taskManager.Write("IntuneAppsSyncTask started...");

            var topTask = _taskManager.TopTask;

            try
            {
                // Parse optional org id
                var orgIdRaw = topTask.GetParamValue(OrgItemIdParam)?.ToString();
                // The parse result is ignored, so a missing, empty or non-numeric value such as
                // "abc" leaves orgId at 0.
                int.TryParse(orgIdRaw, out var orgId);

                _taskManager.WriteParameter(OrgItemIdParam, orgId);

                // Resolved inside the try, so an exception while obtaining the controller is
                // logged like a sync failure.
                var controller = _microsoftOnlineServicesController.Value;

                // Treat 0 as "no org"
                int? orgItemId = orgId != 0 ? orgId : (int?)null;

                await controller.SyncIntuneAppsTask(orgItemId, false);
            }
            catch (OperationCanceledException)
            {
                // Keep cancellation semantics.
                throw;
            }
            catch (Exception ex)
            {
                // Swallowed after logging, so the task itself ends normally.
                _taskManager.WriteError(ex);
            }
            finally
            {
                _taskManager.TryDeleteOneTimeSchedule(topTask);
            }
        }
    }
}
