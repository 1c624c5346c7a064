/*
 * Runs a scheduled job that applies a batch of Office 365 license changes for one organization and
 * mails a summary of the outcome. DoWorkAsync reads the item id, a JSON array of action strings, a
 * selected user id and an initiator email from the top background task. It stops when
 * CheckConcurrenceTasks finds competing license tasks, and otherwise passes the actions to the
 * licenses controller. Whatever happens, the finally block turns the per-action results into log
 * records, mails them when there are any, and deletes the schedule this task came from.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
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
using TalleRex.Base.Defer;
using Newtonsoft.Json;
using EnterpriseBaseMailTemplateItem = TalleRex.EnterpriseServer.Base.MailTemplate.MailTemplateItem;
using ProviderServiceProviderItem = TalleRex.Providers.Base.Common.ServiceProviderItem;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.ResultObjects;
using AuditLogLetter = TalleRex.EnterpriseServer.Base.MailTemplate.Models.AuditLogLetter;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    public class ChangeO365LicensesTask : SchedulerTask
    {
        /// <summary>
        /// Identifier of this scheduled task type; the four parameter constants below are the keys
        /// DoWorkAsync reads from the top task.
        /// </summary>
        public const string ScheduleTaskId = "SCHEDULE_TASK_CHANGE_O365_LICENSES";
        public const string ItemIDParameter = "ITEM_ID";
        public const string ActionsDataSerializedParameter = "ACTIONS_DATA_SERIALIZED";
        public const string SelectedUserIdParameter = "SELECTED_USER_ID";
        public const string InitiatorEmailParameter = "INITIATOR_EMAIL";

        /// <summary>
        /// Used only to delete the task's schedule at the end of DoWorkAsync.
        /// </summary>
        private readonly IDataProvider _dataProvider;
        private readonly Defer<IMailHelper> _mailHelper;
        private readonly Defer<IOffice365LicensesController> _office365LicensesController;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IPackageController> _packageController;
        private readonly SecurityContext _securityContext;
        private readonly ITaskManager _taskManager;
        private readonly Defer<IUserController> _userController;

        /// <summary>
        /// The Defer-wrapped dependencies are reached through .Value at each point of use.
        /// </summary>
        public ChangeO365LicensesTask(SecurityContext securityContext, Defer<IUserController> userController, Defer<IOrganizationController> organizationController,
            Defer<IPackageController> packageController, Defer<IMailHelper> mailHelper, ITaskManager taskManager, IDataProvider dataProvider,
            Defer<IOffice365LicensesController> office365LicensesController)
        {
            _securityContext = securityContext;
            _userController = userController;
            _organizationController = organizationController;
            _packageController = packageController;
            _taskManager = taskManager;
            _mailHelper = mailHelper;
            _dataProvider = dataProvider;
            _office365LicensesController = office365LicensesController;
        }

        public override async Task DoWorkAsync()
        {
            // Completes at once, so everything after it runs synchronously.
            await Task.CompletedTask;

            // These are declared outside the try so the finally block can read them. If the try
            // ends early, the results list stays empty and no mail is sent.
            UserInfo customer = null;
            string initiatorEmail = "";
            List<ChangeO365LicenseResultObject> changeLicensesResults = [];
            try
            {
                _taskManager.Write("Start ChangeO365LicensesTask");
                BackgroundTask topTask = _taskManager.TopTask;

                // int.Parse throws FormatException on a non-numeric id; the general catch below
                // logs it, and the results stay empty.
                int itemId = int.Parse(topTask.GetParamValue(ItemIDParameter).ToString());
                string actionsDataSerialized = topTask.GetParamValue(ActionsDataSerializedParameter).ToString();
                int selectedUserId = int.Parse(topTask.GetParamValue(SelectedUserIdParameter).ToString());
                initiatorEmail = topTask.GetParamValue(InitiatorEmailParameter).ToString();

                // Each element of the JSON string array is one action string, passed as-is to
                // ChangeO365UsersLicenses; for example ["a","b"] gives two actions.
                string[] actionsData = JsonConvert.DeserializeObject<string[]>(actionsDataSerialized);

                UserInfoInternal currentUser = _userController.Value.GetUser(selectedUserId);

                _taskManager.WriteParameter("itemId", itemId);
                _taskManager.WriteParameter("selectedUserId", selectedUserId);

                foreach (string actionData in actionsData)
                {
                    _taskManager.WriteParameter("actionData", actionData);
                }

                Organization organization = _organizationController.Value.GetOrganization(itemId);

                customer = _packageController.Value.GetPackageOwner(organization.PackageId);

                // Returning here still runs the finally block: with no results no mail goes out,
                // but the schedule is still deleted.
                if (CheckConcurrenceTasks(itemId, _taskManager, _office365LicensesController.Value))
                {
                    return;
                }

                // The results are assigned only if the call returns, so a throw inside it leaves
                // the list empty.
                changeLicensesResults = _office365LicensesController.Value.ChangeO365UsersLicenses(actionsData, currentUser).ToList();
            }
            catch (OperationCanceledException)
            {
                // Cancellation propagates instead of being logged; the finally block still runs on
                // the way out.
                throw;
            }
            catch (Exception ex)
            {
                // Other errors are only logged, so the cleanup in the finally block always gets
                // its turn.
                _taskManager.WriteError(ex);
            }
            finally
            {
                try
                {
                    // Each result becomes one log record: severity 0 for success and 2 for
                    // failure, with the error message stored in the stack-trace field. For
                    // example, a failed result with ActionType X and AccountId 5 reads "X:
                    // Account=5 '...' '...' -> '...'".
                    List<BackgroundTaskLogRecord> logRecords = [.. changeLicensesResults.Select(r => new BackgroundTaskLogRecord
                    {
                        Date = r.DateTime,
                        Severity = r.IsSuccess ? 0 : 2,
                        Text = $"{r.ActionType}: Account={r.AccountId} '{r.DisplayName}' '{r.LicenseName}' -> '{r.NewLicenseName}'",
                        ExceptionStackTrace = r.ErrorMessage
                    })];

                    // One failed action is enough to mark the whole batch as failed.
                    bool isFail = logRecords.Any(l => l.Severity == 2);

                    // Records exist only when the license call returned, which also means customer
                    // was assigned before it.
                    if (logRecords.Count != 0)
                    {
                        SendNotifyMessage(logRecords, isFail, customer, initiatorEmail);
                    }
                }
                catch (Exception ex)
                {
                    // Mail errors are logged here so the end message and the schedule deletion
                    // below still run.
                    _taskManager.WriteError(ex);
                }

                _taskManager.Write("End ChangeO365LicensesTask");
                // The schedule is deleted under the current security context's user after success,
                // an error, the concurrency return or cancellation.
                _dataProvider.DeleteSchedule(_securityContext.User.UserId, _taskManager.TopTask.ScheduleId);
            }
        }

        /// <summary>
        /// Returns true when the combined scheduled and running license tasks for the item, both
        /// queried with the pattern ".*", number more than one. A single entry is tolerated, and
        /// two or more make the caller stop. ChangeO365ServicePlansTask calls this check as well.
        /// </summary>
        public static bool CheckConcurrenceTasks(int itemId, ITaskManager taskManager, IOffice365LicensesController office365LicensesController)
        {
            // Union drops entries that are equal under BackgroundTask's equality, so a task found
            // in both queries counts once only if the two instances compare equal.
            List<BackgroundTask> o365LicensesTasks = office365LicensesController.GetActiveScheduleTasksForProcessLicenses(itemId, ".*")
                .Union(office365LicensesController.GetActiveTasksForProcessLicenses(itemId, ".*")).ToList();
            if (o365LicensesTasks.Count > 1)
            {
                taskManager.WriteError($"There are multiple active tasks for processing O365 licenses for item {itemId}. " +
                    $"This task will not be executed to avoid conflicts.");
                return true;
            }
            return false;
        }

        /// <summary>
        /// The HTML-or-text choice, the CSS settings and the fallback recipient come from the owner
        /// of the top task's package. The template is looked up for customer, the owner of the
        /// organization's package.
        /// </summary>
        private void SendNotifyMessage(List<BackgroundTaskLogRecord> logRecords, bool isFail, UserInfo customer, string initiatorEmail)
        {
            UserInfo customerAdmin = _packageController.Value.GetPackageOwner(_taskManager.TopTask.PackageId);
            bool htmlMail = customerAdmin.HtmlMail;

            EnterpriseBaseMailTemplateItem template = _userController.Value.GetMailTemplate(customer.UserId, "ChangeOffice365Licenses");
            string from = template.From;
            string cc = template.CC;
            string subject = template.Subject;
            MailPriority priority = template.Priority;
            string body = htmlMail ? template.HtmlBody : template.TextBody;

            // An audit letter model built from the records, the customer, the format and the fail
            // flag fills the placeholders of both body and subject.
            TemplateHashtable templateHashtable = AuditLogLetter.GetModel(logRecords, customer, htmlMail, isFail).GetTemplateHashtable(_userController.Value, _organizationController.Value);
            body = _packageController.Value.EvaluateTemplate(body, templateHashtable);
            subject = _packageController.Value.EvaluateTemplate(subject, templateHashtable);

            // Falls back to the package owner's email when the INITIATOR_EMAIL parameter was
            // empty.
            var initiatorEmailToNotify = string.IsNullOrEmpty(initiatorEmail) ? customerAdmin.Email : initiatorEmail;

            _taskManager.WriteParameter("to", initiatorEmailToNotify);
            _taskManager.WriteParameter("subject", subject);

            _mailHelper.Value.SendMessage(from, initiatorEmailToNotify, cc, subject, body, _userController.Value.GetUserGlobalMailCSSSettings(customerAdmin.UserId), priority, htmlMail);
        }
    }
}
