/*
 * Removes an Azure AD domain service for one organization item, emails the package owner the
 * outcome, and then deletes its own schedule so it runs once. DoWork reads three task parameters,
 * resolves the organization and its owner, and calls the removal. It then passes SendMessage
 * either null (success) or the joined error codes. SendMessage turns that text into success or
 * failure, fills the "AzureDomainServiceRemoveNotificationLetter" template and sends it. Whatever
 * the outcome, the finally block clears DomainServiceRemovePending in the organization's O365
 * settings.
 */
using System;
using System.Linq;
using TalleRex.EnterpriseServer.MailTemplate;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.MailTemplate.Models;
using TalleRex.Providers.HostedSolution;
using System.Net.Mail;

namespace TalleRex.EnterpriseServer
{
    public class AzureDomainServiceRemoveTask : SchedulerTask
    {
        /// <summary>
        /// Keys under which DoWork looks up its values in the task's parameters.
        /// </summary>
        public const string ScheduleTaskId = "SCHEDULE_TASK_REMOVE_AZURE_DOMAIN_SERVICE";
        public const string ItemIDParameter = "ITEM_ID";
        public const string ManagedDomainParameter = "MANAGED_DOMAIN";
        public const string RemoveVirtualNetwotkAndResourceGroupParameter = "REMOVE_VN_AND_RESOURCEGROUP";

        public override void DoWork()
        {
            // Declared outside the try so the catch and finally blocks can use them; if parsing
            // fails, itemId is still 0 when finally runs.
            Organization organization = null;
            string managedDomain = null;
            string email = null;
            UserInfo user = null;
            int itemId = 0;
            try
            {
                TaskManager.Write("Start AzureDomainServiceRemoveTask");

                var task = TaskManager.TopTask;

                // int.Parse and bool.Parse throw on malformed values; the catch then finds email
                // still null and sends no mail.
                itemId = int.Parse(task.GetParamValue(ItemIDParameter).ToString());
                managedDomain = task.GetParamValue(ManagedDomainParameter).ToString();
                var removeVirtualNetwotkAndResourceGroup = bool.Parse(task.GetParamValue(RemoveVirtualNetwotkAndResourceGroupParameter).ToString());

                TaskManager.WriteParameter("itemId", itemId);
                TaskManager.WriteParameter("managedDomain", managedDomain);

                organization = OrganizationController.GetOrganization(itemId);
                user = PackageController.GetPackageOwner(organization.PackageId);
                email = user.Email;

                TaskManager.WriteParameter("customer", user.Username);

                var result = AzureSubscriptionsController.RemoveAzureADDomainService(itemId, removeVirtualNetwotkAndResourceGroup);

                // Error codes are joined, each followed by "; \n": codes "A" and "B" give "A; \nB;
                // \n". Null tells SendMessage the removal succeeded.
                SendMessage(user, email, organization.Name, managedDomain,
                    result.IsSuccess ? null
                        : result.ErrorCodes.Aggregate<string, string>("",
                            (s, s1) => s + s1 + "; \n"));
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex.ToString());
                // Mail is attempted only once the owner's address has been read, so failures while
                // parsing or looking up data produce only a log entry.
                if (!String.IsNullOrEmpty(email))
                    SendMessage(user, email, organization.Name, managedDomain, ex.Message);
            }
            finally
            {
                // Runs after success and failure alike, so the pending-removal flag is always
                // cleared before the schedule is deleted.
                var settings = OrganizationController.GetOrganizationO365Settings(itemId);
                settings.OrganizationAzureSettings.DomainServiceRemovePending = false;
                OrganizationController.UpdateOrganizationO365Settings(itemId, settings);

                TaskManager.Write("End AzureDomainServiceRemoveTask");

                // Deleting the schedule keeps the task from running again.
                DataProvider.DeleteSchedule(SecurityContext.User.UserId, TaskManager.TopTask.ScheduleId);
            }
        }

        /// <summary>
        /// Success is derived from errorMessage alone: null or empty means success and any other
        /// text means failure.
        /// </summary>
        private void SendMessage(UserInfo user, string email, string organizationName, string managedDomain, string errorMessage)
        {
            TaskManager.Write("SendMessage");

            var isHtml = user.HtmlMail;

            //load mail template
            MailTemplateItem mailTemplate = UserController.GetMailTemplate(user.UserId, "AzureDomainServiceRemoveNotificationLetter");

            string from = mailTemplate.From;
            string cc = mailTemplate.CC;
            string subject = mailTemplate.Subject;
            // The user's HtmlMail setting picks both the template body and the isHtml flag passed
            // to the mailer, so they always match.
            var body = isHtml ? mailTemplate.HtmlBody : mailTemplate.TextBody;

            var listModel = new AzureDomainServiceCreateNotificationLetter
            {
                OrganizationName = organizationName,
                ManagedDomain = managedDomain,
                IsSuccess = String.IsNullOrEmpty(errorMessage),
                ErrorMessage = errorMessage
            };
            // " WITH FAIL" is appended before template evaluation, so placeholders in the original
            // subject are still replaced.
            if (!listModel.IsSuccess)
                subject += " WITH FAIL";
            var items = listModel.GetTemplateHashtable();

            subject = PackageController.EvaluateTemplate(subject, items);
            body = PackageController.EvaluateTemplate(body, items);

            var priority = mailTemplate.Priority;

            TaskManager.WriteParameter("from", from);
            TaskManager.WriteParameter("email", email);
            TaskManager.WriteParameter("subject", subject);

            int result = MailHelper.SendMessage(
                from, email,
                cc,
                subject,
                body,
                UserController.GetUserGlobalMailCSSSettings(user.UserId),
                priority,
                isHtml);

            // A result of 0 is logged as success; any other code is logged as an error but not
            // thrown.
            if (result == 0)
            {
                TaskManager.Write("SendMessage OK");
            }
            else
            {
                TaskManager.WriteError("SendMessage error ", "error code", result.ToString());
            }

            TaskManager.WriteParameter(string.Empty, result);
            TaskManager.Write("End SendMessage");
        }
    }
}
