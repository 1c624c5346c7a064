/*
 * Sends password-changes-pending reports: one per organization to that organization's own
 * recipients, then a combined report to the address in the task's EMAIL parameter.
 * RunReportGenerationAsync fetches the grouped data once and walks each organization, skipping
 * those with notifications off or no recipient. For each remaining one it builds Excel bytes,
 * attempts a blob upload and mails them. The combined report is then built from every item. A
 * failure for one organization is logged and the loop moves on; a failure outside the loop is
 * logged and reported by a plain error email to the EMAIL address.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.Extensions;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.HostedSolution.Managers;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    public class PasswordChangesPendingReportTask : Base.Scheduling.SchedulerTask
    {
        /// <summary>
        /// Parameter key for the combined-report recipient, which also receives the error email.
        /// </summary>
        private static readonly string EMAIL = "EMAIL";
        private readonly Defer<IMailHelper> _mailHelper;
        private readonly Defer<IOrganizationController> _organizationController;

        private readonly Defer<IPackageController> _packageController;
        private readonly Defer<IReportBlobService> _reportBlobService;
        private readonly Defer<IReportsManager> _reportsManager;
        private readonly ITaskManager _taskManager;
        private readonly Defer<IUserController> _userController;

        public PasswordChangesPendingReportTask(Defer<IPackageController> packageController,
            Defer<IReportsManager> reportsManager, Defer<IUserController> userController, ITaskManager taskManager,
            Defer<IMailHelper> mailHelper,
            Defer<IOrganizationController> organizationController,
            Defer<IReportBlobService> reportBlobService)
        {
            _organizationController = organizationController;
            _packageController = packageController;
            _reportsManager = reportsManager;
            _userController = userController;
            _taskManager = taskManager;
            _mailHelper = mailHelper;
            _reportBlobService = reportBlobService;
        }

        public override async Task DoWorkAsync()
        {
            try
            {
                _taskManager.Write("Start PasswordsChangesPendingReportTask");

                var task = _taskManager.TopTask;
                var email = task.GetParamValue(EMAIL).ToString();

                var user = _packageController.Value.GetPackageOwner(task.PackageId);
                _taskManager.WriteParameter("email", email);
                _taskManager.WriteParameter("user", user.Username);

                await RunReportGenerationAsync(user, email);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }

            _taskManager.Write("End PasswordsChangesPendingReportTask");
        }

        /// <summary>
        /// packageOwner supplies the mail templates, the HTML preference, the CSS settings and the
        /// UserId that uploads are stored under, for both the per-organization and the combined
        /// reports.
        /// </summary>
        private async Task RunReportGenerationAsync(TalleRex.EnterpriseServer.Base.Users.UserInfo? packageOwner, string email)
        {
            try
            {
                var reportData = _reportsManager.Value.GetPasswordsResetStateReportData();
                // With no data the loop is skipped, but the combined report below still runs,
                // producing an empty report that is uploaded and emailed.
                var hasData = reportData.Any();

                if (hasData)
                {
                    foreach (var data in reportData)
                    {
                        // Sits outside the inner try, so whatever it throws escapes the
                        // per-organization catch. It reaches the outer handler, which rethrows
                        // OperationCanceledException.
                        _taskManager.InterruptionPoint();
                        try
                        {
                            var orgSettings = _organizationController.Value.GetOrganizationGeneralSettings(data.Organization.Id);

                            // Organizations whose settings are missing or have this notification
                            // turned off get no email of their own, though their items still
                            // appear in the combined report.
                            if (orgSettings is null || !orgSettings.EnablePasswordChangesPendingNotifications)
                            {
                                continue;
                            }

                            // The dedicated address wins when it has non-whitespace text. When
                            // PasswordChangesPendingEmail is empty or only spaces,
                            // EmailAddressesToNotify is used; if both are blank, the organization
                            // is skipped.
                            var mailTo = !string.IsNullOrWhiteSpace(orgSettings.PasswordChangesPendingEmail)
                                ? orgSettings.PasswordChangesPendingEmail
                                : orgSettings.EmailAddressesToNotify;

                            if (string.IsNullOrWhiteSpace(mailTo))
                            {
                                continue;
                            }

                            _taskManager.Write($"Sending report for organization:'{data.Organization.Id}'.");
                            // The result is copied into an array once, and that array feeds both
                            // the upload and the attachment.
                            var orgData = _reportsManager.Value.GetPasswordsResetStateReportExcelData(data.Items).ToArray();
                            var organizationDisplayName = _organizationController.Value.GetOrganizationDisplayNameForReports(data.Organization.Id);

                            await ReportBlobUploadHelper.TryUploadAsync(
                                _reportBlobService.Value,
                                packageOwner.UserId,
                                orgData,
                                "password-changes-pending",
                                data.Organization.Id,
                                organizationDisplayName,
                                "password-changes-pending");

                            // The name carries the organization Id and the local date. For
                            // example, organization 17 gives "PasswordChangesPendingReport_17_"
                            // followed by the date in year-month-day form and ".xlsx".
                            var reportName = $"PasswordChangesPendingReport_{data.Organization.Id}_{DateTime.Now.Date:yyyy-MM-dd}.xlsx";

                            var attachments = PrepareAttachment(reportName, orgData);

                            var model = packageOwner.GetModel(organizationDisplayName, data.Items);
                            SendMessage(packageOwner, mailTo, attachments, model, "OrganizationPasswordChangesPandingReportLetter", false);
                        }
                        catch (Exception ex)
                        {
                            // Any exception for one organization, such as from the upload or the
                            // send, is logged with its Id, and the loop continues with the next
                            // organization.
                            _taskManager.WriteError(ex, $"Error on sending report data for organization: '{data.Organization.Id}'.");
                        }
                    }
                }

                // Flattens the items of every organization, including those skipped above. For
                // example, three organizations with 2, 0 and 5 items give 7 items in the combined
                // report.
                var reportDataAllItems = reportData.SelectMany(x => x.Items).ToList();
                var reportAllData = _reportsManager.Value.GetPasswordsResetStateReportExcelData(reportDataAllItems).ToArray();

                await ReportBlobUploadHelper.TryUploadAsync(
                    _reportBlobService.Value,
                    packageOwner.UserId,
                    reportAllData,
                    "password-changes-pending",
                    "password-changes-pending-all");

                var reportAllName = $"PasswordChangesPendingReport_AllOrgs_{DateTime.Now.Date:yyyy-MM-dd}.xlsx";
                var allAttachments = PrepareAttachment(reportAllName, reportAllData);
                var allOrgsModel = packageOwner.GetModel("AllOrgs", reportDataAllItems);
                // nameof yields "PasswordChangesPandingReportLetter", the combined-letter
                // template, distinct from the per-organization template used in the loop.
                SendMessage(packageOwner, email, allAttachments, allOrgsModel, nameof(TalleRex.EnterpriseServer.Base.MailTemplate.Models.PasswordChangesPandingReportLetter), true);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
                // The error email reuses the combined template's From and Subject but replaces the
                // body with the exception message and stack trace. If this send throws, the
                // exception reaches DoWorkAsync's catch and is logged there.
                SendErrorMessageEmailToAdmin(packageOwner, email, nameof(TalleRex.EnterpriseServer.Base.MailTemplate.Models.PasswordChangesPandingReportLetter), ex);
            }
        }

        /// <summary>
        /// Each report gets its own list, which the mail helper fills with the Excel file under the
        /// given name.
        /// </summary>
        private List<Attachment> PrepareAttachment(string name, byte[] fileData)
        {
            var attachments = new List<Attachment>();
            _mailHelper.Value.AddExcelAttachment(attachments, name, fileData);

            return attachments;
        }

        /// <summary>
        /// Loads the named template for the owner, fills subject and body from the model's
        /// replacement table, and sends. A non-zero result is logged, not thrown, so a send that
        /// fails this way does not reach the caller's catch.
        /// </summary>
        private void SendMessage(Base.Users.UserInfo user, string email, List<Attachment> attachments, PasswordChangesPandingReportLetter? model, string mailTemplate, bool sendEmailInCaseOfError)
        {
            _taskManager.Write("SendMessage");

            var messageTemplate = _userController.Value.GetMailTemplate(user.UserId, mailTemplate);

            var from = messageTemplate.From;
            var cc = messageTemplate.CC;
            var subject = messageTemplate.Subject;
            var isHtml = user.HtmlMail;
            var body = isHtml ? messageTemplate.HtmlBody : messageTemplate.TextBody;
            var priority = messageTemplate.Priority;

            var replacementHashtable = model.GetTemplateHashtable(_userController.Value, _organizationController.Value);

            body = _packageController.Value.EvaluateTemplate(body, replacementHashtable);
            subject = _packageController.Value.EvaluateTemplate(subject, replacementHashtable);

            _taskManager.WriteParameter("from", from);
            _taskManager.WriteParameter("email", email);
            _taskManager.WriteParameter("subject", subject);

            var result = _mailHelper.Value.SendMessage(from, email, cc, subject, body, _userController.Value.GetUserGlobalMailCSSSettings(user.UserId),
                priority, isHtml, attachments.ToArray(), messageTemplate.AipLabelId);

            if (result == 0)
            {
                _taskManager.Write("SendMessage OK");
            }
            else
            {
                _taskManager.WriteError("SendMessage error ", "error code", result.ToString());
            }
            _taskManager.WriteParameter("", result);

            _taskManager.Write("End SendMessage");
        }

        /// <summary>
        /// Sends through the mail helper's four-argument SendMessage: no cc, attachments, priority
        /// or template rendering.
        /// </summary>
        private void SendErrorMessageEmailToAdmin(Base.Users.UserInfo user, string email, string mailTemplate, Exception ex)
        {
            var messageTemplate = _userController.Value.GetMailTemplate(user.UserId, mailTemplate);

            var from = messageTemplate.From;
            var subject = messageTemplate.Subject;
            var body = $"Something went wrong on report generation. Please contact customer support. Error: '{ex.Message}'. Stack Trace: '{ex.StackTrace}'.";

            _mailHelper.Value.SendMessage(from, email, subject, body);
        }
    }
}
