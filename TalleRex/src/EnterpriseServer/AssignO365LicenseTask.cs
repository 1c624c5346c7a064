/*
 * Assigns one Office 365 license to a batch of organization accounts as a one-off scheduled job
 * and reports the outcome by email. DoWork reads the item id, the serialized license, the
 * serialized account ids, the selected user and the initiator email from the task parameters. It
 * takes the organization's package owner as the customer and passes the work to
 * AddO365LicenseToUsers. The organization's pending-batch flag is cleared in every case; then
 * SendNotifyMessage mails the per-user results, and the task deletes its own schedule.
 */
using System;
using System.Linq;
using TalleRex.EnterpriseServer.Code.SchedulerTasks;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.MailTemplate.Models;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.CoreEnterpriseServer.MailTemplate.Models;
using TalleRex.CoreEnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using Newtonsoft.Json;
using TalleRex.EnterpriseServer.Common.MailTemplate;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer
{
    public class AssignO365LicenseTask : SchedulerTask
    {
        /// <summary>
        /// These names must match the parameters stored with the schedule; the license and the
        /// account ids arrive as JSON.
        /// </summary>
        public const string ScheduleTaskId = "SCHEDULE_TASK_ASSIGN_O365_LICENSE";

        public const string ItemIDParameter = "ITEM_ID";
        public const string LicenseSerializedParameter = "LICENSE_SERIALIZED";
        public const string AccountIdsSerializedParameter = "ACCOUNT_IDS_SERIALIZED";
        public const string SelectedUserIdParameter = "SELECTED_USER_ID";
        public const string InitiatorEmailParameter = "INITIATOR_EMAIL";

        private readonly Lazy<SecurityContext> _securityContext;
        private readonly Lazy<TalleRex.CoreEnterpriseServer.IUserController> _userController;
        private readonly Lazy<IOrganizationController> _organizationController;
        private readonly Lazy<IPackageController> _packageController;
        private readonly Lazy<IOffice365LicensesController> _office365LicensesController;
        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<IMailHelper> _mailHelper;
        private readonly Lazy<IDataProvider> _dataProvider;

        public AssignO365LicenseTask(Lazy<SecurityContext> securityContext, Lazy<TalleRex.CoreEnterpriseServer.IUserController> userController,
            Lazy<IOrganizationController> organizationController, Lazy<IPackageController> packageController,
            Lazy<IOffice365LicensesController> office365LicensesController, Lazy<ITaskManager> taskManager,
            Lazy<IMailHelper> mailHelper, Lazy<IDataProvider> dataProvider)
        {
            _securityContext = securityContext;
            _userController = userController;
            _organizationController = organizationController;
            _packageController = packageController;
            _office365LicensesController = office365LicensesController;
            _taskManager = taskManager;
            _mailHelper = mailHelper;
            _dataProvider = dataProvider;
        }

        public override void DoWork()
        {
            // Declared outside the try so that the finally block and the notification after it can
            // use whatever was set before a failure.
            UserInfo customerUser = null;
            var itemId = 0;
            var initiatorEmail = "";
            O365UserLicense licence = null;
            var bulkAssignResult = new List<BulkAssignResultItem>();

            try
            {
                _taskManager.Value.Write("Start AssignO365LicenseTask");
                var task = _taskManager.Value.TopTask;

                itemId = int.Parse(task.GetParamValue(ItemIDParameter).ToString());
                var cLicenseSerialized = task.GetParamValue(LicenseSerializedParameter).ToString();
                var cAccountIdsSerialized = task.GetParamValue(AccountIdsSerializedParameter).ToString();
                var selectedUserId = int.Parse(task.GetParamValue(SelectedUserIdParameter).ToString());
                initiatorEmail = task.GetParamValue(InitiatorEmailParameter).ToString();

                licence = JsonConvert.DeserializeObject<O365UserLicense>(cLicenseSerialized);
                // The license's Name is replaced with the display name of its offer, looked up by
                // OfferId.
                licence.Name = _dataProvider.Value.GetO365OfferById(licence.OfferId).DisplayName;
                    
                var arrayAccountIds = JsonConvert.DeserializeObject<int[]>(cAccountIdsSerialized);
                var selectedUser = _userController.Value.GetUser(selectedUserId);

                _taskManager.Value.WriteParameter("itemId", itemId);
                _taskManager.Value.WriteParameter("license", licence.Name);
                _taskManager.Value.WriteParameter("selectedUserId", selectedUserId);
                // Logs the ids joined with ';'; for example, [3, 7, 9] gives "3;7;9" once the
                // trailing separator is trimmed.
                _taskManager.Value.WriteParameter("accountIdsSerialized", arrayAccountIds.Select(a => a.ToString()).Aggregate("", (ids, id) => ids + id + ";").TrimEnd(';'));

                var organization = _organizationController.Value.GetOrganization(itemId);

                // The organization's package owner is the customer whose mail template is used for
                // the notification.
                customerUser = _packageController.Value.GetPackageOwner(organization.PackageId);

                bulkAssignResult = _office365LicensesController.Value.AddO365LicenseToUsers(licence, arrayAccountIds.ToList(), selectedUser);
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                // Runs on success and failure alike, so BatchAssignOrChangeLicensesPending is
                // cleared even when the assignment throws.
                var settings = _organizationController.Value.GetOrganizationO365Settings(itemId);

                settings.BatchAssignOrChangeLicensesPending = false;

                _organizationController.Value.UpdateOrganizationO365Settings(itemId, settings);

                _taskManager.Value.Write("End AzureADUsersImportTask");
            }

            // If any result item has a non-empty StatusCode, the whole batch counts as failed.
            bool isFail = bulkAssignResult.Any(item => !string.IsNullOrEmpty(item.StatusCode));

            SendNotifyMessage(bulkAssignResult, isFail, customerUser, initiatorEmail, licence);

            // The schedule is deleted under the current security context user after the
            // notification, so the assignment runs once.
            _dataProvider.Value.DeleteSchedule(_securityContext.Value.User.UserId, _taskManager.Value.TopTask.ScheduleId);
        }

        private void SendNotifyMessage(List<BulkAssignResultItem> assignLicenseResult, bool isFail, UserInfo customer, string initiatorEmail, O365UserLicense license)
        {
            // The administrator is the user who owns the scheduled task; their HtmlMail preference
            // decides the body format, while the template comes from the customer.
            var administrator = _userController.Value.GetUser(_taskManager.Value.TopTask.UserId);

            var bHtmlMail = administrator.HtmlMail;

            var templateItem = _userController.Value.GetMailTemplate(customer.UserId, "AssignOffice365License");
            string from = templateItem.From;
            string cc = templateItem.CC;
            string emailSubject = templateItem.Subject;
            var priority = templateItem.Priority;
            var body = bHtmlMail ? templateItem.HtmlBody : templateItem.TextBody;

            // Each account is reported as "Success Assigned" when its StatusCode is empty, and
            // otherwise with the status code itself.
            var model = new AssignLicenseToUsersLetter
            {
                Customer = customer,
                Result = isFail ? "Fail" : "Success",
                License = license,
                UsersLogInfo = assignLicenseResult.Select(r => new UsersLogInfoLetter.UserLogInfo
                {
                    UserPrincipalName = r.UserPrincipalName,
                    Text = string.IsNullOrEmpty(r.StatusCode) ? "Success Assigned" : r.StatusCode,
                }).ToList(),
            };

            // The initiator's email takes precedence; the administrator's address is used only
            // when no initiator email was given.
            var to = string.IsNullOrEmpty(initiatorEmail) ? administrator.Email : initiatorEmail;

            var templateHashtable = model.GetTemplateHashtable(_userController.Value, _organizationController.Value);
            body = _packageController.Value.EvaluateTemplate(body, templateHashtable);
            emailSubject = _packageController.Value.EvaluateTemplate(emailSubject, templateHashtable);
            
            _taskManager.Value.WriteParameter("to", to);
            _taskManager.Value.WriteParameter("subject", emailSubject);

            // The CSS settings come from the administrator, which matches the body format chosen
            // above.
            _mailHelper.Value.SendMessage(from, to, cc, emailSubject, body, _userController.Value.GetUserGlobalMailCSSSettings(administrator.UserId), priority, bHtmlMail);
        }
    }
}
