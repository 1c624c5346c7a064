/*
 * Gets Azure AD strong authentication data grouped by organization and mails one combined Excel
 * report to EMAIL_ADDRESS_TO_NOTIFY. It then builds a separate report for each organization and
 * mails it to that organization's notification addresses, or else to the owner of the
 * organization's package. Every message uses the task package owner's "UsersMfaReportLetter"
 * template. An exception ends the run, so later organizations get no report.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnlineServices.AzureAD;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;

namespace TalleRex.EnterpriseServer
{
    public class UsersMfaReportTask : SchedulerTask
    {
        private const string ReportName = "UsersMfaReportTask.xlsx";

        public override void DoWork()
        {
            try
            {
                TaskManager.Write("Start UsersMfaReportTask");

                BackgroundTask topTask = TaskManager.TopTask;
                string email = topTask.GetParamValue("EMAIL_ADDRESS_TO_NOTIFY").ToString();

                UserInfo user = PackageController.GetPackageOwner(topTask.PackageId);
                TaskManager.WriteParameter("user", user.Username);

                var reportManager = new UsersStrongAuthenticationReportManager();

                Dictionary<Organization, UserStrongAuthentication[]> usersStrongAuthenticationData = MicrosoftOnlineServicesController.GetAADUsersStrongAuthenticationData();

                // The combined report covers every organization in the dictionary.
                byte[] report = reportManager.GetReportExcelData(usersStrongAuthenticationData);
                SendReport(user, email, report);

                foreach (var kvp in usersStrongAuthenticationData)
                {
                    Organization organization = kvp.Key;

                    // Wrapping a single organization in a new dictionary reuses the same report
                    // builder for a one-organization report.
                    var dict = new Dictionary<Organization, UserStrongAuthentication[]>();
                    dict.Add(organization, kvp.Value);
                    reportManager = new UsersStrongAuthenticationReportManager();
                    report = reportManager.GetReportExcelData(dict);

                    // sending reports for each org
                    OrganizationGeneralSettings generalSettings = OrganizationController.GetOrganizationGeneralSettings(organization.Id);
                    // The null-conditional check sends missing settings and an empty address to
                    // the fallback branch.
                    if (!string.IsNullOrEmpty(generalSettings?.EmailAddressesToNotify))
                    {
                        email = generalSettings.EmailAddressesToNotify;
                    }
                    else
                    {
                        email = UserController.GetUser(PackageController.GetPackage(organization.PackageId).UserId).Email;
                    }

                    // The letter template and CSS still come from the task's package owner, not
                    // from the organization's owner.
                    SendReport(user, email, report);
                }
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
            }
            TaskManager.Write("End UsersMfaReportTask");
        }

        private void SendReport(UserInfo user, string email, byte[] reportData)
        {
            MailTemplate.MailTemplateItem mailTemplate = UserController.GetMailTemplate(user.UserId, "UsersMfaReportLetter");

            string from = mailTemplate.From;
            string cc = mailTemplate.CC;
            var priority = mailTemplate.Priority;
            string subject = mailTemplate.Subject;
            string body = user.HtmlMail ? mailTemplate.HtmlBody : mailTemplate.TextBody;

            Common.MailTemplate.TemplateHashtable hashtable = new MailTemplate.Models.UsersMfaReportLetter().GetTemplateHashtable();

            body = PackageController.EvaluateTemplate(body, hashtable);
            subject = PackageController.EvaluateTemplate(subject, hashtable);

            // A null or empty address string sends nothing.
            if (!string.IsNullOrEmpty(email))
            {
                // Addresses are separated by ';' and trimmed, so "a@x; b@y" gives two separate
                // sends to "a@x" and "b@y".
                foreach (string emailAddress in email.Split(';').Select(m => m.Trim()).ToArray())
                {
                    TaskManager.WriteParameter("to", emailAddress);
                    TaskManager.WriteParameter("subject", subject);
                    // A new stream and attachment is built for each recipient, so no message
                    // shares an attachment stream with another.
                    Attachment[] attachments = { new Attachment(new MemoryStream(reportData), ReportName, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet") };
                    MailHelper.SendMessage(from, emailAddress, cc, subject, body, UserController.GetUserGlobalMailCSSSettings(user.UserId), priority, user.HtmlMail, attachments, mailTemplate.AipLabelId);
                }
            }
        }
    }
}
