/*
 * A scheduler task that moves one organization to the Azure plan. DoWork reads the organization
 * item id and the running user's id from the top background task. It loads the organization, its
 * package owner and the running user, checks eligibility, and runs the upgrade only when the
 * organization is eligible. The outcome is mailed to the running user's address through the
 * owner's mail template. The finally block always clears the organization's pending-transition
 * flag and deletes the task's schedule, so each scheduled run happens once.
 */
using System;
using System.Net.Mail;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureBilling;
using TalleRex.CoreEnterpriseServer.MailTemplate;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Common.MailTemplate;
using TalleRex.CoreEnterpriseServer.Base.MailTemplate.Models;

namespace TalleRex.CoreEnterpriseServer.Code.SchedulerTasks
{
    public class AzureTransitionToAzurePlanTask : SchedulerTask
    {
        /// <summary>
        /// The two parameter names are keys read from the top task's parameters in DoWork.
        /// </summary>
        public const string ScheduleTaskId = "SCHEDULE_TASK_TRANSITION_TO_AZURE_PLAN";
        public const string ItemIdParameter = "ITEM_ID";
        public const string RunUserIdParameter = "RUN_USER_ID";

        /// <summary>
        /// Every dependency is Lazy and is resolved on first use of Value.
        /// </summary>
        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<IOrganizationController> _organizationController;
        private readonly Lazy<IPackageController> _packageController;
        private readonly Lazy<IAzureSubscriptionsController> _azureSubscriptionsController;
        private readonly Lazy<IDataProvider> _dataProvider;
        private readonly Lazy<SecurityContext> _securityContext;
        private readonly Lazy<IUserController> _userController;
        private readonly Lazy<IMailHelper> _mailHelper;

        public AzureTransitionToAzurePlanTask(Lazy<ITaskManager> taskManager, Lazy<IOrganizationController> organizationController, Lazy<SecurityContext> securityContext,
            Lazy<IPackageController> packageController, Lazy<IAzureSubscriptionsController> azureSubscriptionsController, Lazy<IDataProvider> dataProvider,
            Lazy<IUserController> userController, Lazy<IMailHelper> mailHelper)
        {

            _taskManager = taskManager;
            _organizationController = organizationController;
            _packageController = packageController;
            _azureSubscriptionsController = azureSubscriptionsController;
            _dataProvider = dataProvider;
            _securityContext = securityContext;
            _userController = userController;
            _mailHelper = mailHelper;
        }

        public override void DoWork()
        {
            // These are declared outside the try so that catch and finally can read them. If
            // parsing fails, itemId stays 0, and finally then loads and updates the settings for
            // item 0.
            Organization organization = null;
            string adminEmail = null;
            UserInfo objContext = null;
            int itemId = 0;
            try
            {
                _taskManager.Value.Write("Start AzureTransitionToAzurePlanTask");

                BackgroundTask topTask = _taskManager.Value.TopTask;

                // GetParamValue(...).ToString() is parsed with int.Parse, and a non-numeric value
                // throws a FormatException. That exception reaches the catch while adminEmail is
                // still null, so no mail is sent.
                itemId = int.Parse(topTask.GetParamValue(ItemIdParameter).ToString());
                int runUserId = int.Parse(topTask.GetParamValue(RunUserIdParameter).ToString());
                _taskManager.Value.WriteParameter("itemId", itemId);

                organization = _organizationController.Value.GetOrganization(itemId);
                objContext = _packageController.Value.GetPackageOwner(organization.PackageId);
                UserInfoInternal tmpUser = _userController.Value.GetUserInternally(runUserId);
                // adminEmail is set only after the organization, the owner and the user have
                // loaded. When catch sees it set, organization has been assigned, which the catch
                // then relies on.
                adminEmail = tmpUser.Email;
                _taskManager.Value.WriteParameter("taskUser", tmpUser.Username);
                _taskManager.Value.WriteParameter("customer", objContext.Username);

                AzureProductUpgradesEligibility result = _azureSubscriptionsController.Value.CheckAzureProductUpgradeEligibility(itemId);

                bool succeed;
                string errorMessage = null;

                // An ineligible organization is never upgraded; its stated reason is appended to
                // the error message.
                if (result.IsEligible)
                {
                    succeed = _azureSubscriptionsController.Value.AzureProductUpgrade(itemId);
                    if (!succeed)
                    {
                        errorMessage = "The transition to Azure plan failed.";
                        _taskManager.Value.WriteError(null, errorMessage);
                    }
                }
                else
                {
                    succeed = false;
                    errorMessage = "The customer is not eligible for a transition to Azure plan. " + result.Reason;
                    _taskManager.Value.WriteError(null, errorMessage);
                }

                // When the task did not succeed, the letter goes out with isWarning set to true.
                SendMessage(objContext, adminEmail, organization.Name, errorMessage, !succeed);
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
                if (!string.IsNullOrEmpty(adminEmail))
                {
                    // An exception sends the letter with isWarning set to false. Because the
                    // exception text is non-empty, the model still counts as failed.
                    SendMessage(objContext, adminEmail, organization.Name, ex.Message, false);
                }
            }
            finally
            {
                // This runs after success, failure or exception. It clears
                // TransitionToAzurePlanPending and removes the schedule as the security context's
                // user.
                OrganizationO365Settings o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                o365Settings.OrganizationAzureSettings.TransitionToAzurePlanPending = false;
                _organizationController.Value.UpdateOrganizationO365Settings(itemId, o365Settings);
                _taskManager.Value.Write("End AzureTransitionToAzurePlanTask");
                _dataProvider.Value.DeleteSchedule(_securityContext.Value.User.UserId, _taskManager.Value.TopTask.ScheduleId);
            }
        }

        /// <summary>
        /// Sends the result letter. The user's HtmlMail setting, held in the local named success,
        /// picks the HTML or the text body and is also passed to the mail helper. The outcome
        /// depends only on whether errorMessage is empty.
        /// </summary>
        private void SendMessage(UserInfo user, string email, string organizationName, string errorMessage, bool isWarning)
        {
            _taskManager.Value.Write("SendMessage");

            bool success = user.HtmlMail;
            MailTemplateItem template = _userController.Value.GetMailTemplate(user.UserId, "AzureTransitionToAzurePlanLetter");
            string from = template.From;
            string cc = template.CC;
            string subject = template.Subject;
            string body = success ? template.HtmlBody : template.TextBody;

            AzureTransitionToAzurePlanLetter model = new AzureTransitionToAzurePlanLetter
            {
                OrganizationName = organizationName,
                IsSuccess = string.IsNullOrEmpty(errorMessage),
                ErrorMessage = errorMessage,
                IsWarning = isWarning
            };

            // The suffix is added before template evaluation. For example, the subject "Azure
            // plan" becomes "Azure plan WITH FAIL" and is then evaluated as a whole.
            if (!model.IsSuccess)
            {
                subject += " WITH FAIL";
            }

            // The same replacement keys are applied to the subject and to the body.
            TemplateHashtable replaceKeys = model.GetTemplateHashtable(_userController.Value, _organizationController.Value);
            subject = _packageController.Value.EvaluateTemplate(subject, replaceKeys);
            body = _packageController.Value.EvaluateTemplate(body, replaceKeys);
            MailPriority priority = template.Priority;

            _taskManager.Value.WriteParameter("from", from);
            _taskManager.Value.WriteParameter("email", email);
            _taskManager.Value.WriteParameter("subject", subject);

            // The global mail CSS settings come from the package owner, not from the recipient.
            int result = _mailHelper.Value.SendMessage(from, email, cc, subject, body, _userController.Value.GetUserGlobalMailCSSSettings(user.UserId), priority, success);

            // A result of 0 counts as sent; any other code is logged as an error.
            if (result == 0)
            {
                _taskManager.Value.Write("SendMessage OK");
            }
            else
            {
                _taskManager.Value.WriteError("SendMessage error ", "error code", result.ToString());
            }

            _taskManager.Value.WriteParameter("", result);
            _taskManager.Value.Write("End SendMessage");
        }
    }
}
