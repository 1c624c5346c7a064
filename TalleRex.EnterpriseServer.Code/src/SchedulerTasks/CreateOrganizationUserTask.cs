/*
 * Creates an organization user from a JSON payload in the DATA parameter. The payload is
 * deserialized into CreateUserTaskExecuteDataModel, with a default-constructed model used when
 * DATA is blank. Its fields are logged one by one, then a full JSON dump is logged with the
 * password masked. The organization controller's CreateUserTaskExecute is then awaited with the
 * real password back in place. On any non-cancellation failure the error is logged and the account
 * named by ACCOUNT_ID, if one is found, is saved with Error status. The one-time schedule is
 * deleted in every case.
 */
using System;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Scheduling.Models;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Common.Extensions;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.EnterpriseServer.Code.Tasks;
using Newtonsoft.Json;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    public class CreateOrganizationUserTask : SchedulerTask
    {
        private readonly Defer<IExchangeServerController> _exchangeServerController;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly ITaskManager _taskManager;

        #region Constructors

        public CreateOrganizationUserTask(Defer<IOrganizationController> organizationController, Defer<IExchangeServerController> exchangeServerController, ITaskManager taskManager)
        {
            _organizationController = organizationController;
            _exchangeServerController = exchangeServerController;
            _taskManager = taskManager;
        }

        #endregion

        public override async Task DoWorkAsync()
        {
            // Returns at once; the only await that can actually suspend is the
            // CreateUserTaskExecute call.
            await Task.CompletedTask;
            _taskManager.Write("Start CreateOrganizationUserTask");

            BackgroundTask topTask = _taskManager.TopTask;

            try
            {
                LogExtension.SetItemName(topTask.ItemName, _taskManager);

                string serializedData = ScheduleTaskParametersHelper.GetStringParameter(topTask, "DATA", _taskManager, string.Empty);
                // A blank DATA keeps this default model, so the controller is still called, with
                // its default values.
                CreateUserTaskExecuteDataModel data = new CreateUserTaskExecuteDataModel();

                if (!string.IsNullOrWhiteSpace(serializedData))
                {
                    // Malformed JSON makes DeserializeObject throw, which goes to the general
                    // catch and the error-status handling.
                    data = JsonConvert.DeserializeObject<CreateUserTaskExecuteDataModel>(serializedData);
                }

                _taskManager.WriteParameter("AccountId", data.AccountId);
                _taskManager.WriteParameter("FirstName", data.FirstName);
                _taskManager.WriteParameter("LastName", data.LastName);
                _taskManager.WriteParameter("AccountName", data.AccountName);
                _taskManager.WriteParameter("DisplayName", data.DisplayName);
                _taskManager.WriteParameter("Initials", data.Initials);
                _taskManager.WriteParameter("PrimaryEmailAddress", data.PrimaryEmailAddress);
                _taskManager.WriteParameter("IsExchangeOnlineAvailable", data.IsExchangeOnlineAvailable);
                _taskManager.WriteParameter("IsExchangeOnlineUser", data.IsExchangeOnlineUser);
                _taskManager.WriteParameter("IsO365User", data.IsO365User);
                _taskManager.WriteParameter("IsO365UserMailbox", data.IsO365UserMailbox);
                _taskManager.WriteParameter("IsMailboxUser", data.IsMailboxUser);
                _taskManager.WriteParameter("EnableEmailSecurity", data.EnableEmailSecurity);
                _taskManager.WriteParameter("AdditionalEmails", data.AdditionalEmails);
                _taskManager.WriteParameter("IntuneOrgApps", data.IntuneOrgApps);


                // mask the password from the logs
                string tempPassword = data.PasswordString;
                data.PasswordString = "********";

                // The dump includes every serialized property, so the password is swapped out
                // beforehand.
                _taskManager.WriteParameter("allData", JsonConvert.SerializeObject(data, Formatting.Indented));

                // Restored before the call; without this the controller would receive the mask
                // instead of the password.
                data.PasswordString = tempPassword;
                await _organizationController.Value.CreateUserTaskExecute(data);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);

                // Account id comes from the ACCOUNT_ID parameter, not the payload, so this works
                // even when DATA failed to parse. 0 is passed as the helper's last argument.
                int accountId = ScheduleTaskParametersHelper.GetIntParameter(topTask, "ACCOUNT_ID", _taskManager, 0);
                ExchangeAccount account = accountId > 0 ? _exchangeServerController.Value.GetAccount(0, accountId) : null;
                if (account != null)
                {
                    // The status change is persisted by UpdateAccount. If either call throws here,
                    // that exception leaves the method after the finally block runs.
                    account.AccountStatus = ExchangeAccountStatus.Error;
                    _organizationController.Value.UpdateAccount(account);
                }
            }
            finally
            {
                _taskManager.TryDeleteOneTimeSchedule(topTask);
                _taskManager.Write("End CreateOrganizationUserTask");
            }
        }
    }
}
