using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using Newtonsoft.Json;
using UsersLogInfoLetter = TalleRex.EnterpriseServer.Base.MailTemplate.Models.UsersLogInfoLetter;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    /// <summary>
    /// One-time task that Office365SyncController.RunSyncUsersWithO365Task schedules: applies the O365 sync status
    /// (SYNC_STATUS) to the accounts of ACCOUNT_IDS_SERIALIZED in ITEM_ID's organization, clears the organization's
    /// pending flag, mails the per-user outcome to INITIATOR_EMAIL, then deletes its own schedule.
    /// </summary>
    public class SyncUsersWithO365Task : SchedulerTask
    {
        public const string ScheduleTaskId = "SCHEDULE_TASK_SYNC_USERS_WITH_O365";
        public const string ItemIDParameter = "ITEM_ID";
        public const string AccountIdsSerializedParameter = "ACCOUNT_IDS_SERIALIZED";
        public const string SyncStatusParameter = "SYNC_STATUS";
        public const string InitiatorEmailParameter = "INITIATOR_EMAIL";

        private readonly IDataProvider _dataProvider;
        private readonly Defer<IMailHelper> _mailHelper;
        private readonly Defer<IOffice365SyncController> _office365SyncController;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IPackageController> _packageController;
        private readonly SecurityContext _securityContext;
        private readonly ITaskManager _taskManager;
        private readonly Defer<IUserController> _userController;

        public SyncUsersWithO365Task(SecurityContext securityContext, Defer<IOrganizationController> organizationController,
            Defer<IPackageController> packageController, Defer<IUserController> userController, ITaskManager taskManager,
            Defer<IMailHelper> mailHelper, IDataProvider dataProvider, Defer<IOffice365SyncController> office365SyncController)
        {
            _securityContext = securityContext;
            _organizationController = organizationController;
            _packageController = packageController;
            _userController = userController;
            _taskManager = taskManager;
            _mailHelper = mailHelper;
            _dataProvider = dataProvider;
            _office365SyncController = office365SyncController;
        }

        public override async Task DoWorkAsync()
        {
            await Task.CompletedTask;

            // Declared outside the try so the finally block can use them: after an early failure
            // they stay at item 0, no customer and no results.
            UserInfo customer = null;
            int itemId = 0;
            string initiatorEmail = "";
            List<Tuple<string, string>> syncResult = [];
            try
            {
                _taskManager.Write("Start SyncUsersWithO365Task");
                BackgroundTask topTask = _taskManager.TopTask;
                itemId = int.Parse(topTask.GetParamValue(ItemIDParameter).ToString());
                string accountIdsSerialized = topTask.GetParamValue(AccountIdsSerializedParameter).ToString();
                bool syncStatus = bool.Parse(topTask.GetParamValue(SyncStatusParameter).ToString());
                initiatorEmail = topTask.GetParamValue(InitiatorEmailParameter).ToString();

                // A JSON int array: "[12,15]" is logged as "12;15".
                int[] accountIds = JsonConvert.DeserializeObject<int[]>(accountIdsSerialized);
                _taskManager.WriteParameter("itemId", itemId);
                _taskManager.WriteParameter("accountIdsSerialized", string.Join(";", accountIds));

                customer = _packageController.Value.GetPackageOwner(_organizationController.Value.GetOrganization(itemId).PackageId);

                // Each tuple is (user principal name, error text); an empty error means success.
                syncResult = _office365SyncController.Value.SetUsersSynchronizationWithO365(itemId, accountIds, syncStatus);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }
            finally
            {
                // The pending flag that RunSyncUsersWithO365Task set is cleared even when the sync throws.
                var settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                settings.BatchSyncUsersWithO365Pending = false;
                _organizationController.Value.UpdateOrganizationO365Settings(itemId, settings);
                _taskManager.Write("End SyncUsersWithO365Task");

                SendNotifyMessage(syncResult, customer, initiatorEmail);

                // Removing the schedule keeps this task from running again.
                _dataProvider.DeleteSchedule(_securityContext.User.UserId, _taskManager.TopTask.ScheduleId);
            }
        }

        private void SendNotifyMessage(List<Tuple<string, string>> syncResult, UserInfo customer, string initiatorEmail)
        {
            // The template is the customer's; HTML or text and the fallback address follow the task's user.
            UserInfoInternal notificationReceiver = _userController.Value.GetUser(_taskManager.TopTask.UserId);
            bool htmlMail = notificationReceiver.HtmlMail;

            var template = _userController.Value.GetMailTemplate(customer.UserId, "SyncUsersWithO365Letter");
            string subject = template.Subject;
            string body = htmlMail ? template.HtmlBody : template.TextBody;

            UsersLogInfoLetter model = new()
            {
                Customer = customer,
                UsersLogInfo = [.. syncResult.Select(r => new UsersLogInfoLetter.UserLogInfo
                {
                    UserPrincipalName = r.Item1,
                    Text = string.IsNullOrEmpty(r.Item2) ? "Success" : r.Item2
                })]
            };

            TemplateHashtable templateHashtable = model.GetTemplateHashtable(_userController.Value, _organizationController.Value);
            subject = _packageController.Value.EvaluateTemplate(subject, templateHashtable);
            body = _packageController.Value.EvaluateTemplate(body, templateHashtable);

            // The initiator's address takes precedence over the task's user.
            string to = string.IsNullOrEmpty(initiatorEmail) ? notificationReceiver.Email : initiatorEmail;
            _taskManager.WriteParameter("to", to);
            _taskManager.WriteParameter("subject", subject);

            _mailHelper.Value.SendMessage(template.From, to, template.CC, subject, body,
                _userController.Value.GetUserGlobalMailCSSSettings(notificationReceiver.UserId), template.Priority, htmlMail);
        }
    }
}
