/*
 * Emails budget warnings for Azure usage. DoWork reads the task parameters and the package owner's
 * AzurePolicy setting. It then asks GenerateReports for the current period's consumed-cost
 * reports, each paired with its Excel workbook, and keeps only those past their warning percentage
 * but still under budget. SendReportPolicy decides for each organization whether a warning may go
 * out. SendMessage fills the owner's mail template and mails the workbook to the organization's
 * notification addresses and, optionally, to the admin list. Any exception stops the run and is
 * written to the task log.
 */
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Common.MailTemplate;
using TalleRex.EnterpriseServer.MailTemplate;
using TalleRex.EnterpriseServer.MailTemplate.Models;
using TalleRex.Providers.HostedSolution;
using System;
using System.IO;
using System.Linq;
using System.Net.Mail;

namespace TalleRex.EnterpriseServer
{
	public class AzureBudgetWarningTask : SchedulerTask
    {
        /// <summary>
        /// Parameter names used to look up values on the running task.
        /// </summary>
        private static readonly string ADMIN_EMAIL_ADDRESSES_TO_NOTIFY = "ADMIN_EMAIL_ADDRESSES_TO_NOTIFY";
        private static readonly string CUSTOMER_ITEM_ID = "CUSTOMER_ITEM_ID";
        private static readonly string NOTIFY_ON_ADMIN = "NOTIFY_ON_ADMIN";

        public override void DoWork()
        {
            try
            {
                TaskManager.Write("Start AzureBudgetWarningTask");

                var topTask = TaskManager.TopTask;

                // A value that is absent or doesn't parse throws here and lands in the outer
                // catch, so the run logs the error and sends nothing.
                var adminEmails = topTask.GetParamValue(ADMIN_EMAIL_ADDRESSES_TO_NOTIFY).ToString();
                var customerItemId = int.Parse(topTask.GetParamValue(CUSTOMER_ITEM_ID).ToString());
                var notifyToAdmin = bool.Parse(topTask.GetParamValue(NOTIFY_ON_ADMIN).ToString());

                TaskManager.WriteParameter("adminEmails", adminEmails);
                TaskManager.WriteParameter("customerItemId", customerItemId);
                TaskManager.WriteParameter("notifyToAdmin", notifyToAdmin);

                var userInfo = PackageController.GetPackageOwner(topTask.PackageId);
                TaskManager.WriteParameter("user", userInfo.Username);

                var userSetting = UserController.GetUserSettings(userInfo.UserId, "AzurePolicy");
                // AzureBillingPolicy is a semicolon-separated list: element 0 is the billing
                // period start day, and element 7 is read by SendReportPolicy.
                var userAzurePolicySetting = userSetting["AzureBillingPolicy"];
                int azureBillingPeriodStartDay = int.Parse(userAzurePolicySetting.Split(';')[0]);
                var reports = GenerateReports(azureBillingPeriodStartDay, topTask.PackageId, customerItemId);

                // Selects reports between the warning threshold and the budget, e.g. Budget 1000
                // and WarningPercentage 80 give 800, so a ConsumedCost of 850 qualifies but 1000
                // or more does not; dividing by 100.0 keeps the percentage fractional.
                foreach (var tuple in reports.Where(t => t.Item1.Budget * (t.Item1.WarningPercentage / 100.0) < t.Item1.ConsumedCost
                    && t.Item1.Budget > t.Item1.ConsumedCost).Where(r => SendReportPolicy(r.Item1.OrganizationItemId, userAzurePolicySetting)).ToArray())
                {
                    // The template and model are built per report, so each organization gets its
                    // own subject, body and file name.
                    var mail = UserController.GetMailTemplate(userInfo.UserId, "AzureBudgetWarningLetter");
                    var isHtml = userInfo.HtmlMail;
                    var letter = tuple.Item1.GetModel("AzureBudgetWarningLetter");

                    var subject = mail.Subject;
                    var body = isHtml ? mail.HtmlBody : mail.TextBody;
                    string fileName = $"Report_{letter.OrganizationName}_{letter.Period}.xlsx";

                    // The same hashtable fills both subject and body, so placeholders resolve the
                    // same way in each.
                    TemplateHashtable templateHashtable = letter.GetTemplateHashtable();
                    subject = PackageController.EvaluateTemplate(subject, templateHashtable);
                    body = PackageController.EvaluateTemplate(body, templateHashtable);

                    SendMessage(userInfo, subject, body, isHtml, notifyToAdmin, adminEmails, tuple.Item1, fileName, tuple.Item2, mail);
                }
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
            }

            TaskManager.Write("End AzureBudgetWarningTask");
        }

        /// <summary>
        /// Decides whether an organization may receive the alert: OwnPolicy defers to the user's
        /// policy string, and otherwise only Enabled or DiallyOnce allow sending.
        /// </summary>
        private bool SendReportPolicy(int organizationItemId, string userAzurePolicySetting)
        {
            var orgSettings = OrganizationController.GetOrganizationO365Settings(organizationItemId);

            if (orgSettings.OrganizationAzureSettings.SendBudgetWarningAlert == Providers.Common.Enums.AlertSetting.OwnPolicy)
            {
                string[] splitedUserAzurePolicySetting = userAzurePolicySetting.Split(';');

                // A policy string with eight or fewer elements counts as allowed; otherwise
                // element 7 must be exactly "1".
                return splitedUserAzurePolicySetting.Length <= 7 || splitedUserAzurePolicySetting[7] == "1";
            }

            return orgSettings.OrganizationAzureSettings.SendBudgetWarningAlert == Providers.Common.Enums.AlertSetting.Enabled ||
                orgSettings.OrganizationAzureSettings.SendBudgetWarningAlert == Providers.Common.Enums.AlertSetting.DiallyOnce;
        }

        /// <summary>
        /// Pairs each consumed report for the current year and month with the bytes of an Excel
        /// workbook made from that report alone.
        /// </summary>
        protected System.Collections.Generic.List<Tuple<ConsumedReport, byte[]>> GenerateReports(int azureBillingPeriodStartDay, int packageId, int customerItemId)
        {
            var result = new System.Collections.Generic.List<Tuple<ConsumedReport, byte[]>>();

            var reports = AzureSubscriptionsController.GetAzureConsumedReports(DateTime.Today.Year, DateTime.Today.Month, azureBillingPeriodStartDay, packageId, customerItemId);
            
            foreach(var item in reports)
            {
                MemoryStream memoryStream = AzureSubscriptionsController.GetOrganizationsAzureConsumedReportExcelData(false, new System.Collections.Generic.List<TalleRex.EnterpriseServer.Base.Azure.ConsumedReport> { item });
                // The bytes are kept rather than the stream so SendMessage can build a fresh
                // attachment for every recipient.
                result.Add(new Tuple<ConsumedReport, byte[]>(item, memoryStream.ToArray()));
            }

            return result;
        }

        protected void SendMessage(UserInfo user, string subject, string body, bool isHtml, bool notifyToAdmin,
            string adminEmails, ConsumedReport report, string fileName, byte[] reportData, MailTemplateItem mailTemplate)
        {

	        TaskManager.Write("SendMessage: " + report.OrganizationName);

	        TaskManager.WriteParameter("WarningPercentage", report.WarningPercentage);
	        TaskManager.WriteParameter("SuspendPercentage", report.SuspendPercentage);

            // Organization settings are read again here to check whether budget notifications are
            // disabled for this organization.
            var organizationO365Settings = OrganizationController.GetOrganizationO365Settings(report.OrganizationItemId);

	        var from = mailTemplate.From;
	        var cci = mailTemplate.CC;
	        var priority = mailTemplate.Priority;
            // With notifications disabled toEmails starts empty, so adding admins gives
            // ";a@x;b@x", and RemoveEmptyEntries below drops the leading blank entry.
            var toEmails = !organizationO365Settings.OrganizationAzureSettings.DisableBudgetNotifications
                            ? report.EmailForNotifications : "";

			if (notifyToAdmin && !string.IsNullOrEmpty(adminEmails))
	        {
		        toEmails = toEmails + ";" + adminEmails;
	        }

            TaskManager.WriteParameter("toEmails", toEmails);

            var emails = toEmails.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
			foreach (var email in emails)
            {
                // Each recipient gets its own Attachment over a new MemoryStream, so no stream is
                // shared between sends.
                var attachment = PrepareAttachment(fileName, reportData);

                TaskManager.WriteParameter("from", from);
                TaskManager.WriteParameter("email", email);
                TaskManager.WriteParameter("subject", subject);

                var result = MailHelper.SendMessage(from, email, cci, subject, body, UserController.GetUserGlobalMailCSSSettings(user.UserId), priority, isHtml, new[] { attachment }, mailTemplate.AipLabelId);

                // MailHelper returns 0 on success; any other code is logged, and the loop still
                // goes on to the next address.
                if (result == 0)
                {
                    TaskManager.Write("SendMessage OK");
                }
                else
                {
                    TaskManager.WriteError("SendMessage error ", "error code", result.ToString());
                }
            }

            TaskManager.Write("End SendMessage");
        }

        private static Attachment PrepareAttachment(string name, byte[] fileData)
        {
            // The MIME type marks the attachment as an .xlsx spreadsheet.
            return new Attachment(new MemoryStream(fileData), name, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
        }
    }
}
