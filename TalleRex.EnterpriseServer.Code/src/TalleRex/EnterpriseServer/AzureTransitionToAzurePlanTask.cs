/*
 * Moves one organization to an Azure plan in a single run and mails the outcome. DoWork reads the
 * organization item id and the id of the user who started the run. It checks eligibility through
 * AzureSubscriptionsController and attempts the upgrade only when the organization is eligible. It
 * then calls SendMessage with the "AzureTransitionToAzurePlanLetter" template. Whatever happens,
 * the finally block clears the organization's TransitionToAzurePlanPending flag and deletes the
 * task's own schedule, so the schedule does not fire again.
 */
using System;
using System.Net.Mail;
using TalleRex.EnterpriseServer.MailTemplate;
using TalleRex.EnterpriseServer.MailTemplate.Models;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.ResultObjects;

namespace TalleRex.EnterpriseServer
{
    public class AzureTransitionToAzurePlanTask : SchedulerTask
    {
        public const string ScheduleTaskId = "SCHEDULE_TASK_TRANSITION_TO_AZURE_PLAN";
        /// <summary>
        /// These are the names of the parameters DoWork reads. ITEM_ID is the organization item id
        /// that is passed to every controller call here.
        /// </summary>
        public const string ItemIdParameter = "ITEM_ID";
        public const string RunUserIdParameter = "RUN_USER_ID";

        public override void DoWork()
        {
            // These are declared outside the try so the catch and finally blocks can use them.
            // itemId stays 0 if parsing fails before it is assigned.
            Organization organization = null;
            string taskUserEmail = null;
            UserInfo customer = null;
            int itemId = 0;
            try
            {
                TaskManager.Write("Start AzureTransitionToAzurePlanTask");

                var task = TaskManager.TopTask;

                itemId = int.Parse(task.GetParamValue(ItemIdParameter).ToString());
                var runUserId = int.Parse(task.GetParamValue(RunUserIdParameter).ToString());

                TaskManager.WriteParameter("itemId", itemId);
                organization = OrganizationController.GetOrganization(itemId);
                customer = PackageController.GetPackageOwner(organization.PackageId);

                // The letter goes to the email of the user who ran the task. The template and the
                // HTML setting come from the package owner, which is passed to SendMessage as
                // user.
                var activeUser = UserController.GetUserInternally(runUserId);
                taskUserEmail = activeUser.Email;

                TaskManager.WriteParameter("taskUser", activeUser.Username);
                TaskManager.WriteParameter("customer", customer.Username);

                var isEligibleResult = AzureSubscriptionsController.CheckAzureProductUpgradeEligibility(itemId);
                bool isSuccess;
                string errorMessage = null;
                if (isEligibleResult.IsEligible)
                {
                    // When eligible, errorMessage stays null, so the letter's IsSuccess is true.
                    // If the upgrade returns false, IsWarning is true.
                    isSuccess = AzureSubscriptionsController.AzureProductUpgrade(itemId);
                }
                else
                {
                    // When not eligible, the Reason is appended to the logged error and mailed as
                    // ErrorMessage. No upgrade is attempted.
                    isSuccess = false;
                    errorMessage = "The customer is not eligible for a transition to Azure plan. " + isEligibleResult.Reason;
                    TaskManager.WriteError(null, errorMessage);
                }

                // Traced outcomes: an eligible run whose upgrade succeeds gives IsSuccess true and
                // IsWarning false. An eligible run whose upgrade fails gives IsSuccess true and
                // IsWarning true. An ineligible organization gives IsSuccess false, IsWarning
                // true, and " WITH FAIL" on the subject.
                SendMessage(customer, taskUserEmail, organization.Name, errorMessage, !isSuccess);
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
                // A message is sent only if the run user's email was read before the exception.
                // ex.Message becomes errorMessage, so the subject gets " WITH FAIL" and IsWarning
                // is false.
                if(!string.IsNullOrEmpty(taskUserEmail))
                {
                    SendMessage(customer, taskUserEmail, organization.Name, ex.Message, false);
                }
            }
            finally
            {
                // The pending flag is reset and saved on every path, success or failure.
                var settings = OrganizationController.GetOrganizationO365Settings(itemId);
                settings.OrganizationAzureSettings.TransitionToAzurePlanPending = false;
                OrganizationController.UpdateOrganizationO365Settings(itemId, settings);

                TaskManager.Write("End AzureTransitionToAzurePlanTask");
                // The schedule is deleted under the current security user's id, which makes the
                // task one-shot.
                DataProvider.DeleteSchedule(SecurityContext.User.UserId, TaskManager.TopTask.ScheduleId);
            }
        }

        private void SendMessage(UserInfo user, string email, string organizationName, string errorMessage, bool isWarning)
        {
            TaskManager.Write("SendMessage");

            // The HTML choice and the template both come from the user argument, not from the
            // recipient address.
            var isHtml = user.HtmlMail;
            var template = UserController.GetMailTemplate(user.UserId, "AzureTransitionToAzurePlanLetter");

            var from = template.From;
            var cc = template.CC;
            var subject = template.Subject;
            var body = isHtml ? template.HtmlBody : template.TextBody;

            var model = new AzureTransitionToAzurePlanLetter()
            {
                OrganizationName = organizationName,
                IsSuccess = string.IsNullOrEmpty(errorMessage),
                ErrorMessage = errorMessage,
                IsWarning = isWarning
            };

            if (!model.IsSuccess)
            {
                // The suffix is appended before EvaluateTemplate runs, so it becomes part of the
                // evaluated subject.
                subject += " WITH FAIL";
            }

            var tmpH = model.GetTemplateHashtable();

            subject = PackageController.EvaluateTemplate(subject, tmpH);
            body = PackageController.EvaluateTemplate(body, tmpH);

            var priority = template.Priority;

            TaskManager.WriteParameter("from", from);
            TaskManager.WriteParameter("email", email);
            TaskManager.WriteParameter("subject", subject);

            var result = MailHelper.SendMessage(from, email, cc, subject, body, UserController.GetUserGlobalMailCSSSettings(user.UserId), priority, isHtml);
            // A result of 0 is treated as success. Any other value is logged as an error code.
            if (result == 0)
            {
                TaskManager.Write("SendMessage OK");
            }
            else
            {
                TaskManager.WriteError("SendMessage error ", "error code", result.ToString());
            }

            // The raw result is written under an empty parameter name whatever its value.
            TaskManager.WriteParameter("", result);
            TaskManager.Write("End SendMessage");
        }
    }
}
