/*
 * Scheduled job that emails password-reset-state reports as spreadsheet attachments. It loads the
 * report rows once. For each organization of the top task's package that has rows, has
 * notifications enabled and has a recipient, it sends that organization's rows on a separate Task.
 * After waiting for those sends, it mails a workbook of all rows to the task's EMAIL parameter.
 * SendMessage fills a named mail template from the letter model and sends it through MailHelper.
 */
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.HostedSolution.Managers;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Common.MailTemplate;
using TalleRex.EnterpriseServer.MailTemplate;
using TalleRex.EnterpriseServer.MailTemplate.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer
{
    public class PasswordChangesPendingReportTask : SchedulerTask
    {
        private static readonly string EMAIL = "EMAIL";

        public override void DoWork()
        {
            try
            {
                TaskManager.Write("Start PasswordsChangesPendingReportTask");

                BackgroundTask topTask = TaskManager.TopTask;

                // The recipient of the combined report comes from the task parameter; any failure
                // here or later in the method is caught and logged by the outer catch.
                var mailTo = topTask.GetParamValue(EMAIL).ToString();
                TaskManager.WriteParameter("email", mailTo);

                UserInfo user = PackageController.GetPackageOwner(topTask.PackageId);
                TaskManager.WriteParameter("user", user.Username);

                var reportData = ReportsManager.GetPasswordsResetStateReportData();

                var users = UserController.GetUsers(user.UserId, true, false);
                List<Task> tasks = new List<Task>();
                if (reportData.Any())
                {
                    var organizations = OrganizationController.GetOrganizations(topTask.PackageId, true);
                    foreach (var org in organizations)
                    {
                        // Rows are matched to an organization by OrganizationItemId, so rows whose
                        // id matches no organization of this package are left out of every
                        // per-organization mail.
                        var orgReportData = reportData.Where(d => d.OrganizationItemId == org.Id).ToList();
                        if (orgReportData.Any())
                        {
                            var orgGeneralSettings = OrganizationController.GetOrganizationGeneralSettings(org.Id);
                            // The dedicated pending-changes address wins when it is non-empty;
                            // otherwise the general notify addresses are used. When the settings
                            // are null, the address is null and the organization is skipped below.
                            var orgMailTo = string.IsNullOrEmpty(orgGeneralSettings?.PasswordChangesPendingEmail)
                                ? orgGeneralSettings?.EmailAddressesToNotify
                                : orgGeneralSettings?.PasswordChangesPendingEmail;

                            if (orgGeneralSettings != null && orgGeneralSettings.EnablePasswordChangesPendingNotifications &&
                                !string.IsNullOrEmpty(orgMailTo))
                            {
                                TaskManager.Write($"Org {org.Name} (Id: {org.Id}) has {orgReportData.Count} users password changes pending.");
                                TaskManager.RunActionInsideTask("PasswordsChangesPendingReportTask",
                                    "SEND_ORGANIZATION_PASSWORDS_CHANGES_PENDING_REPORT",
                                    () =>
                                    {
                                        // Each lambda uses only this iteration's org, rows and
                                        // address, so every workbook holds a single organization's
                                        // data.
                                        var resetStateExcelData = ReportsManager.GetPasswordsResetStateReportExcelData(orgReportData).ToArray();

                                        var attachments = PrepareAttachment(
                                            $"PasswordChangesPendingReport_{org.Id}_{DateTime.Now.Date:yyyy-MM-dd}.xlsx",
                                            resetStateExcelData);

                                        var model = PasswordChangesPandingReportLetterExtension.GetModel(user, org.Name, orgReportData);
                                        // Each send runs in its own task and logs its
                                        // exceptions, so one failed organization neither stops the
                                        // others nor makes WaitAll throw.
                                        Task task = new Task(() =>
                                        {
                                            try
                                            {
                                                this.SendMessage(user, orgMailTo, attachments, model,
                                                    "OrganizationPasswordChangesPandingReportLetter");
                                            }
                                            catch (Exception ex)
                                            {
                                                TaskManager.WriteError(ex);
                                            }
                                        });
                                        // Starting each send at once lets mails to different
                                        // organizations overlap. Recording the task in the shared
                                        // list is what lets the later WaitAll block before the
                                        // combined report is sent.
                                        task.Start();
                                        tasks.Add(task);
                                    });
                            }
                        }
                    }
                }

                //wait while send emails
                Task.WaitAll(tasks.ToArray());

                // The combined report is built from all rows, including those of organizations
                // skipped above. It is also sent when there are no rows at all.
                var excelData = ReportsManager.GetPasswordsResetStateReportExcelData(reportData).ToArray();

                var attachment = PrepareAttachment($"PasswordChangesPendingReport_AllOrgs_{DateTime.Now.Date:yyyy-MM-dd}.xlsx", excelData);

                var letterModel = PasswordChangesPandingReportLetterExtension.GetModel(user, "AllOrgs", reportData);
                // Unlike the per-organization sends, a failure here is not caught locally and
                // falls through to the outer catch.
                SendMessage(user, mailTo, attachment, letterModel, "PasswordChangesPandingReportLetter");
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
            }

            TaskManager.Write("End PasswordsChangesPendingReportTask");
        }

        /// <summary>
        /// Wraps the workbook bytes in a stream with the xlsx MIME type. The result is a
        /// one-element list because SendMessage takes a list.
        /// </summary>
        private static List<Attachment> PrepareAttachment(string name, byte[] fileData)
        {
            List<Attachment> attachments = new List<Attachment>();
            Attachment attachment = new Attachment(new MemoryStream(fileData), name,
                "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
            attachments.Add(attachment);
            return attachments;
        }

        private void SendMessage(UserInfo user, string email, List<Attachment> attachments, PasswordChangesPandingReportLetter model,
            string mailTemplate)
        {
            TaskManager.Write("SendMessage");

            // The From, CC, subject and priority come from the template named by the caller.
            MailTemplateItem template = UserController.GetMailTemplate(user.UserId, mailTemplate);
            string from = template.From;
            string cc = template.CC;
            string subject = template.Subject;
            bool isHtml = user.HtmlMail;
            // The user's HtmlMail flag picks both the body variant and the isHtml flag passed to
            // the mailer, so the two stay consistent.
            string body = isHtml ? template.HtmlBody : template.TextBody;
            MailPriority priority = template.Priority;
            TemplateHashtable templateHashtable = model.GetTemplateHashtable();
            // Body and subject are filled from the same hashtable, so placeholders resolve
            // identically in both.
            body = PackageController.EvaluateTemplate(body, templateHashtable);
            subject = PackageController.EvaluateTemplate(subject, templateHashtable);

            TaskManager.WriteParameter("from", from);
            TaskManager.WriteParameter("email", email);
            TaskManager.WriteParameter("subject", subject);

            int ret = MailHelper.SendMessage(from, email, cc, subject, body, UserController.GetUserGlobalMailCSSSettings(user.UserId), priority,
               isHtml, attachments.ToArray(), template.AipLabelId);

            // A return of 0 counts as success; any other value is logged as an error code, and the
            // raw value is also written as an unnamed parameter.
            if (ret == 0)
                TaskManager.Write("SendMessage OK");
            else
                TaskManager.WriteError("SendMessage error ", new string[] { "error code", ret.ToString() });

            TaskManager.WriteParameter("", ret);
            TaskManager.Write("End SendMessage");
        }
    }
}
