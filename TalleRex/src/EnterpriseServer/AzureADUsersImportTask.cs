/*
 * Runs as a scheduled background task that imports a chosen set of Azure AD users into an
 * organization and then mails a result report. DoWork takes every input from the top task's
 * parameters and turns the JSON user list into ExchangeAccount objects. It passes them to
 * ImportO365Users together with the location, service level and selected user. Whatever happens in
 * the import, the finally block clears the organization's AADUsersImportPending flag and mails the
 * outcome through SendNotifyMessage when the package owner was resolved. It then deletes the top
 * task's schedule. Errors raised before the finally block are written to the task log rather than
 * rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.CoreBase;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.Azure;
using TalleRex.CoreEnterpriseServer.Base.MailTemplate.Models;
using TalleRex.CoreEnterpriseServer.MailTemplate.Models;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Common.MailTemplate;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer
{
    public class AzureADUsersImportTask : SchedulerTask
    {
        /// <summary>
        /// Identifier of this scheduled task. The constants after it are the keys DoWork reads from
        /// the top task's parameters, and it reads each one of them.
        /// </summary>
        public const string ScheduleTaskId = "SCHEDULE_TASK_IMPORT_AZURE_AD_USERS";
        public const string ItemIDParameter = "ITEM_ID";
        /// <summary>
        /// The value is a JSON array of AzureADImportedUser objects. Only UserPrincipalName and
        /// DisplayName are carried over into the import.
        /// </summary>
        public const string ExchangeAccountsSerializedParameter = "EXCHANE_ACCOUNTS_SERIALIZED";
        public const string LocationIdParameter = "LOCATION_ID";
        public const string ServiceLevelIdParameter = "SERVICE_LEVEL_ID";
        public const string SelectedUserIdParameter = "SELECTED_USER_ID";
        public const string InitiatorEmailParameter = "INITIATOR_EMAIL";

        /// <summary>
        /// Dependencies are Lazy, so each service is resolved only on its first .Value access. The
        /// security context is touched only in the finally block, to delete the schedule.
        /// </summary>
        private readonly Lazy<SecurityContext> _securityContext;
        private readonly Lazy<IUserController> _userController;
        private readonly Lazy<IOrganizationController> _organizationController;
        private readonly Lazy<IPackageController> _packageController;
        private readonly Lazy<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;
        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<IMailHelper> _mailHelper;
        private readonly Lazy<IDataProvider> _dataProvider;

        public AzureADUsersImportTask(
            Lazy<SecurityContext> securityContext,
            Lazy<IUserController> userController,
            Lazy<IOrganizationController> organizationController,
            Lazy<IPackageController> packageController,
            Lazy<IMailHelper> mailHelper,
            Lazy<IDataProvider> dataProvider,
            Lazy<IMicrosoftOnlineServicesController> microsoftOnlineServicesController,
            Lazy<ITaskManager> taskManager)
        {
            _dataProvider = dataProvider;
            _mailHelper = mailHelper;
            _taskManager = taskManager;
            _securityContext = securityContext;
            _userController = userController;
            _organizationController = organizationController;
            _packageController = packageController;
            _microsoftOnlineServicesController = microsoftOnlineServicesController;
        }


        public override void DoWork()
        {
            // These are declared outside the try because the finally block needs them even when
            // parsing or the import fails. result starts as an empty IntResult so that IsSuccess
            // can still be read when the import was never reached.
            UserInfo owner = null;
            int organizationId = 0;
            string initiatorEmail = "";
            Core.Common.ResultObjects.IntResult result = new Core.Common.ResultObjects.IntResult();
            try
            {
                _taskManager.Value.Write("Start AzureADUsersImportTask");
                BackgroundTask topTask = _taskManager.Value.TopTask;

                // int.Parse throws on non-numeric text, and that exception is caught and logged
                // below like any import error.
                organizationId = int.Parse(topTask.GetParamValue(ItemIDParameter).ToString());
                string exchangeAccountsSerialized = topTask.GetParamValue(ExchangeAccountsSerializedParameter).ToString();
                int locationId = int.Parse(topTask.GetParamValue(LocationIdParameter).ToString());
                int serviceLevelId = int.Parse(topTask.GetParamValue(ServiceLevelIdParameter).ToString());
                int selectedUserId = int.Parse(topTask.GetParamValue(SelectedUserIdParameter).ToString());
                initiatorEmail = topTask.GetParamValue(InitiatorEmailParameter).ToString();
                // Deserializes into the imported-user shape and copies just the UPN and display
                // name into new ExchangeAccount objects, which is the form ImportO365Users takes.
                List<ExchangeAccount> exchangeAccounts = JsonConvert.DeserializeObject<AzureADImportedUser[]>(exchangeAccountsSerialized).Select(user => new ExchangeAccount()
                {
                    UserPrincipalName = user.UserPrincipalName,
                    DisplayName = user.DisplayName
                }).ToList();

                // The selected user is loaded by id and handed to the import as an object. It is
                // separate from the package owner used for the mail template.
                var selectedUser = _userController.Value.GetUser(selectedUserId);
                _taskManager.Value.WriteParameter("itemId", organizationId);
                _taskManager.Value.WriteParameter("locationId", locationId);
                _taskManager.Value.WriteParameter("serviceLevelId", serviceLevelId);
                _taskManager.Value.WriteParameter("selectedUserId", selectedUserId);
                // Joins the UPNs into one log value. Accounts a@x and b@x first give "a@x;b@x;",
                // which TrimEnd turns into "a@x;b@x". An empty list logs an empty string.
                _taskManager.Value.WriteParameter("accounts", exchangeAccounts
                    .Select(a => a.UserPrincipalName)
                    .Aggregate("", (upns, upn) => upns + upn + ";")
                    .TrimEnd(';'));

                Organization org = _organizationController.Value.GetOrganization(organizationId);

                // Owner of the organization's package. Once this is set, the finally block sends
                // mail, and the owner's user id selects the mail template.
                owner = _packageController.Value.GetPackageOwner(org.PackageId);

                result = _microsoftOnlineServicesController.Value.ImportO365Users(organizationId, exchangeAccounts.ToList(), locationId, serviceLevelId, selectedUser);
            }
            catch (Exception e)
            {
                _taskManager.Value.WriteError(e);
            }
            finally
            {
                // Runs on success and failure alike so the pending-import flag is reset. It reads
                // the current settings, changes one field and writes the whole object back, so the
                // other fields keep the values that were read.
                var settings = _organizationController.Value.GetOrganizationO365Settings(organizationId);
                settings.AADUsersImportPending = false;
                _organizationController.Value.UpdateOrganizationO365Settings(organizationId, settings);

                _taskManager.Value.Write("End AzureADUsersImportTask");
                // Both a failed import and an exception before the import end up here. In the
                // second case, result is still the initial IntResult.
                var isFail = !result.IsSuccess;

                // If an exception happened before owner was set, owner is null here and no mail
                // is sent, since the mail template lookup needs it.
                if (owner != null)
                    SendNotifyMessage(result.InfoMessages, isFail, owner, initiatorEmail);
                _dataProvider.Value.DeleteSchedule(_securityContext.Value.User.UserId, _taskManager.Value.TopTask.ScheduleId);
            }
        }

        /// <summary>
        /// Builds and sends the result mail. The recipient is the user of the top task, or
        /// initiatorEmail when one is given. The template comes from the package owner's settings,
        /// and the recipient's HtmlMail setting picks the HTML or text body.
        /// </summary>
        private void SendNotifyMessage(List<string> logRecords, bool isFail, UserInfo customer, string initiatorEmail)
        {
            var selectedUser = _userController.Value.GetUser(_taskManager.Value.TopTask.UserId);
            var isHtml = selectedUser.HtmlMail;
            var template = _userController.Value.GetMailTemplate(customer.UserId, "AADUsersImportLetter");
            string from = template.From;
            string cc = template.CC;
            string subject = template.Subject;
            // The template priority is held as an int and cast to System.Net.Mail.MailPriority
            // when the message is sent.
            int priority1 = (int)template.Priority;
            string body = isHtml ? template.HtmlBody : template.TextBody;

            TemplateHashtable templateHashtable = StatementModelExtension.GetTemplateHashtable<UsersLogInfoLetter>(new UsersLogInfoLetter()
            {
                Customer = customer,
                Result = isFail ? "Fail" : "Success",
                UsersLogInfo = logRecords.Select(record =>
                {
                    var userLogInfo = new UsersLogInfoLetter.UserLogInfo();
                    // Each log record must have the form "upn|text". For example, "a@x|Created"
                    // yields UserPrincipalName "a@x" and Text "Created". A record without '|'
                    // makes parts[1] throw, and any text after a second '|' is dropped.
                    string[] parts = record.Split('|');
                    userLogInfo.UserPrincipalName = parts[0];
                    userLogInfo.Text = parts[1];
                    return userLogInfo;
                }).ToList()
            }, _userController.Value, _organizationController.Value);
            // Placeholders in the subject and body are filled from the hashtable built from the
            // letter model.
            subject = _packageController.Value.EvaluateTemplate(subject, templateHashtable);
            body = _packageController.Value.EvaluateTemplate(body, templateHashtable);

            // A null or empty initiatorEmail falls back to the top task user's own address.
            var email = string.IsNullOrEmpty(initiatorEmail) ? selectedUser.Email : initiatorEmail;
            _taskManager.Value.WriteParameter("to", email);
            _taskManager.Value.WriteParameter("subject", subject);

            // The CSS settings come from the recipient, not from the package owner whose template
            // was used.
            _mailHelper.Value.SendMessage(from, email, cc, subject, body, _userController.Value.GetUserGlobalMailCSSSettings(selectedUser.UserId), (System.Net.Mail.MailPriority)priority1, isHtml, null, null);
        }
    }
}
