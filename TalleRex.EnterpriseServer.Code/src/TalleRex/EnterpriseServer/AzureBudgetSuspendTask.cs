/*
 * Handles Azure subscriptions whose consumed cost has gone past the suspend threshold. Each one
 * still enabled gets a suspend letter with its report attached, and is suspended when its report
 * asks for it. DoWork reads the task parameters and derives the invoice type from the owner's
 * AzureBillingPolicy setting. It builds reports with the inherited GenerateReports, then filters
 * them and mails through the inherited SendMessage. An exception stops the loop, so later
 * subscriptions are neither mailed nor suspended in that run.
 */
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.MailTemplate;
using TalleRex.EnterpriseServer.MailTemplate.Models;
using System;
using System.Linq;

namespace TalleRex.EnterpriseServer
{
    public class AzureBudgetSuspendTask : AzureBudgetWarningTask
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
                var notifyToAdmin = bool.Parse(taskParameters.GetParamValue(NOTIFY_ON_ADMIN).ToString());

                TaskManager.WriteParameter("adminEmails", adminEmails);
                TaskManager.WriteParameter("customerItemId", customerItemId);
                TaskManager.WriteParameter("notifyToAdmin", notifyToAdmin);

                var packageOwner = PackageController.GetPackageOwner(taskParameters.PackageId);
                TaskManager.WriteParameter("user", packageOwner.Username);

                var userSettings = UserController.GetUserSettings(packageOwner.UserId, UserSettings.AZURE_POLICY);
                var userSetting = userSettings["AzureBillingPolicy"];
                // Only the first ';'-separated field is used here, as the invoice type passed to
                // GenerateReports.
                var invoiceType = int.Parse(userSetting.Split(';')[0]);
                var consumedReports = GenerateReports(invoiceType, taskParameters.PackageId, customerItemId);

                // The threshold is Budget times SuspendPercentage/100.0D, and the 100.0D keeps the
                // division floating point. An integer 150 therefore gives 1.5 rather than 1. With
                // Budget 100 and 150 percent the threshold is 150, so a cost of 160 qualifies and
                // 150 does not. Only subscriptions in the Enabled state are picked.
                var reports = consumedReports
                    .Where(r => r.Item1.Budget * (r.Item1.SuspendPercentage/100.0D) < r.Item1.ConsumedCost
                                && r.Item1.SubscriptionState == Providers.MicrosoftOnlineServices.MosSubscriptionState.Enabled).ToArray();

                foreach (var report in reports)
                {

                    var mailTemplate = UserController.GetMailTemplate(packageOwner.UserId, TemplateName.AzureBudgetSuspendLetter);
                    var userHtmlMail = packageOwner.HtmlMail;

                    var userReport = report.Item1;
                    var model = userReport.GetModel(TemplateName.AzureBudgetSuspendLetter);
                    var subject = mailTemplate.Subject;
                    var body = userHtmlMail ? mailTemplate.HtmlBody : mailTemplate.TextBody;
                    var userAttachmentName = $"Report_{model.OrganizationName}_{model.Period}.xlsx";

                    var templateHashtable = model.GetTemplateHashtable();

                    subject = PackageController.EvaluateTemplate(subject, templateHashtable);
                    body = PackageController.EvaluateTemplate(body, templateHashtable);

                    SendMessage(packageOwner, subject, body, userHtmlMail, notifyToAdmin, adminEmails, userReport, userAttachmentName, report.Item2, mailTemplate);


                    // Suspension comes after the letter is sent, and only when the report's
                    // AutomaticallySuspendSubscription flag is set. Otherwise the mail is the only
                    // action taken.
                    if (userReport.AutomaticallySuspendSubscription)
                    {
                        AzureSubscriptionsController.SuspendAzureSubscription(userReport.OrganizationItemId);
                        TaskManager.Write("Subscription Automatically Suspended.");
                    }
                }
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
            }

            TaskManager.Write("End AzureBudgetExceedTask");
        }
    }
}
