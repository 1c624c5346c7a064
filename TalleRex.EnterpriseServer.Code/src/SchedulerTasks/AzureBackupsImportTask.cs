/*
 * Reads an optional organization id and an application secret from the current task's parameters
 * and passes them to SyncBackups on the Microsoft Online services controller. Any error other than
 * cancellation is logged, and cancellation is rethrown.
 */
using System;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    public class AzureBackupsImportTask : SchedulerTask
    {
        public const string ScheduleTaskId = "SCHEDULE_TASK_AZURE_BACKUPS_IMPORT";
        /// <summary>
        /// Names of the task parameters this task reads.
        /// </summary>
        private static readonly string ORG_ID = "ORG_ID";
        private static readonly string APP_SECRET = "APP_SECRET";

        private readonly Defer<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;
        private readonly ITaskManager _taskManager;

        public AzureBackupsImportTask(Defer<IMicrosoftOnlineServicesController> microsoftOnlineServicesController,
            ITaskManager taskManager)
        {
            _taskManager = taskManager;
            _microsoftOnlineServicesController = microsoftOnlineServicesController;
        }

        public override async Task DoWorkAsync()
        {
            try
            {
                _taskManager.Write("AzureBackupsImportTask started...");
                var topTask = _taskManager.TopTask;
                // A missing or empty ORG_ID yields null rather than an id. A non-numeric value
                // makes int.Parse throw, and the catch below logs it.
                var orgId = string.IsNullOrEmpty(topTask.GetParamValue(ORG_ID)?.ToString())
                    ? null as int?
                    : int.Parse(topTask.GetParamValue(ORG_ID).ToString());
                // The secret is passed as null when the parameter is missing.
                var secret = topTask.GetParamValue(APP_SECRET)?.ToString();
                await _microsoftOnlineServicesController.Value.SyncBackups(orgId, secret);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }
        }
    }
}
