/*
 * Provisions an Azure AD Domain Services instance for an organization as a one-off scheduled job.
 * It reads nine parameters from the top task, logs them, and resolves the organization and its
 * package owner. It then calls CreateAzureADDomainService with a fixed workload subnet name of
 * "Workloads" and mails the owner a success notification. On failure the error is logged and, if
 * the owner's email was already known, a failure mail is sent instead. The finally block clears
 * DomainServiceCreatePending in the organization's O365 settings and deletes the schedule, so the
 * job runs only once whatever the outcome.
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
    public class AzureDomainServiceCreateTask : SchedulerTask
    {
        /// <summary>
        /// The parameter keys below are read from the top task's parameters in DoWorkAsync. Every
        /// one of them must be present, because each value is converted with ToString.
        /// </summary>
        public const string ScheduleTaskId = "SCHEDULE_TASK_CREATE_AZURE_DOMAIN_SERVICE";
        public const string ItemIDParameter = "ITEM_ID";
        public const string AzureLocationParameter = "AZURE_LOCATION";
        public const string ManagedDomainParameter = "MANAGED_DOMAIN";
        public const string ResourceGroupNameParameter = "RESOURCE_GROUP_NAME";
        public const string VirtualNetworkNameParameter = "VN_NAME";
        public const string VirtualNetworkAddressSpaceParameter = "VN_ADDRESS_SPACE";
        public const string DomainServiceSubnetNameParameter = "DS_SUBNET_NAME";
        public const string DomainServiceSubnetAddressRangeParameter = "DS_SUBNET_ADDRESS_RANGE";
        public const string WorkloadSubnetAddressRangeParameter = "WL_SUBNET_ADDRESS_RANGE";

        private readonly IDataProvider _dataProvider;
        private readonly Defer<IMailHelper> _mailHelper;
        private readonly ITaskManager _taskManager;
        private readonly SecurityContext _securityContext;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IPackageController> _packageController;
        private readonly Defer<IAzureSubscriptionsController> _azureSubscriptionsController;
        private readonly Defer<IUserController> _userController;

        public AzureDomainServiceCreateTask(
            SecurityContext securityContext,
            Defer<IOrganizationController> organizationController,
            Defer<IPackageController> packageController,
            Defer<IAzureSubscriptionsController> azureSubscriptionsController,
            Defer<IUserController> userController,
            ITaskManager taskManager,
            Defer<IMailHelper> mailHelper,
            IDataProvider dataProvider)
        {
            _dataProvider = dataProvider;
            _mailHelper = mailHelper;
            _taskManager = taskManager;
            _securityContext = securityContext;
            _organizationController = organizationController;
            _packageController = packageController;
            _azureSubscriptionsController = azureSubscriptionsController;
            _userController = userController;
        }

        public override async Task DoWorkAsync()
        {
            await Task.CompletedTask;

            // These are declared outside the try so that the catch and finally blocks can use
            // whatever was resolved before a failure. If ITEM_ID never parses, itemId stays 0.
            string managedDomain = null;
            Organization org = null;
            string email = null;
            UserInfo user = null;
            int itemId = 0;
            try
            {
                _taskManager.Write("Start AzureDomainServiceCreateTask");
                var bgTask = _taskManager.TopTask;

                // int.Parse throws on non-numeric text such as "abc". Because this happens before
                // the email is known, such a failure is only logged and no mail is sent.
                itemId = int.Parse(bgTask.GetParamValue(ItemIDParameter).ToString());
                var azureLocation = bgTask.GetParamValue(AzureLocationParameter).ToString();
                managedDomain = bgTask.GetParamValue(ManagedDomainParameter).ToString();
                var resourceGroupName = bgTask.GetParamValue(ResourceGroupNameParameter).ToString();
                var virtualNetworkName = bgTask.GetParamValue(VirtualNetworkNameParameter).ToString();
                var virtualNetworkAddressSpace = bgTask.GetParamValue(VirtualNetworkAddressSpaceParameter).ToString();
                var domainServiceSubnetName = bgTask.GetParamValue(DomainServiceSubnetNameParameter).ToString();
                var domainServiceSubnetAddressRange = bgTask.GetParamValue(DomainServiceSubnetAddressRangeParameter).ToString();
                var workloadSubnetAddressRange = bgTask.GetParamValue(WorkloadSubnetAddressRangeParameter).ToString();

                _taskManager.WriteParameter("itemId", itemId);
                _taskManager.WriteParameter("azureLocation", azureLocation);
                _taskManager.WriteParameter("managedDomain", managedDomain);
                _taskManager.WriteParameter("resourceGroupName", resourceGroupName);
                _taskManager.WriteParameter("virtualNetworkName", virtualNetworkName);
                _taskManager.WriteParameter("virtualNetworkAddressSpace", virtualNetworkAddressSpace);
                _taskManager.WriteParameter("domainServiceSubnetName", domainServiceSubnetName);
                _taskManager.WriteParameter("domainServiceSubnetAddressRange", domainServiceSubnetAddressRange);
                _taskManager.WriteParameter("workloadSubnetAddressRange", workloadSubnetAddressRange);

                org = _organizationController.Value.GetOrganization(itemId);
                user = _packageController.Value.GetPackageOwner(org.PackageId);
                // Email is assigned only after both the organization and the owner have been
                // resolved. A non-empty email in the catch therefore implies that org and user are
                // also set.
                email = user.Email;

                _taskManager.WriteParameter("customer", user.Username);

                // The workload subnet name is not a task parameter. It is always passed as
                // "Workloads", alongside the two address ranges taken from the parameters.
                _azureSubscriptionsController.Value.CreateAzureADDomainService(
                    itemId,
                    azureLocation,
                    managedDomain,
                    resourceGroupName,
                    virtualNetworkName,
                    virtualNetworkAddressSpace,
                    domainServiceSubnetName,
                    "Workloads",
                    domainServiceSubnetAddressRange,
                    workloadSubnetAddressRange);

                var orgName = _organizationController.Value
                    .GetOrganizationDisplayNameForReports(org.Id);
                // A null error message tells SendMessage to build the success letter.
                SendMessage(user, email, orgName, managedDomain, null);
            }
            catch (OperationCanceledException)
            {
                // Cancellation skips the failure mail, but the finally block still clears the
                // pending flag and deletes the schedule.
                throw;
            }
            catch (Exception ex)
            {
                // The failure is logged; failures before the owner's email is read produce no
                // message.
                _taskManager.WriteError(ex);
                // The email check guards against org being null. An exception thrown by
                // SendMessage in the success path also lands here and can lead to a second,
                // failure mail.
                if (!string.IsNullOrEmpty(email))
                {
                    var orgName = _organizationController.Value
                        .GetOrganizationDisplayNameForReports(org.Id);
                    SendMessage(user, email, orgName, managedDomain, ex.Message);
                }
            }
            finally
            {
                // This reads the settings using itemId, which is 0 if parsing failed. If loading
                // or updating the settings throws, the log line and the schedule deletion after it
                // are not reached.
                var o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                o365Settings.OrganizationAzureSettings.DomainServiceCreatePending = false;
                _organizationController.Value.UpdateOrganizationO365Settings(itemId, o365Settings);
                _taskManager.Write("End AzureDomainServiceCreateTask");
                // The schedule is deleted under the current security context's user, which makes
                // the job a single-run operation.
                _dataProvider.DeleteSchedule(_securityContext.User.UserId, _taskManager.TopTask.ScheduleId);
            }
        }

        /// <summary>
        /// Loads the create-notification mail template for the owner and uses the HTML or text body
        /// according to the user's HtmlMail setting. It fills a letter model whose IsSuccess is
        /// true exactly when errorMessage is null or empty, evaluates the subject and body against
        /// the model's hashtable, and sends the mail. A return code of 0 counts as success; any
        /// other code is logged as an error.
        /// </summary>
        private void SendMessage(UserInfo user, string email, string organizationName, string managedDomain, string errorMessage)
        {
            _taskManager.Write("SendMessage");
            var htmlMail = user.HtmlMail;
            var template = _userController.Value.GetMailTemplate(user.UserId, "AzureDomainServiceCreateNotificationLetter");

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

            // The marker is appended before template evaluation, so placeholders in the original
            // subject still resolve. A subject of "Domain service ready" becomes "Domain service
            // ready WITH FAIL".
            if (!target.IsSuccess)
            {
                subject += " WITH FAIL";
            }

            // The hashtable built from the letter model supplies the values used to replace
            // placeholders in both the subject and the body.
            var hashTable = target.GetTemplateHashtable(_userController.Value, _organizationController.Value);

            subject = _packageController.Value.EvaluateTemplate(subject, hashTable);
            body = _packageController.Value.EvaluateTemplate(body, hashTable);

            var priority = template.Priority;
            _taskManager.WriteParameter("from", from);
            _taskManager.WriteParameter("email", email);
            _taskManager.WriteParameter("subject", subject);

            // The four trailing nulls fill the remaining optional arguments of SendMessage.
            var error = _mailHelper.Value.SendMessage(from, email, cc, subject, body,
                _userController.Value.GetUserGlobalMailCSSSettings(user.UserId), priority, htmlMail,
                null, null, null, null);
            if (0 == error)
            {
                _taskManager.Write("SendMessage OK");
            }
            else
            {
                _taskManager.WriteError("SendMessage error ", "error code", error.ToString());
            }

            // The raw return code is logged under an empty parameter name, whether or not the send
            // succeeded.
            _taskManager.WriteParameter("", error);
            _taskManager.Write("End SendMessage");
        }
    }
}
