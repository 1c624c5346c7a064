/*
 * Reads a JSON payload from the task's DATA parameter, turns it into a user-creation request and
 * hands it to the organization controller. If that throws, the task loads the Exchange account
 * named by ACCOUNT_ID, marks it as failed to create and saves it, then logs the error. Start and
 * end messages bracket the run in the task log, including when an error occurs.
 */
using System;
using TalleRex.CoreEnterpriseServer.Base.Scheduling.Models;
using Newtonsoft.Json;
using TalleRex.CoreEnterpriseServer;
using TalleRex.EnterpriseServer.Extensions;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;

namespace TalleRex.EnterpriseServer
{
    public class CreateOrganizationUserTask : SchedulerTask
    {
        private readonly Lazy<IOrganizationController> _organizationController;
        private readonly Lazy<IExchangeServerController> _exchangeServerController;
        private readonly Lazy<ITaskManager> _taskManager;

        public CreateOrganizationUserTask(Lazy<IOrganizationController> organizationController,
            Lazy<IExchangeServerController> exchangeServerController, Lazy<ITaskManager> taskManager)
        {
            _organizationController = organizationController;
            _exchangeServerController = exchangeServerController;
            _taskManager = taskManager;
        }

        public override void DoWork()
        {
            _taskManager.Value.Write("Start CreateOrganizationUserTask");

            BackgroundTask topTask = _taskManager.Value.TopTask;
            try
            {
                // Passes the top task's item name to the log helper before any work starts.
                LogExtension.SetItemName(topTask.ItemName, _taskManager);

                // When DATA is absent, the empty string passed as the default is returned.
                var executeData = ScheduleTaskParametersHelper.GetStringParameter(topTask, "DATA", _taskManager, string.Empty);

                // An empty or whitespace payload leaves this default-constructed model in place,
                // so CreateUserTaskExecute still runs with no fields filled from JSON.
                var data = new CreateUserTaskExecuteDataModel();
                if (!string.IsNullOrWhiteSpace(executeData))
                {
                    data = JsonConvert.DeserializeObject<CreateUserTaskExecuteDataModel>(executeData);
                }

                _organizationController.Value.CreateUserTaskExecute(data);

            }
            catch (Exception exception)
            {
                // Falls back to 0, and marks no account, when ACCOUNT_ID is absent. If this lookup
                // or update throws, the original exception is never written to the task log.
                int accountId = ScheduleTaskParametersHelper.GetIntParameter(topTask, "ACCOUNT_ID", _taskManager, 0);
                // Only a positive id is looked up, so the default of 0 skips the account update
                // entirely.
                if (accountId > 0)
                {
                    // The account is loaded, its status is set to CreationFailed and it is saved
                    // back, so the failure shows on the account itself and not only in the task
                    // log.
                    ExchangeAccount account = _exchangeServerController.Value.GetAccount(0, accountId, true);
                    account.AccountStatus = ExchangeAccountStatus.CreationFailed;
                    _organizationController.Value.UpdateAccount(account);
                }
                _taskManager.Value.WriteError(exception);
            }
            finally
            {
                _taskManager.Value.Write("End CreateOrganizationUserTask");
            }
        }
    }
}
