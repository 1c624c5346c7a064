/*
 * Builds a SharePoint Online permissions report for one organization and delivers it by mail.
 * DoWorkAsync reads the email, organization and remove-schedule parameters from the top task and
 * gets the report bytes from the SharePoint Online controller. It uploads those bytes through the
 * report blob helper, then calls SendMessageWithAttachedReport. That method mails the package
 * owner's template directly to the given address and a second time through the schedule's
 * notification group. Afterwards the package's Reports directory is cleaned, and the schedule is
 * deleted in the finally block when requested.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Mail;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Files;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.Notifications;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.EnterpriseServer.Code.SharePointOnline;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.Base.Defer;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks.MicrosoftOnline
{
    public class SharePointOnlinePermReportTask : SchedulerTask
    {
        private readonly IDataProvider _dataProvider;
        private readonly Defer<IMailHelper> _mailHelper;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IPackageController> _packageController;
        private readonly SecurityContext _securityContext;
        private readonly ITaskManager _taskManager;
        private readonly Defer<IUserController> _userController;
        private readonly Defer<IFilesController> _filesController;
        private readonly Defer<ISharePointOnlineController> _sharePointOnlineController;
        private readonly Defer<INotificationGroupProcessor> _notificationGroupProcessor;
        private readonly Defer<IReportBlobService> _reportBlobService;

        public SharePointOnlinePermReportTask(
            SecurityContext securityContext,
            Defer<IPackageController> packageController,
            Defer<IMailHelper> mailHelper,
            Defer<IOrganizationController> organizationController,
            Defer<IUserController> userController,
            ITaskManager taskManager,
            IDataProvider dataProvider,
            Defer<IFilesController> filesController,
            Defer<ISharePointOnlineController> sharePointOnlineController,
            Defer<INotificationGroupProcessor> notificationGroupProcessor,
            Defer<IReportBlobService> reportBlobService)
        {
            _securityContext = securityContext;
            _packageController = packageController;
            _organizationController = organizationController;
            _userController = userController;
            _taskManager = taskManager;
            _mailHelper = mailHelper;
            _dataProvider = dataProvider;
            _filesController = filesController;
            _sharePointOnlineController = sharePointOnlineController;
            _notificationGroupProcessor = notificationGroupProcessor;
            _reportBlobService = reportBlobService;
        }

        public override async Task DoWorkAsync()
        {
            // This is declared outside the try so the finally block can read it; it stays false if
            // anything throws before the parameter is parsed.
            var removeScheduleAfterExecution = false;
            try
            {
                _taskManager.Write("Start SharePointOnlinePermReportTask");

                var bt = _taskManager.TopTask;
                var email = (bt.GetParamValue(ScheduleTaskParamters.SharePointOnlinePermReportTask.EmailParameter)).ToString();
                var organizationId = (bt.GetParamValue(ScheduleTaskParamters.SharePointOnlinePermReportTask.OrganizationIdParameter)).ToString();
                removeScheduleAfterExecution = EsCodeCommonUtils.ParseBool(
                    bt.GetParamValue(ScheduleTaskParamters.SharePointOnlinePermReportTask.RemoveScheduleAfterExecutionParameter), false
                );

                _taskManager.WriteParameter("email", email);
                _taskManager.WriteParameter("organizationId", organizationId);
                _taskManager.WriteParameter("removeScheduleAfterExecution", removeScheduleAfterExecution);

                // The package owner supplies the mail template, the HTML preference, the CSS
                // settings and the user id for the blob upload.
                var user = _packageController.Value.GetPackageOwner(bt.PackageId);
                _taskManager.WriteParameter("user", user.Username);
                var service = bt.ItemName;
                // A non-numeric organization id falls back to 0 before the lookup.
                var orgId = int.TryParse(organizationId, out var i1) ? i1 : 0;
                var org = _organizationController.Value.GetOrganization(orgId);

                // For example, organizationId "17" gives "PermissionsReport_17.xlsx". The same
                // name is used for the attachment and for the directory cleanup.
                var reportName = "PermissionsReport_" + organizationId + ".xlsx";

                var reportData = await _sharePointOnlineController.Value.GeneratePermissionsReport(org.Id);
                var organizationDisplayName = _organizationController.Value.GetOrganizationDisplayNameForReports(org.Id);

                await ReportBlobUploadHelper.TryUploadAsync(
                    _reportBlobService.Value,
                    user.UserId,
                    reportData,
                    "sharepoint-online-permissions",
                    org.Id,
                    organizationDisplayName,
                    "sharepoint-online-permissions");

                // The raw organizationId string and the display name are both passed, but the
                // letter only uses the display name.
                await SendMessageWithAttachedReport(user, email, reportData, organizationId, organizationDisplayName, "SharePointOnlinePermReportLetter", reportName, bt.ScheduleId);

                // Cleanup runs only after the mail step has finished without throwing.
                CleanReportsDirectory(bt.PackageId, reportName);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }
            finally
            {
                // The finally runs after success, after a logged error and on cancellation alike,
                // so a one-shot schedule is removed in every case once the flag was read as true.
                if (removeScheduleAfterExecution) _dataProvider.DeleteSchedule(_securityContext.User.UserId, _taskManager.TopTask.ScheduleId);
            }
            _taskManager.Write("End SharePointOnlinePermReportTask");
        }

        /// <summary>
        /// Wraps the report bytes in a new MemoryStream with the xlsx content type, so each call
        /// yields an independent Attachment.
        /// </summary>
        private static void PrepareAttachment(string name, byte[] reportData, ICollection<Attachment> attachments)
        {
            var attachment = new Attachment(new MemoryStream(reportData), name, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
            attachments.Add(attachment);
        }

        /// <summary>
        /// Evaluates the template and sends it twice: directly to the given address, and then
        /// through the schedule's notification group with that address as manual recipients.
        /// </summary>
        public async Task SendMessageWithAttachedReport(UserInfo user, string email, byte[] reportData,
            string organizationId, string organizationName, string mailTemplate, string reportName, int scheduleId)
        {
            _taskManager.Write("SendMessage");

            var attachments = new List<Attachment>();
            // A null or empty report still produces a mail, just without an attachment.
            if (reportData != null && reportData.Length > 0)
            {
                PrepareAttachment(reportName, reportData, attachments);
            }

            var template = _userController.Value.GetMailTemplate(user.UserId, mailTemplate);

            var from = template.From;
            var bcc = template.CC;
            var subject = template.Subject;
            var isHtml = user.HtmlMail;
            var body = isHtml
                ? template.HtmlBody
                : template.TextBody;

            var letter = new SecurityGroupsReportSuccessTaskLetter { OrganizationName = organizationName };
            var priority = template.Priority;
            var statementHashtable = letter.GetTemplateHashtable(_userController.Value, _organizationController.Value);

            body = _packageController.Value.EvaluateTemplate(body, statementHashtable);
            // Unlike the body-only evaluation elsewhere, the subject is also evaluated here, so it
            // may contain placeholders.
            subject = _packageController.Value.EvaluateTemplate(subject, statementHashtable);

            SendReport(user, email, from, subject, body, bcc, priority, isHtml, template.AipLabelId, attachments);

            // A fresh list with a new Attachment is built for the group send instead of reusing
            // the objects passed to the first send.
            attachments = new List<Attachment>();
            if (reportData != null && reportData.Length > 0)
            {
                PrepareAttachment(reportName, reportData, attachments);
            }

            await SendNotificationGroupMessage(scheduleId, from, bcc, subject, body, priority, isHtml, attachments, template.AipLabelId, email);
        }

        private void SendReport(UserInfo user, string email, string from, string subject, string body, string cc,
            MailPriority priority, bool isHtml, string aipLabelId, List<Attachment> attachments)
        {
            _taskManager.WriteParameter("from", from);
            _taskManager.WriteParameter("email", email);
            _taskManager.WriteParameter("subject", subject);
            _taskManager.WriteParameter("body", body);

            // An empty address skips the direct send completely; only the parameters above are
            // logged.
            if (!string.IsNullOrEmpty(email))
            {
                var result = _mailHelper.Value.SendMessage(from, email, cc, subject, body,
                     _userController.Value.GetUserGlobalMailCSSSettings(user.UserId), priority, isHtml, attachments.ToArray(), aipLabelId);

                // A result of 0 counts as success; any other code is logged as an error and the
                // task carries on.
                if (result == 0)
                    _taskManager.Write("SendMessage OK");
                else
                    _taskManager.WriteError("SendMessage error ", "error code", result.ToString());

                _taskManager.WriteParameter("", result);

                _taskManager.Write("End SendMessage");
            }
        }

        private async Task SendNotificationGroupMessage(int scheduleId, string from, string cc, string subject, string body,
            MailPriority priority, bool isHtml, List<Attachment> attachments, string aipLabelId, string manualEmails = null)
        {
            try
            {
                // With no manual address, null is passed as the recipient list; otherwise the
                // string is split into separate recipients.
                var emails = string.IsNullOrWhiteSpace(manualEmails)
                    ? null
                    : ReportEmailHelper.SplitRecipients(manualEmails);

                await _notificationGroupProcessor.Value.SendMessage(
                    scheduleId, from, cc, string.Empty, subject, body, string.Empty,
                    priority, isHtml, attachments.ToArray(), aipLabelId, emails);
            }
            catch (Exception)
            {
                // Every exception is caught here, including cancellation, and logged only as a
                // warning, so a group send failure never fails the task.
                _taskManager.WriteWarning("Error sending notification group message");
            }
        }

        private void CleanReportsDirectory(int packageId, string fileName)
        {
            var path = "\\Reports\\" + fileName;
            // The path is cut after the first "Reports", which is always at index 1. For example,
            // "\Reports\PermissionsReport_17.xlsx" becomes "\Reports", so the whole directory is
            // cleaned rather than one file.
            path = path.Substring(0, path.IndexOf("Reports", StringComparison.InvariantCultureIgnoreCase) + "Reports".Length);
            _filesController.Value.CleanDirectory(packageId, path, true);
        }
    }
}
