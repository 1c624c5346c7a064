/*
 * Reads a create-user request from the task's DATA parameter and passes it to
 * OrganizationController.CreateUserTaskExecute. In the catch path, the account suspension runs
 * before the exception is logged. The finally block writes the end marker on every path.
 */
using System;
using TalleRex.EnterpriseServer.Base.Scheduling.Models;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.EnterpriseServer.Extensions;

namespace TalleRex.EnterpriseServer
{
    /// <summary>
    /// Creates an organization user from the JSON in DATA. On any failure the account given by ACCOUNT_ID, if set, is suspended.
    /// </summary>
    public class CreateOrganizationUserTask : SchedulerTask
    {
        public override void DoWork()
        {
            TaskManager.Write("Start CreateOrganizationUserTask");

            var task = TaskManager.TopTask;
            try
            {
                // The task's item name is handed to LogExtension before any other work runs.
                LogExtension.SetItemName(task.ItemName);

                var jsonData = task.GetStringParameter("DATA", string.Empty);
                
                var schedulerData = new CreateUserTaskExecuteDataModel();
                // A missing or blank DATA value passes a default-constructed model to the
                // controller, not null.
                if (!string.IsNullOrWhiteSpace(jsonData))
                {
                    schedulerData = Newtonsoft.Json.JsonConvert.DeserializeObject<CreateUserTaskExecuteDataModel>(jsonData);
                }
                
                OrganizationController.CreateUserTaskExecute(schedulerData);
            }
            catch (Exception ex)
            {
                // ACCOUNT_ID is read only on failure. Its default of 0 means no account is
                // suspended.
                var accountId = task.GetIntParameter("ACCOUNT_ID", 0);

                if (accountId > 0)
                {
                    var account = ExchangeServerController.GetAccount(0, accountId, true);
                    account.AccountStatus = ExchangeAccountStatus.Suspended;
                    OrganizationController.UpdateAccount(account);
                }

                TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.Write("End CreateOrganizationUserTask");
            }
        }
    }
}
