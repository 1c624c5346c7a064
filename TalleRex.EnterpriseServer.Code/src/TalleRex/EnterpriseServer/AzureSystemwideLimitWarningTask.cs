/*
 * Warns administrators when the package's Azure spend for the current billing period nears the
 * systemwide limit. DoWork reads the recipient list and the owner's AzureBillingPolicy values
 * (start day, global maximum, warning percentage), caps the maximum by the package quota and sums
 * ConsumedCostForProvider over this month's reports. Only when that sum lies strictly between the
 * warning threshold and the limit does SendMessage render the warning letter once and mail it to
 * each listed address.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using System.Net.Mail;

using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.MailTemplate.Models;
using TalleRex.EnterpriseServer.MailTemplate;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;


namespace TalleRex.EnterpriseServer
{
    public class AzureSystemwideLimitWarningTask : SchedulerTask
    {
        /// <summary>
        /// Task parameter holding ';'-separated admin addresses.
        /// </summary>
        private static readonly string ADMIN_EMAIL_ADDRESSES_TO_NOTIFY = "ADMIN_EMAIL_ADDRESSES_TO_NOTIFY";

        public override void DoWork()
        {
            try
            {
                TaskManager.Write("Start AzureSystemwideLimitWarningTask");
                BackgroundTask topTask = TaskManager.TopTask;

                string adminEmails = topTask.GetParamValue(ADMIN_EMAIL_ADDRESSES_TO_NOTIFY).ToString();

                TaskManager.WriteParameter("adminEmails", adminEmails);

                UserInfo user = PackageController.GetPackageOwner(topTask.PackageId);
                TaskManager.WriteParameter("user", user.Username);

                var userSettings = UserController.GetUserSettings(user.UserId, "AzurePolicy");
                // Positions 0, 3 and 4 of the ';'-separated AzureBillingPolicy setting hold the
                // start day, global maximum spend and warning percentage.
                int azureBillingPeriodStartDay = userSettings.GetIntArrayElementOrZero("AzureBillingPolicy", ';', 0);
                double azureGlobalMaxSpend = userSettings.GetIntArrayElementOrZero("AzureBillingPolicy", ';', 3);
                var quota = PackageController.GetPackageQuota(topTask.PackageId, "Mos.AzureMaxSystemwideSpend");
                double quotaValue = quota.QuotaAllocatedValue;
                // A quota of -1 keeps the global maximum; otherwise the smaller value wins, e.g.
                // global 1000 and quota 500 give 500.
                double azureMaxSystemwideSpend = quotaValue == -1 ? azureGlobalMaxSpend : Math.Min(azureGlobalMaxSpend, quotaValue);
                double systemwideWarningPercentage = userSettings.GetIntArrayElementOrZero("AzureBillingPolicy", ';', 4);

                // customerItemId 0 is passed to the report query.
                var reports = GenerateReports(azureBillingPeriodStartDay, user, topTask.PackageId, 0);
                // Only reports with positive provider cost are summed and listed in the letter.
                var reportsWithConsumedCost = reports.Where(r => r.ConsumedCostForProvider > 0).ToArray();
                var totalCost = reportsWithConsumedCost.Sum(r => r.ConsumedCostForProvider);

                // Example: a limit of 1000 with 80 percent warns only for totals above 800 and
                // below 1000. At or over the limit no warning is sent, and a limit of 0 never
                // warns because the total cannot be negative.
                if (totalCost > azureMaxSystemwideSpend * (systemwideWarningPercentage / 100) && totalCost < azureMaxSystemwideSpend)
                {
                    SendMessage(user, adminEmails, reportsWithConsumedCost, systemwideWarningPercentage, azureMaxSystemwideSpend);
                }
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
            }
            TaskManager.Write("End AzureSystemwideLimitWarningTask");
        }

        /// <summary>
        /// Fetches reports for the year and month of now, the current billing period.
        /// </summary>
        protected List<ConsumedReport> GenerateReports(int azureBillingPeriodStartDay, UserInfo user, int packageId, int customerItemId)
        {
            DateTime dateTime = DateTime.Now;
            var year = dateTime.Year;
            var month = dateTime.Month;
            var startDay = azureBillingPeriodStartDay;
            var reports = AzureSubscriptionsController.GetAzureConsumedReports(year, month, startDay, packageId, customerItemId);
            return reports;
        }

        /// <summary>
        /// Subject and body are evaluated once and reused for every recipient.
        /// </summary>
        protected void SendMessage(UserInfo user, string adminEmails, ConsumedReport[] reports, double warningPercentage, double consumptionLimit)
        {
            TaskManager.Write("SendMessage");

            var template = UserController.GetMailTemplate(user.UserId, "AzureSystemwideLimitWarningLetter");

            var subject = template.Subject;
            var isHtml = user.HtmlMail;
            var body = isHtml ? template.HtmlBody : template.TextBody;

            var model = AzureSystemwideLimitWarningLetterExtension.GetModel(user.UserId, reports, warningPercentage, consumptionLimit);
            var table = model.GetTemplateHashtable();

            body = PackageController.EvaluateTemplate(body, table);
            subject = PackageController.EvaluateTemplate(subject, table);

            var from = template.From;
            var cc = template.CC;
            var priority = template.Priority;

            TaskManager.WriteParameter("toEmails", adminEmails);

            // Empty entries, such as from a trailing ';', are dropped; each address gets its own
            // mail without attachments.
            var emails = adminEmails.Split(new[] { ';'}, StringSplitOptions.RemoveEmptyEntries);
            foreach (var email in emails)
            {
                TaskManager.WriteParameter("from", from);
                TaskManager.WriteParameter("email", email);
                TaskManager.WriteParameter("subject", subject);

                var mailResult = MailHelper.SendMessage(from, email, cc, subject, body, 
                    UserController.GetUserGlobalMailCSSSettings(user.UserId), priority, isHtml, 
                    null, null);

                // A failed send is logged and the loop goes on to the next address.
                if (mailResult == 0)
                {
                    TaskManager.Write("SendMessage OK");
                }
                else
                {
                    TaskManager.WriteError("SendMessage error ", "error code", mailResult.ToString());
                }
            }

            TaskManager.Write("End SendMessage");
        }
    }
}
