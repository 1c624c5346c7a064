/*
 * Mails warnings for Azure subscriptions whose consumed cost has passed their budget but not yet
 * the suspend threshold. DoWork reads the task parameters and takes the invoice type from the
 * first ';'-separated field of the owner's AzureBillingPolicy setting. The inherited
 * GenerateReports then builds one report per subscription together with its spreadsheet data.
 * Reports in the warning band that SendReportPolicy allows become letters from the exceed
 * template. These go to the inherited SendMessage along with the admin options. An exception
 * anywhere is logged and ends the run, so later reports are skipped.
 */
using TalleRex.Providers.HostedSolution;
using System;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.MailTemplate;
using TalleRex.EnterpriseServer.MailTemplate.Models;
using TalleRex.Providers.Common.Enums;

namespace TalleRex.EnterpriseServer
{
    public class AzureBudgetExceedTask : AzureBudgetWarningTask
    {
        private static readonly string ADMIN_EMAIL_ADDRESSES_TO_NOTIFY = "ADMIN_EMAIL_ADDRESSES_TO_NOTIFY";
        private static readonly string CUSTOMER_ITEM_ID = "CUSTOMER_ITEM_ID";
        private static readonly string NOTIFY_ON_ADMIN = "NOTIFY_ON_ADMIN";

        public override void DoWork()
        {
            try
            {
                TaskManager.Write("Start AzureBudgetExceedTask");

                var taskParameters = TaskManager.TopTask;

                var adminEmails = taskParameters.GetParamValue(ADMIN_EMAIL_ADDRESSES_TO_NOTIFY).ToString();
                var customerItemId = int.Parse(taskParameters.GetParamValue(CUSTOMER_ITEM_ID).ToString());
                var notifyToAdmin = bool.Parse( taskParameters.GetParamValue(NOTIFY_ON_ADMIN).ToString());

                TaskManager.WriteParameter("adminEmails", adminEmails);
                TaskManager.WriteParameter("customerItemId", customerItemId);
                TaskManager.WriteParameter("notifyToAdmin", notifyToAdmin);

                var packageOwner = PackageController.GetPackageOwner(taskParameters.PackageId);
                TaskManager.WriteParameter("user", packageOwner.Username);

                var userSetting = UserController.GetUserSettings(packageOwner.UserId, UserSettings.AZURE_POLICY)["AzureBillingPolicy"];
                // int.Parse throws if the first field is empty or not numeric, which ends the run
                // through the catch.
                var invoiceType = int.Parse(userSetting.Split(';')[0]);
                var consumedReports = GenerateReports(invoiceType, taskParameters.PackageId, customerItemId);

                // Keeps only the band between the budget and the suspend level. With Budget 100
                // and SuspendPercentage 150, a cost of 120 passes (100 < 120 and 150 > 120). A
                // cost of 90 is under budget and 160 is past the suspend level. A cost of exactly
                // 100 or 150 fails its strict comparison.
                var reports = consumedReports.Where(r => r.Item1.Budget < r.Item1.ConsumedCost 
                                                         && r.Item1.Budget * (r.Item1.SuspendPercentage/100.0D) > r.Item1.ConsumedCost
                                                         && SendReportPolicy(r.Item1.OrganizationItemId, userSetting)).ToArray();

                foreach (var report in reports)
                {

                    // The template is read again for every report. The subject and body are filled
                    // from that report's model, and the attachment name uses its organization name
                    // and period.
                    var mailTemplate = UserController.GetMailTemplate(packageOwner.UserId, TemplateName.AzureBudgetExceedLetter);
                    var userHtmlMail = packageOwner.HtmlMail;

                    var userReport = report.Item1;
                    var model = userReport.GetModel(TemplateName.AzureBudgetExceedLetter);
                    var subject = mailTemplate.Subject;
                    var body = userHtmlMail ? mailTemplate.HtmlBody : mailTemplate.TextBody;
                    var userAttachmentName = $"Report_{model.OrganizationName}_{model.Period}.xlsx";

                    var templateHashtable = model.GetTemplateHashtable();

                    subject = PackageController.EvaluateTemplate(subject, templateHashtable);
                    body = PackageController.EvaluateTemplate(body, templateHashtable);

                    SendMessage(packageOwner, subject, body, userHtmlMail, notifyToAdmin, adminEmails, userReport, userAttachmentName, report.Item2, mailTemplate);
                 }
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
            }

            TaskManager.Write("End AzureBudgetExceedTask");
        }

        /// <summary>
        /// Decides per organization whether exceed alerts go out. When the organization defers to
        /// the reseller's user setting, the seventh ';'-separated field of the policy string
        /// decides: "1" sends and anything else does not. A string with six or fewer fields also
        /// sends. In every other case only Yes and UserDefinedAlertDetermine send.
        /// </summary>
        private bool SendReportPolicy(int organizationItemId, string userAzurePolicySetting)
        {
            var organizationSettings = OrganizationController.GetOrganizationO365Settings(organizationItemId);

            if (organizationSettings.OrganizationAzureSettings.SendBudgetExceedAlert == AlertSetting.UserDefinedDefinedByReseller)
            {
                var userSettings = userAzurePolicySetting.Split(';');
                return userSettings.Length <= 6 || userSettings[6] == "1";
            }
            return organizationSettings.OrganizationAzureSettings.SendBudgetExceedAlert == AlertSetting.Yes
                   || organizationSettings.OrganizationAzureSettings.SendBudgetExceedAlert == AlertSetting.UserDefinedAlertDetermine;
        }
    }
}
