/*
 * Runs a scheduled job that creates an Azure AD domain service for one organization and mails the
 * package owner about the outcome. DoWork reads nine parameters from the top task, resolves the
 * organization and its package owner, then calls CreateAzureADDomainService. It sends a success
 * letter, or, from the catch block, a failure letter carrying the exception message. The finally
 * block always clears the organization's DomainServiceCreatePending flag and deletes the schedule
 * that started the run. SendMessage fills the "AzureDomainServiceCreateNotificationLetter"
 * template and sends it through the mail helper.
 */
using System;
using System.Linq;
using System.Net.Mail;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.ResultObjects;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.MailTemplate.Models;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;

namespace TalleRex.EnterpriseServer
{
    /// <summary>
    /// Dependencies arrive wrapped in Lazy, so each service is resolved only when its Value is
    /// first read during DoWork or SendMessage.
    /// </summary>
    public class AzureDomainServiceCreateTask : SchedulerTask
    {
        public const string ScheduleTaskId = "SCHEDULE_TASK_CREATE_AZURE_DOMAIN_SERVICE";

        /// <summary>
        /// Keys of the values DoWork reads from the top task. Each value is turned into a string
        /// with ToString, and ITEM_ID is then parsed as an int.
        /// </summary>
        public const string ItemIDParameter = "ITEM_ID";
        public const string AzureLocationParameter = "AZURE_LOCATION";
        public const string ManagedDomainParameter = "MANAGED_DOMAIN";
        public const string ResourceGroupNameParameter = "RESOURCE_GROUP_NAME";
        public const string VirtualNetworkNameParameter = "VN_NAME";
        public const string VirtualNetworkAddressSpaceParameter = "VN_ADDRESS_SPACE";
        public const string DomainServiceSubnetNameParameter = "DS_SUBNET_NAME";
        public const string DomainServiceSubnetAddressRangeParameter = "DS_SUBNET_ADDRESS_RANGE";
        public const string WorkloadSubnetAddressRangeParameter = "WL_SUBNET_ADDRESS_RANGE";

        private readonly Lazy<SecurityContext> _securityContext;
        private readonly Lazy<IOrganizationController> _organizationController;
        private readonly Lazy<IPackageController> _packageController;
        private readonly Lazy<IAzureSubscriptionsController> _azureSubscriptionsController;
        private readonly Lazy<IUserController> _userController;
        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<IMailHelper> _mailHelper;
        private readonly Lazy<IDataProvider> _dataProvider;

        public AzureDomainServiceCreateTask(
            Lazy<SecurityContext> securityContext,
            Lazy<IOrganizationController> organizationController,
            Lazy<IPackageController> packageController,
            Lazy<IAzureSubscriptionsController> azureSubscriptionsController,
            Lazy<IUserController> userController,
            Lazy<ITaskManager> taskManager,
            Lazy<IMailHelper> mailHelper,
            Lazy<IDataProvider> dataProvider)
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

        public override void DoWork()
        {
            // These locals are declared outside the try so the catch and finally blocks can see
            // them. email stays null until the package owner has been resolved, and the catch
            // block relies on that.
            var managedDomain = string.Empty;
            Organization org = null;
            UserInfo user = null;
            string email = null;
            int itemId = 0;

            try
            {
                _taskManager.Value.Write("Start AzureDomainServiceCreateTask");
                var topTask = _taskManager.Value.TopTask;
                // A non-numeric ITEM_ID makes int.Parse throw here, so control goes to the catch
                // block while itemId is still 0. email is still null, so no letter is sent.
                itemId = int.Parse(topTask.GetParamValue(ItemIDParameter).ToString());
                var azureLocation = topTask.GetParamValue(AzureLocationParameter).ToString();
                managedDomain = topTask.GetParamValue(ManagedDomainParameter).ToString();
                var resourceGroupName = topTask.GetParamValue(ResourceGroupNameParameter).ToString();
                var virtualNetworkName = topTask.GetParamValue(VirtualNetworkNameParameter).ToString();
                var virtualNetworkAddressSpace = topTask.GetParamValue(VirtualNetworkAddressSpaceParameter).ToString();
                var domainServiceSubnetName = topTask.GetParamValue(DomainServiceSubnetNameParameter).ToString();
                var domainServiceSubnetAddressRange =
                    topTask.GetParamValue(DomainServiceSubnetAddressRangeParameter).ToString();
                var workloadSubnetAddressRange = topTask.GetParamValue(WorkloadSubnetAddressRangeParameter).ToString();

                // Echoes every input to the task log, so a failed run can be traced back to the
                // values it was given.
                _taskManager.Value.WriteParameter("itemId", itemId);
                _taskManager.Value.WriteParameter("azureLocation", azureLocation);
                _taskManager.Value.WriteParameter("managedDomain", managedDomain);
                _taskManager.Value.WriteParameter("resourceGroupName", resourceGroupName);
                _taskManager.Value.WriteParameter("virtualNetworkName", virtualNetworkName);
                _taskManager.Value.WriteParameter("virtualNetworkAddressSpace", virtualNetworkAddressSpace);
                _taskManager.Value.WriteParameter("domainServiceSubnetName", domainServiceSubnetName);
                _taskManager.Value.WriteParameter("domainServiceSubnetAddressRange", domainServiceSubnetAddressRange);
                _taskManager.Value.WriteParameter("workloadSubnetAddressRange", workloadSubnetAddressRange);

                // The recipient is found through organization, then PackageId, then package owner.
                // The owner's Email later decides whether a failure letter can be sent at all.
                org = _organizationController.Value.GetOrganization(itemId);
                user = _packageController.Value.GetPackageOwner(org.PackageId);
                email = user.Email;
                _taskManager.Value.WriteParameter("customer", user.Username);

                // The workload subnet name is the fixed value "Workloads". Only its address range
                // comes from the task parameters.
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

                // If sending the success letter throws, control passes to the catch block, which
                // then sends a failure letter with that exception's message.
                SendMessage(user, email, org.Name, managedDomain);
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError("AzureDomainServiceCreateTask error ", "error", ex.ToString());
                // email is non-empty only after the owner lookup succeeded, which also means org
                // was loaded, so org.Name can be read here.
                if (!string.IsNullOrEmpty(email))
                    SendMessage(user, email, org.Name, managedDomain, ex.Message);
            }
            finally
            {
                // Runs on both success and failure, so the pending-creation flag is always cleared
                // and the organization is not left marked as in progress.
                var settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                settings.OrganizationAzureSettings.DomainServiceCreatePending = false;
                _organizationController.Value.UpdateOrganizationO365Settings(itemId, settings);
                _taskManager.Value.Write("End AzureDomainServiceCreateTask");

                // Removes the schedule identified by the top task's ScheduleId under the current
                // security user, so this schedule does not fire again.
                _dataProvider.Value.DeleteSchedule(
                    _securityContext.Value.User.UserId,
                    _taskManager.Value.TopTask.ScheduleId);
            }
        }

        /// <summary>
        /// Builds and sends the notification letter. A null or empty errorMessage marks it as a
        /// success; any other text marks it as a failure and is passed into the template model.
        /// </summary>
        private void SendMessage(UserInfo user, string email, string organizationName, string managedDomain, string errorMessage = null)
        {
            _taskManager.Value.Write("SendMessage");
            var isHtml = user.HtmlMail;
            var mailTemplate = _userController.Value.GetMailTemplate(user.UserId,
                "AzureDomainServiceCreateNotificationLetter");
            var from = mailTemplate.From;
            var cc = mailTemplate.CC;
            var subject = mailTemplate.Subject;
            // The user's HtmlMail setting selects both the body variant used here and the isHtml
            // flag passed to the mail helper.
            var body = isHtml ? mailTemplate.HtmlBody : mailTemplate.TextBody;

            var model = new AzureDomainServiceCreateNotificationLetter
            {
                OrganizationName = organizationName,
                ManagedDomain = managedDomain,
                IsSuccess = string.IsNullOrEmpty(errorMessage),
                ErrorMessage = errorMessage
            };

            // The suffix is added before template evaluation, so the failure subject still goes
            // through EvaluateTemplate with the same hashtable as the body.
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
                ,null
                );

            // A status code of 0 counts as sent. Any other code is written to the task log as an
            // error and is not thrown, so DoWork carries on to its finally block.
            if (codeStatus == 0)
                _taskManager.Value.Write("SendMessage OK");
            else
                _taskManager.Value.WriteError("SendMessage error ", "error code", codeStatus.ToString());

            _taskManager.Value.WriteParameter("", codeStatus);
            _taskManager.Value.Write("End SendMessage");
        }
    }
}
