/*
 * Scheduled task that mails a cost report for each Azure subscription whose consumed cost has
 * passed its budget but not yet the suspend threshold. It reads the admin addresses, customer item
 * id and admin-notify flag from the top task. It then loads the package owner and the owner's
 * AzureBillingPolicy setting, and asks the inherited GenerateReports for pairs of report and
 * spreadsheet bytes. Reports are filtered by cost and then by SendReportPolicy. Each remaining
 * report is rendered from the AzureBudgetExceedLetter template and sent through the inherited
 * SendMessage. Any exception ends the run and is written to the task log.
 */
using System;
using System.Linq;
using TalleRex.Core.Common.Enums;
using TalleRex.CoreBase;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.Azure;
using TalleRex.CoreEnterpriseServer.Base.MailTemplate.Models;
using TalleRex.CoreEnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;

namespace TalleRex.EnterpriseServer
{
    public class AzureBudgetExceedTask : AzureBudgetWarningTask
    {
        private readonly Lazy<IPackageController> _packageController;
        private readonly Lazy<IUserController> _userController;
        private readonly Lazy<IOrganizationController> _organizationController;
        private readonly Lazy<IAzureSubscriptionsController> _azureSubscriptionsController;
        private readonly Lazy<ITaskManager> _taskManager;
        /// <summary>
        /// Parameter keys read from the top task; the suspend task reads the same keys.
        /// </summary>
        private static readonly string ADMIN_EMAIL_ADDRESSES_TO_NOTIFY = "ADMIN_EMAIL_ADDRESSES_TO_NOTIFY";
        private static readonly string CUSTOMER_ITEM_ID = "CUSTOMER_ITEM_ID";
        private static readonly string NOTIFY_ON_ADMIN = "NOTIFY_ON_ADMIN";

        public AzureBudgetExceedTask(
            Lazy<IPackageController> packageController,
            Lazy<IUserController> userController,
            Lazy<IOrganizationController> organizationController,
            Lazy<IAzureSubscriptionsController> azureSubscriptionsController,
            Lazy<ITaskManager> taskManager,
            Lazy<IMailHelper> mailHelper
            )
            : base(packageController, userController, organizationController, azureSubscriptionsController, taskManager, mailHelper)
        {
            _azureSubscriptionsController = azureSubscriptionsController;
            _packageController = packageController;
            _userController = userController;
            _organizationController = organizationController;
            _azureSubscriptionsController = azureSubscriptionsController;
            _taskManager = taskManager;
        }

        public override void DoWork()
        {
            try
            {
                _taskManager.Value.Write("Start AzureBudgetExceedTask");
                BackgroundTask topTask = _taskManager.Value.TopTask;

                string adminEmails = topTask.GetParamValue(ADMIN_EMAIL_ADDRESSES_TO_NOTIFY).ToString();
                int customerId = int.Parse(topTask.GetParamValue(CUSTOMER_ITEM_ID).ToString());
                bool notifyToAdmin = bool.Parse(topTask.GetParamValue(NOTIFY_ON_ADMIN).ToString());

                _taskManager.Value.WriteParameter("adminEmails", adminEmails);
                _taskManager.Value.WriteParameter("customerItemId", customerId);
                _taskManager.Value.WriteParameter("notifyToAdmin", notifyToAdmin);

                CoreEnterpriseServer.UserInfo user = _packageController.Value.GetPackageOwner(topTask.PackageId);
                _taskManager.Value.WriteParameter("user", user.Username);

                // AzureBillingPolicy is a semicolon-separated string. Field 0 must parse as an int
                // and is passed to GenerateReports, while SendReportPolicy reads field 6 of the
                // same string.
                var userSetting = _userController.Value.GetUserSettings(user.UserId, "AzurePolicy")["AzureBillingPolicy"];
                var globalSendOnBudgetExceedings = int.Parse(userSetting.Split(';')[0]);

                // Keeps reports where Budget < ConsumedCost < Budget × SuspendPercentage / 100.
                // With Budget 1000 and SuspendPercentage 120 the upper limit is 1200, so a cost of
                // 1100 is kept while 900 and 1250 are not. The 100d divisor keeps the percentage
                // fractional instead of integer-divided.
                var reports = GenerateReports(globalSendOnBudgetExceedings, topTask.PackageId, customerId).Where(r => r.Item1.Budget < r.Item1.ConsumedCost && r.Item1.Budget * (r.Item1.SuspendPercentage / 100d) > r.Item1.ConsumedCost).Where(r => SendReportPolicy(r.Item1.OrganizationItemId, userSetting)).ToArray();

                // The try wraps the whole loop, so an exception on one report stops every report
                // after it.
                foreach (Tuple<ConsumedReport, byte[]> item in reports)
                {

                    // The template is looked up for each report under the package owner, and the
                    // owner's HtmlMail setting chooses the HTML or text body.
                    var template = _userController.Value.GetMailTemplate(user.UserId, EmailTypes.AzureBudgetExceedLetter.ToString());
                    var isHtml = user.HtmlMail;
                    var report = item.Item1;
                    var p = AzureBudgetLetterExtension.GetModel(report, EmailTypes.AzureBudgetExceedLetter.ToString());
                    string subject = template.Subject;
                    string body = isHtml ? template.HtmlBody : template.TextBody;
                    // The attachment name is built from the letter model. The report bytes in
                    // Item2 go with it to SendMessage, together with the admin addresses and the
                    // notify flag.
                    var filename = $"Report_{p.OrganizationName}_{p.Period}.xlsx";

                    var templateHashtable = StatementModelExtension.GetTemplateHashtable(p, _userController.Value, _organizationController.Value);
                    subject = _packageController.Value.EvaluateTemplate(subject, templateHashtable);
                    body = _packageController.Value.EvaluateTemplate(body, templateHashtable);

                    SendMessage(user, subject, body, isHtml, notifyToAdmin, adminEmails, report, filename, item.Item2, template);
                }

            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
            }
            // This line is outside the try, so the end marker is logged after both success and a
            // caught error.
            _taskManager.Value.Write("End AzureBudgetExceedTask");
        }

        /// <summary>
        /// Decides per organization whether the exceed alert goes out. Yes and ForceYes send the
        /// alert, and every other setting except Custom suppresses it. With Custom, field 6 of the
        /// user policy decides: "1;0;0;0;0;0;1" sends, any value other than "1" does not, and a
        /// policy with fewer than seven fields sends.
        /// </summary>
        private bool SendReportPolicy(int organizationItemId, string userAzurePolicySetting)
        {
            var organizationSettings = _organizationController.Value.GetOrganizationO365Settings(organizationItemId);
            if (organizationSettings.OrganizationAzureSettings.SendBudgetExceedAlert == AlertSetting.Custom)
            {
                var userPolicy = userAzurePolicySetting.Split(';');
                return userPolicy.Length > 6 ? userPolicy[6] == "1" : true;
            }

            return organizationSettings.OrganizationAzureSettings.SendBudgetExceedAlert == AlertSetting.Yes || organizationSettings.OrganizationAzureSettings.SendBudgetExceedAlert == AlertSetting.ForceYes;
        }
    }
}
