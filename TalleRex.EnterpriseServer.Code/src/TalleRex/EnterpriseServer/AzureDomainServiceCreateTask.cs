/*
 * Runs a one-off job that creates an Azure AD domain service, with its virtual network and
 * subnets, for an organization. It then tells the package owner by mail whether it worked. DoWork
 * reads every setting from the running task's parameters, looks up the organization and its owner,
 * calls the Azure controller and mails a success letter. If anything throws, it mails a failure
 * letter with the exception message, provided the owner's address was already known. Whatever
 * happens, the finally block clears the organization's pending flag for domain service creation
 * and deletes the schedule.
 */
using System;
using System.Net.Mail;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.MailTemplate;
using TalleRex.EnterpriseServer.MailTemplate.Models;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.EnterpriseServer
{
    public class AzureDomainServiceCreateTask : SchedulerTask
    {
        /// <summary>
        /// Identifies this scheduled task; the constants below name the parameters DoWork reads
        /// from it.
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

        public override void DoWork()
        {
            // Declared outside the try so the catch and finally can use them. itemId stays 0 until
            // the ITEM_ID parameter has been parsed.
            string managedDomain = null;
            Organization org = null;
            string email = null;
            UserInfo owner = null;
            var itemId = 0;

            try
            {
                TaskManager.Write("Start AzureDomainServiceCreateTask");

                BackgroundTask topTask = TaskManager.TopTask;

                itemId = int.Parse(topTask.GetParamValue(ItemIDParameter).ToString());
                var azureLocation = topTask.GetParamValue(AzureLocationParameter).ToString();
                managedDomain = topTask.GetParamValue(ManagedDomainParameter).ToString();
                var resourceGroupName = topTask.GetParamValue(ResourceGroupNameParameter).ToString();
                var virtualNetworkName = topTask.GetParamValue(VirtualNetworkNameParameter).ToString();
                var virtualNetworkAddressSpace = topTask.GetParamValue(VirtualNetworkAddressSpaceParameter).ToString();
                var domainServiceSubnetName = topTask.GetParamValue(DomainServiceSubnetNameParameter).ToString();
                var domainServiceSubnetAddressRange = topTask.GetParamValue(DomainServiceSubnetAddressRangeParameter).ToString();
                var workloadSubnetAddressRange = topTask.GetParamValue(WorkloadSubnetAddressRangeParameter).ToString();

                TaskManager.WriteParameter("itemId", itemId);
                TaskManager.WriteParameter("azureLocation", azureLocation);
                TaskManager.WriteParameter("managedDomain", managedDomain);
                TaskManager.WriteParameter("resourceGroupName", resourceGroupName);
                TaskManager.WriteParameter("virtualNetworkName", virtualNetworkName);
                TaskManager.WriteParameter("virtualNetworkAddressSpace", virtualNetworkAddressSpace);
                TaskManager.WriteParameter("domainServiceSubnetName", domainServiceSubnetName);
                TaskManager.WriteParameter("domainServiceSubnetAddressRange", domainServiceSubnetAddressRange);
                TaskManager.WriteParameter("workloadSubnetAddressRange", workloadSubnetAddressRange);

                org = OrganizationController.GetOrganization(itemId);
				owner = PackageController.GetPackageOwner(org.PackageId);
				// email is set only after both the organization and the owner were loaded. A
				// non-empty email in the catch therefore also means org and owner are there for
				// the failure letter.
				email = owner.Email;

                TaskManager.WriteParameter("customer", owner.Username);

                // The workload subnet name is fixed as "Workloads"; only its address range comes
                // from the task parameters.
                AzureSubscriptionsController.CreateAzureADDomainService(itemId, azureLocation, managedDomain, resourceGroupName, 
                    virtualNetworkName, virtualNetworkAddressSpace, domainServiceSubnetName, "Workloads", 
                    domainServiceSubnetAddressRange, workloadSubnetAddressRange);

                // A null error message makes SendMessage build the success variant of the letter.
                SendMessage(owner, email, org.Name, managedDomain, null);
            }
            catch (Exception ex)
            {
                //catch global exception
                if (!String.IsNullOrEmpty(email))
                {
                    // This catch writes nothing to the task log. The exception message reaches the
                    // owner only through the failure letter, and only when an address was found.
                    SendMessage(owner, email, org.Name, managedDomain, ex.Message);
                }
            }
            finally
            {
                // Runs on success and failure alike, so the pending flag is cleared even when
                // creation threw. The update is saved back before the schedule is removed.
                var orgSettings = OrganizationController.GetOrganizationO365Settings(itemId);
                orgSettings.OrganizationAzureSettings.DomainServiceCreatePending = false;
                OrganizationController.UpdateOrganizationO365Settings(itemId, orgSettings);

                TaskManager.Write("End AzureDomainServiceCreateTask");

                // Deleting its own schedule makes the job run once; the deletion is made as the
                // current security context's user.
                DataProvider.DeleteSchedule(SecurityContext.User.UserId, TaskManager.TopTask.ScheduleId);
            }
        }

        /// <summary>
        /// Builds the notification from the owner's template. IsSuccess is true when errorMessage
        /// is null or empty. On failure, " WITH FAIL" is appended to the subject before template
        /// evaluation. No attachments or label id are passed to the mailer.
        /// </summary>
        private void SendMessage(UserInfo user, string email, string organizationName, string managedDomain, string errorMessage)
        {
            TaskManager.Write("SendMessage");

            bool isHtml = user.HtmlMail;

            var mailAccount = UserController.GetMailTemplate(user.UserId, TemplateName.AzureDomainServiceCreateNotificationLetter);
            var from = mailAccount.From;
            var cc = mailAccount.CC;
            var subject = mailAccount.Subject;
            var body = isHtml ? mailAccount.HtmlBody : mailAccount.TextBody;
            var model = new AzureDomainServiceCreateNotificationLetter
            {
                OrganizationName = organizationName,
                ManagedDomain = managedDomain,
                IsSuccess = String.IsNullOrEmpty(errorMessage),
                ErrorMessage = errorMessage
            };
            if (!model.IsSuccess)
            {
                subject += " WITH FAIL";
            }
            var priority = mailAccount.Priority;
            var templateHashtable = model.GetTemplateHashtable();

            subject = PackageController.EvaluateTemplate(subject, templateHashtable);
            body = PackageController.EvaluateTemplate(body, templateHashtable);

            TaskManager.WriteParameter("from", from);
            TaskManager.WriteParameter("email", email);
            TaskManager.WriteParameter("subject", subject);

            int result = MailHelper.SendMessage(
                from,
                email,
                cc,
                subject,
                body,
                UserController.GetUserGlobalMailCSSSettings(user.UserId),
                priority,
                isHtml,
                null,
                null);

            if (result == 0)
                TaskManager.Write("SendMessage OK");
            else
                TaskManager.WriteError("SendMessage error ", "error code", result.ToString());

            // The raw mail result code is logged under an empty parameter name, whether the send
            // succeeded or not.
            TaskManager.WriteParameter("", result);
            TaskManager.Write("End SendMessage");
        }
    }
}
