/*
 * Sends budget-exceeded alerts for the Azure organizations under a package, reusing the report
 * generation and mail sending of AzureBudgetWarningTask. It reads the admin addresses, customer
 * item id and admin-notify flag from the task, and takes the billing period from the package
 * owner's Azure billing policy. It then generates one report per organization through
 * GenerateReports. A report is kept only when consumed cost is above budget, the organization's
 * alert setting allows it and HasLiveAzureSubscription passes. Each kept report fills the owner's
 * "AzureBudgetExceedLetter" template, is uploaded and is mailed with the report attached. An
 * exception stops the loop and is logged, so organizations not yet reached get no mail in that
 * run.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.Common.Enums;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.EnterpriseServer.Code.Reports;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    public class AzureBudgetExceedTask : AzureBudgetWarningTask
    {
        /// <summary>
        /// Task parameter name holding the admin addresses that are passed on to SendMessage.
        /// </summary>
        private static readonly string ADMIN_EMAIL_ADDRESSES_TO_NOTIFY = "ADMIN_EMAIL_ADDRESSES_TO_NOTIFY";

        private static readonly string CUSTOMER_ITEM_ID = "CUSTOMER_ITEM_ID";

        private static readonly string NOTIFY_ON_ADMIN = "NOTIFY_ON_ADMIN";

        private readonly Defer<IOrganizationController> _organizationController;

        private readonly Defer<IPackageController> _packageController;

        private readonly ITaskManager _taskManager;

        private readonly Defer<IUserController> _userController;

        private readonly IAzureChartsController _azureChartsController;

        /// <summary>
        /// Every dependency is forwarded to the base constructor; the ones this class calls
        /// directly are also kept in its own fields.
        /// </summary>
        public AzureBudgetExceedTask(Defer<IPackageController> packageController,
                                     Defer<IUserController> userController,
                                     Defer<IOrganizationController> organizationController,
                                     Defer<IAzureSubscriptionsController> azureSubscriptionsController,
                                     ITaskManager taskManager,
                                     Defer<IMailHelper> mailHelper,
                                     IAzureChartsController azureChartsController,
                                     Defer<IReportBlobService> reportBlobService)
            : base(packageController, userController, organizationController, azureSubscriptionsController, taskManager, mailHelper, azureChartsController, reportBlobService)
        {
            _packageController = packageController;
            _userController = userController;
            _organizationController = organizationController;
            _taskManager = taskManager;
            _azureChartsController = azureChartsController;
        }

        public override async Task DoWorkAsync()
        {
            try
            {
                _taskManager.Write("Start AzureBudgetExceedTask");
                var topTask = _taskManager.TopTask;
                var adminEmails = topTask.GetParamValue(AzureBudgetExceedTask.ADMIN_EMAIL_ADDRESSES_TO_NOTIFY).ToString();
                var customerItemId = int.Parse(topTask.GetParamValue(AzureBudgetExceedTask.CUSTOMER_ITEM_ID).ToString(),
                                               global::System.Globalization.CultureInfo.InvariantCulture);
                // bool.Parse accepts only true or false text, so any other value throws and ends
                // the run in the catch below.
                var notifyToAdmin = bool.Parse(topTask.GetParamValue(AzureBudgetExceedTask.NOTIFY_ON_ADMIN).ToString());

                _taskManager.WriteParameter("adminEmails", adminEmails);
                _taskManager.WriteParameter("customerItemId", customerItemId);
                _taskManager.WriteParameter("notifyToAdmin", notifyToAdmin);

                var user = _packageController.Value.GetPackageOwner(topTask.PackageId);
                _taskManager.WriteParameter("user", user.Username);

                // The billing policy is a semicolon-separated string whose first field is the
                // billing period in days, so "30;..." gives 30; a non-numeric first field throws.
                var userSetting = _userController.Value.GetUserSettings(user.UserId, UserSettings.AZURE_POLICY)[UserSettings.AZURE_BILLING_POLICY];
                var billingPeriodDays = int.Parse(userSetting.Split(';')[0],
                                                  global::System.Globalization.CultureInfo.InvariantCulture);
                var reports = GenerateReports(billingPeriodDays, topTask.PackageId, customerItemId);

                // The filters run in order for each report, so organization settings are read only
                // for over-budget reports and the subscription check runs only for those the
                // policy allows. The comparison is strict: a budget of 100 with a consumed cost of
                // exactly 100 sends nothing.
                var reportsForWarning = reports.Where(r => r.Report.Budget < r.Report.ConsumedCost)
                                               .Where(r => SendReportPolicy(r.Report.OrganizationItemId, userSetting))
                                               .Where(r => HasLiveAzureSubscription(r.Report.OrganizationItemId, r.Report.OrganizationName)).ToArray();
                foreach (var reportForWarning in reportsForWarning)
                {
                    // The template and the owner's HTML preference are looked up again for each
                    // report.
                    var mailTemplate = _userController.Value.GetMailTemplate(
                        user.UserId, "AzureBudgetExceedLetter");
                    var isHtml = user.HtmlMail;
                    var report = reportForWarning.Report;
                    var model = report.GetModel("AzureBudgetExceedLetter");
                    var subject = mailTemplate.Subject;
                    var body = isHtml ? mailTemplate.HtmlBody : mailTemplate.TextBody;
                    var fileName = $"Report_{model.OrganizationName}_{model.Period}.xlsx";
                    // The same hashtable fills the placeholders in both the subject and the body.
                    var hashtable = model.GetTemplateHashtable<AzureBudgetLetter>(_userController.Value, _organizationController.Value);
                    subject = _packageController.Value.EvaluateTemplate(subject, hashtable);
                    body = _packageController.Value.EvaluateTemplate(body, hashtable);

                    var orgId = reportForWarning.Report.OrganizationItemId;
                    var orgDisplayName = _organizationController.Value.GetOrganizationDisplayNameForReports(orgId);
                    // The upload is awaited before the mail is sent, and the same stream is then
                    // attached to the message.
                    await ReportBlobUploadHelper.TryUploadAsync(
                        ReportBlobService.Value,
                        user.UserId,
                        reportForWarning.Stream,
                        "azure-budget-exceed",
                        orgId,
                        orgDisplayName,
                        "azure-budget-exceed");

                    // notifyToAdmin and adminEmails are passed through unchanged to the base
                    // SendMessage.
                    this.SendMessage(user, subject, body, isHtml, notifyToAdmin, adminEmails, report, fileName, reportForWarning.Stream, mailTemplate);
                    _taskManager.Write("Warning email for '" + model.OrganizationName + "' sent");
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }

            // Logged after both success and a logged error, but not after a rethrown cancellation.
            _taskManager.Write("End AzureBudgetExceedTask");
        }

        /// <summary>
        /// An organization value of SystemPolicy defers to the user's Azure policy string. In that
        /// case the alert is sent only when the seventh field is "1", or by default when the string
        /// has fewer than seven fields. NotDefined or Yes send, and any other value does not.
        /// </summary>
        private bool SendReportPolicy(int organizationItemId, string userAzurePolicySetting)
        {
            var organizationSettings = _organizationController.Value.GetOrganizationO365Settings(organizationItemId);

            if (organizationSettings.OrganizationAzureSettings.SendBudgetExceedAlert == AlertSetting.SystemPolicy)
            {
                // For "30;a;b;c;d;e;0" there are seven fields and field 6 is "0", so no alert is
                // sent. For "30;a" there are only two fields, so the alert is sent.
                var userSettingsFields = userAzurePolicySetting.Split(';');
                if (userSettingsFields.Length > 6)
                {
                    return userSettingsFields[6] == "1";
                }

                return true;
            }

            return organizationSettings.OrganizationAzureSettings.SendBudgetExceedAlert == AlertSetting.NotDefined
                   || organizationSettings.OrganizationAzureSettings.SendBudgetExceedAlert == AlertSetting.Yes;
        }
    }
}
