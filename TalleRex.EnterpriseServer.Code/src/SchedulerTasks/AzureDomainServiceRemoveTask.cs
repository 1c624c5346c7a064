/*
 * Removes an organization's Azure AD Domain Services instance as a one-off scheduled job,
 * optionally together with its virtual network and resource group. It follows the same sequence as
 * the creation job. It reads and logs the parameters, resolves the organization and owner, calls
 * the controller, and mails the owner. Here the controller returns a result object, and on failure
 * its error codes become the mail's error text. The finally block clears
 * DomainServiceRemovePending and deletes the schedule, so the job runs once regardless of outcome.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    public class AzureDomainServiceRemoveTask : SchedulerTask
    {
        public const string ScheduleTaskId = "SCHEDULE_TASK_REMOVE_AZURE_DOMAIN_SERVICE";
        public const string ItemIDParameter = "ITEM_ID";
        public const string ManagedDomainParameter = "MANAGED_DOMAIN";
        /// <summary>
        /// This flag is passed straight to RemoveAzureADDomainService. Its value must be text that
        /// bool.Parse accepts, such as "True" or "false".
        /// </summary>
        public const string RemoveVirtualNetwotkAndResourceGroupParameter = "REMOVE_VN_AND_RESOURCEGROUP";

        private readonly IDataProvider _dataProvider;
        private readonly Defer<IMailHelper> _mailHelper;
        private readonly ITaskManager _taskManager;
        private readonly SecurityContext _securityContext;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IPackageController> _packageController;
        private readonly Defer<IAzureSubscriptionsController> _azureSubscriptionsController;
        private readonly Defer<IUserController> _userController;

        public AzureDomainServiceRemoveTask(
            SecurityContext securityContext,
            Defer<IOrganizationController> organizationController,
            Defer<IPackageController> packageController,
            Defer<IAzureSubscriptionsController> azureSubscriptionsController,
            Defer<IUserController> userController,
            ITaskManager taskManager,
            Defer<IMailHelper> mailHelper,
            IDataProvider dataProvider)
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

        public override async Task DoWorkAsync()
        {
            // Awaiting a completed task continues synchronously, so the body runs as blocking
            // calls.
            await Task.CompletedTask;

            // These are declared outside the try so that the catch and finally blocks can use
            // whatever was resolved before a failure. itemId stays 0 if ITEM_ID does not parse.
            Organization org = null;
            string managedDomain = null;
            string email = null;
            UserInfo user = null;
            int itemId = 0;
            try
            {
                _taskManager.Write("Start AzureDomainServiceRemoveTask");

                var bgTask = _taskManager.TopTask;

                itemId = int.Parse(bgTask.GetParamValue(ItemIDParameter).ToString());
                managedDomain = bgTask.GetParamValue(ManagedDomainParameter).ToString();
                // A value bool.Parse cannot read throws before the email is known, so that failure
                // is only logged and no mail is sent.
                var removeVirtualNetworkAndResourceGroup = bool.Parse(bgTask.GetParamValue(RemoveVirtualNetwotkAndResourceGroupParameter).ToString());

                _taskManager.WriteParameter("itemId", itemId);
                _taskManager.WriteParameter("managedDomain", managedDomain);
                _taskManager.WriteParameter("removeVirtualNetworkAndResourceGroup", removeVirtualNetworkAndResourceGroup);

                org = _organizationController.Value.GetOrganization(itemId);
                user = _packageController.Value.GetPackageOwner(org.PackageId);
                email = user.Email;

                _taskManager.WriteParameter("customer", user.Username);

                // Unlike the creation job, a failed removal is reported through the returned
                // result rather than only by an exception.
                var removeAzureADDomainServiceResult = _azureSubscriptionsController.Value.RemoveAzureADDomainService(
                    itemId,
                    removeVirtualNetworkAndResourceGroup);

                var orgName = _organizationController.Value
                    .GetOrganizationDisplayNameForReports(org.Id);
                // On failure, every error code is followed by "; " and a newline and joined into
                // one string, so codes X and Y become "X; \nY; \n". On success, null is passed,
                // which selects the success letter.
                SendMessage(user, email, orgName, managedDomain,
                    removeAzureADDomainServiceResult.IsSuccess ? null : removeAzureADDomainServiceResult.ErrorCodes.Aggregate("", (s, s1) => s + s1 + "; \n"));
            }
            catch (OperationCanceledException)
            {
                // Cancellation propagates without a mail, while the finally block still resets the
                // pending flag and deletes the schedule.
                throw;
            }
            catch (Exception ex)
            {
                // The failure is logged; a mail goes out only once the owner's email is known.
                _taskManager.WriteError(ex);
                // A non-empty email means org and user were resolved before the failure, so org.Id
                // is available here.
                if (!string.IsNullOrEmpty(email))
                {
                    var orgName = _organizationController.Value
                        .GetOrganizationDisplayNameForReports(org.Id);
                    SendMessage(user, email, orgName, managedDomain, ex.Message);
                }
            }
            finally
            {
                // If loading or saving the settings throws, the log line and the schedule deletion
                // after it are skipped.
                var o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                o365Settings.OrganizationAzureSettings.DomainServiceRemovePending = false;
                _organizationController.Value.UpdateOrganizationO365Settings(itemId, o365Settings);
                _taskManager.Write("End AzureDomainServiceRemoveTask");
                // The schedule is deleted under the current security context's user, so the
                // removal job does not run again.
                _dataProvider.DeleteSchedule(_securityContext.User.UserId, _taskManager.TopTask.ScheduleId);
            }
        }

        /// <summary>
        /// Sends the removal notification to the owner, using the HTML or text body according to
        /// the user's HtmlMail setting. IsSuccess is true exactly when errorMessage is null or
        /// empty. A failure adds " WITH FAIL" to the subject before placeholders are evaluated, and
        /// a nonzero send code is logged as an error.
        /// </summary>
        private void SendMessage(UserInfo user, string email, string organizationName, string managedDomain, string errorMessage)
        {
            _taskManager.Write("SendMessage");
            var htmlMail = user.HtmlMail;
            var template = _userController.Value.GetMailTemplate(user.UserId, "AzureDomainServiceRemoveNotificationLetter");

            var from = template.From;
            var cc = template.CC;
            var subject = template.Subject;
            var body = htmlMail ? template.HtmlBody : template.TextBody;

            var target = new AzureDomainServiceCreateNotificationLetter()
            {
                OrganizationName = organizationName,
                ManagedDomain = managedDomain,
                IsSuccess = string.IsNullOrEmpty(errorMessage),
                ErrorMessage = errorMessage
            };

            if (!target.IsSuccess)
            {
                subject += " WITH FAIL";
            }

            // The hashtable built from the letter model supplies placeholder values for both the
            // subject and the body.
            var hashTable = target.GetTemplateHashtable(_userController.Value, _organizationController.Value);

            subject = _packageController.Value.EvaluateTemplate(subject, hashTable);
            body = _packageController.Value.EvaluateTemplate(body, hashTable);

            var priority = template.Priority;
            _taskManager.WriteParameter("from", from);
            _taskManager.WriteParameter("email", email);
            _taskManager.WriteParameter("subject", subject);

            var error = _mailHelper.Value.SendMessage(from, email, cc, subject, body,
                _userController.Value.GetUserGlobalMailCSSSettings(user.UserId), priority, htmlMail,
                null, null, null, null);
            // Zero is the only return value treated as a successful send.
            if (0 == error)
            {
                _taskManager.Write("SendMessage OK");
            }
            else
            {
                _taskManager.WriteError("SendMessage error ", "error code", error.ToString());
            }

            _taskManager.WriteParameter("", error);
            _taskManager.Write("End SendMessage");
        }
    }
}
