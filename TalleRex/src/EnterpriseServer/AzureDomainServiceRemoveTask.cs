/*
 * Runs a scheduled job that removes an organization's Azure AD domain service and mails the
 * package owner the result. DoWork reads the item id, the managed domain and a boolean flag, then
 * calls RemoveAzureADDomainService with the flag. It turns a failed result's error codes into the
 * letter's error message. Exceptions are logged and, if the owner's email is known, reported in a
 * failure letter. The finally block always clears DomainServiceRemovePending and deletes the
 * schedule that started the run.
 */
using System;
using System.Linq;
using System.Net.Mail;
using TalleRex.CoreEnterpriseServer;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.ResultObjects;
using TalleRex.CoreEnterpriseServer.MailTemplate.Models;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;

namespace TalleRex.EnterpriseServer
{
    public class AzureDomainServiceRemoveTask : SchedulerTask
    {
        public const string ScheduleTaskId = "SCHEDULE_TASK_REMOVE_AZURE_DOMAIN_SERVICE";

        /// <summary>
        /// Parameter keys on the top task. REMOVE_VN_AND_RESOURCEGROUP must hold text that
        /// bool.Parse accepts, such as "True" or "false".
        /// </summary>
        public const string ItemIDParameter = "ITEM_ID";
        public const string ManagedDomainParameter = "MANAGED_DOMAIN";
        public const string RemoveVirtualNetwotkAndResourceGroupParameter = "REMOVE_VN_AND_RESOURCEGROUP";

        private readonly Lazy<SecurityContext> _securityContext;
        private readonly Lazy<IUserController> _userController;
        private readonly Lazy<IOrganizationController> _organizationController;
        private readonly Lazy<IPackageController> _packageController;
        private readonly Lazy<IAzureSubscriptionsController> _azureSubscriptionsController;
        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<IDataProvider> _dataProvider;
        private readonly Lazy<IMailHelper> _mailHelper;

        public AzureDomainServiceRemoveTask(
            Lazy<SecurityContext> securityContext,
            Lazy<IOrganizationController> organizationController,
            Lazy<IPackageController> packageController,
            Lazy<IAzureSubscriptionsController> azureSubscriptionsController,
            Lazy<IUserController> userController,
            Lazy<ITaskManager> taskManager,
            Lazy<IMailHelper> mailHelper,
            Lazy<IDataProvider> dataProvider)
        {
            _mailHelper = mailHelper;
            _dataProvider = dataProvider;
            _securityContext = securityContext;
            _userController = userController;
            _organizationController = organizationController;
            _packageController = packageController;
            _azureSubscriptionsController = azureSubscriptionsController;
            _taskManager = taskManager;
        }

        public override void DoWork()
        {
            Organization org = null;
            string managedDomain = null;
            string email = null;
            UserInfo user = null;
            int itemId = 0;

            try
            {
                _taskManager.Value.Write("Start AzureDomainServiceRemoveTask");
                var topTask = _taskManager.Value.TopTask;
                itemId = int.Parse(topTask.GetParamValue(ItemIDParameter).ToString());
                managedDomain = topTask.GetParamValue(ManagedDomainParameter).ToString();
                // A value that bool.Parse cannot read throws here, before the organization is
                // loaded. The catch then logs the error and sends no letter, because email is
                // still null.
                var removeVirtualNetwotkAndResourceGroup = bool.Parse(topTask.GetParamValue(RemoveVirtualNetwotkAndResourceGroupParameter).ToString());

                _taskManager.Value.WriteParameter("itemId", itemId);
                _taskManager.Value.WriteParameter("managedDomain", managedDomain);

                org = _organizationController.Value.GetOrganization(itemId);
                user = _packageController.Value.GetPackageOwner(org.PackageId);
                email = user.Email;
                _taskManager.Value.WriteParameter("customer", user.Username);

                // The flag is passed straight to the controller, which decides whether the virtual
                // network and resource group go as well. Unlike the create task, a failure here is
                // reported through the returned result rather than an exception.
                var result = _azureSubscriptionsController.Value.RemoveAzureADDomainService(itemId, removeVirtualNetwotkAndResourceGroup);
                // Joins the error codes, each followed by "; " and a newline. For example, codes A
                // and B become "A; \nB; \n". A successful result gives null, which SendMessage
                // treats as success.
                var errorMesage = result.IsSuccess ? null : result.ErrorCodes.Aggregate("", (s, s1) => s + s1 + "; \n");
                SendMessage(user, email, org.Name, managedDomain, errorMesage);
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError("AzureDomainServiceRemoveTask error ", "error", ex.ToString());
                if (!string.IsNullOrEmpty(email))
                    SendMessage(user, email, org?.Name, managedDomain, ex.Message);
            }
            finally
            {              
                // Runs on every path, so the pending-removal flag is always reset and the schedule
                // is removed, even when the removal failed.
                var settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                settings.OrganizationAzureSettings.DomainServiceRemovePending = false;
                _organizationController.Value.UpdateOrganizationO365Settings(itemId, settings);
                _taskManager.Value.Write("End AzureDomainServiceRemoveTask");
                _dataProvider.Value.DeleteSchedule(
                    _securityContext.Value.User.UserId,
                    _taskManager.Value.TopTask.ScheduleId);
            }
        }

        /// <summary>
        /// Same flow as the create task's letter, but it uses the
        /// "AzureDomainServiceRemoveNotificationLetter" template. errorMessage has no default here,
        /// so every caller states the outcome explicitly.
        /// </summary>
        private void SendMessage(UserInfo user, string email, string organizationName, string managedDomain, string errorMessage)
        {
            _taskManager.Value.Write("SendMessage");
            var isHtml = user.HtmlMail;
            var mailTemplate = _userController.Value.GetMailTemplate(user.UserId,
                "AzureDomainServiceRemoveNotificationLetter");
            var from = mailTemplate.From;
            var cc = mailTemplate.CC;
            var subject = mailTemplate.Subject;
            var body = isHtml ? mailTemplate.HtmlBody : mailTemplate.TextBody;
            var model = new AzureDomainServiceCreateNotificationLetter
            {
                OrganizationName = organizationName,
                ManagedDomain = managedDomain,
                IsSuccess = string.IsNullOrEmpty(errorMessage),
                ErrorMessage = errorMessage
            };

            // Appended before template evaluation, so placeholders elsewhere in the subject are
            // still resolved.
            if (!model.IsSuccess)
                subject += " WITH FAIL";

            var hTable = model.GetTemplateHashtable(_userController.Value, _organizationController.Value);
            subject = _packageController.Value.EvaluateTemplate(subject, hTable);
            body = _packageController.Value.EvaluateTemplate(body, hTable);
            var priority = mailTemplate.Priority;

            _taskManager.Value.WriteParameter("from", from);
            _taskManager.Value.WriteParameter("email", email);
            _taskManager.Value.WriteParameter("subject", subject);

            var codeStatus = _mailHelper.Value.SendMessage(
                from,
                email,
                cc,
                subject,
                body,
                _userController.Value.GetUserGlobalMailCSSSettings(user.UserId),
                priority,
                isHtml
                , null
                );

            // A non-zero code from the mail helper is only logged and never thrown, so DoWork
            // still reaches its finally block.
            if (codeStatus == 0)
                _taskManager.Value.Write("SendMessage OK");
            else
                _taskManager.Value.WriteError("SendMessage error ", "error code", codeStatus.ToString());

            _taskManager.Value.WriteParameter("", codeStatus);
            _taskManager.Value.Write("End SendMessage");
        }
    }
}
