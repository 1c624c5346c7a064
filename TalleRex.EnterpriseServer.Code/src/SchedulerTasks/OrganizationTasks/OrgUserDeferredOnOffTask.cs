/*
 * Turns an organization user on or off as a one-time scheduled job. It reads the account id, the
 * activate flag and JSON data from the top task, using 0, false and an empty string when a
 * parameter is absent. It first polls the running background tasks every 30 seconds for up to an
 * hour. It waits until no create-organization-user task for the same account is running, so both
 * jobs don't work on one account at once. For activation it deserializes the data and decrypts the
 * stored password. Then it calls ExecuteOrgUserDeferredOnOff, and it deletes the one-time schedule
 * in every case.
 */
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Scheduling.Models;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Cryptography;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.EnterpriseServer.Code.Tasks;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks.OrganizationTasks
{
    public class OrgUserDeferredOnOffTask : SchedulerTask
    {
        private readonly IOrganizationController _organizationController;
        private readonly ITaskManager _taskManager;
        private readonly ICryptoController _cryptoController;
        private readonly ITaskController _taskController;

        public OrgUserDeferredOnOffTask(IOrganizationController organizationController, ITaskManager taskManager, ICryptoController cryptoController, ITaskController taskController)
        {
            _organizationController = organizationController;
            _taskManager = taskManager;
            _cryptoController = cryptoController;
            _taskController = taskController;

        }

        public override async Task DoWorkAsync()
        {

            _taskManager.Write("Start OrgUserDeferredOnOffTask");

            // The context is captured before the try so the finally block can delete this same
            // schedule.
            BackgroundTask oneTimeExecutionContext = _taskManager.TopTask;
            try
            {
                int accountId = ScheduleTaskParametersHelper.GetIntParameter(oneTimeExecutionContext, "ACCOUNT_ID", _taskManager, 0);
                bool activate = ScheduleTaskParametersHelper.GetBoolParameter(oneTimeExecutionContext, "ACTIVATE", _taskManager, false);
                string dataJson = ScheduleTaskParametersHelper.GetStringParameter(oneTimeExecutionContext, "DATA", _taskManager, string.Empty);

                _taskManager.WriteParameter("accountId", accountId);
                _taskManager.WriteParameter("activate", activate);

                // Wait for any running CreateOrganizationUserTask to complete
                // This prevents race conditions when both tasks target the same account
                _taskManager.Write("Checking for running CreateOrganizationUserTask...");
                var maxWaitTime = TimeSpan.FromHours(1);
                var checkInterval = TimeSpan.FromSeconds(30);
                var startTime = DateTime.UtcNow;

                // With a 1-hour limit and a 30-second delay, the loop checks at most about 120
                // times before giving up.
                while (DateTime.UtcNow - startTime < maxWaitTime)
                {
                    var runningSchedule = _taskController.GetProcessTasks(Base.Tasks.BackgroundTaskStatus.Running)
                        .FirstOrDefault(t => 
                            t.TaskId == "SCHEDULE_TASK_CREATE_ORGANIZATION_USER" &&
                            t.Params.Any(p => p.Name == "ACCOUNT_ID" && 
                                (p.Value?.ToString() == accountId.ToString())));

                    if (runningSchedule == null)
                    {
                        _taskManager.Write("No running CreateOrganizationUserTask found, proceeding...");
                        break;
                    }

                    _taskManager.Write($"CreateOrganizationUserTask (ID: {runningSchedule.Id}) is still running, waiting {checkInterval.TotalSeconds}s...");
                    await Task.Delay(checkInterval);
                }

                // Reaching the time limit is only logged as a warning. The on/off step below still
                // runs, even if the create task is still busy.
                if (DateTime.UtcNow - startTime >= maxWaitTime)
                {
                    _taskManager.WriteWarning($"Timed out waiting for CreateOrganizationUserTask after {maxWaitTime.TotalMinutes} minutes");
                }

                _taskManager.Write($"dataJson length: {dataJson?.Length ?? 0}");
                _taskManager.Write($"dataJson empty: {string.IsNullOrWhiteSpace(dataJson)}");

                CreateUserTaskExecuteDataModel createUserTaskExecuteDataModel = null;
                
                // Deactivation, or activation with no data, passes a null model to the controller.
                if (activate && !string.IsNullOrWhiteSpace(dataJson))
                {
                    createUserTaskExecuteDataModel = JsonConvert.DeserializeObject<CreateUserTaskExecuteDataModel>(dataJson);
                    _taskManager.Write($"Data deserialized: {createUserTaskExecuteDataModel != null}");
                    if (createUserTaskExecuteDataModel != null)
                    {
                        _taskManager.Write($"Data.IsO365User: {createUserTaskExecuteDataModel.IsO365User}");
                        // Only the length of the password is logged, never its value.
                        _taskManager.Write($"Data.PasswordString length: {createUserTaskExecuteDataModel.PasswordString?.Length ?? 0}");
                        if (!string.IsNullOrEmpty(createUserTaskExecuteDataModel.PasswordString))
                        {
                            // The stored value is encrypted. It is replaced in place with the
                            // plain text just before the model goes to the controller.
                            createUserTaskExecuteDataModel.PasswordString = CryptoUtils.Decrypt(createUserTaskExecuteDataModel.PasswordString, _cryptoController);
                            _taskManager.Write("Password decrypted from schedule storage");
                        }
                    }
                }
                else
                {
                    _taskManager.Write("Skipping data deserialization - dataJson is empty or activate is false");
                }

                await _organizationController.ExecuteOrgUserDeferredOnOff(accountId, activate, createUserTaskExecuteDataModel);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Other failures are logged and not rethrown, so the finally block still ends the
                // job normally.
                _taskManager.WriteError(ex);
            }
            finally
            {
                // Runs after success, failure or cancellation, so a one-time schedule never stays
                // behind to run again.
                _taskManager.TryDeleteOneTimeSchedule(oneTimeExecutionContext);
                _taskManager.Write("End OrgUserDeferredOnOffTask");
            }
        }
    }
}
