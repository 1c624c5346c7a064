/*
 * Builds a security groups spreadsheet for one organization named by schedule parameter and
 * uploads it to report blob storage. It then emails the report to a direct address and to the
 * schedule's notification groups. A null report sends the failure letter without an attachment; a
 * generated report sends the success letter and then cleans the package's reports directory.
 * Errors other than cancellation are logged and swallowed. When the remove flag is set, the
 * finally block deletes the schedule whether or not the run succeeded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Mail;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Files;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Notifications;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks.OrganizationTasks
{
    public class SecurityGroupsReportTask : SchedulerTask
    {
        private readonly IDataProvider _dataProvider;

        private readonly Defer<IMailHelper> _mailHelper;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IPackageController> _packageController;
        private readonly Defer<IReportBlobService> _reportBlobService;
        private readonly SecurityContext _securityContext;
        private readonly ITaskManager _taskManager;
        private readonly Defer<IUserController> _userController;
        private readonly Defer<IFilesController> _filesController;
        private readonly Defer<INotificationGroupProcessor> _notificationGroupProcessor;

        public SecurityGroupsReportTask(
            SecurityContext securityContext,
            Defer<IPackageController> packageController,
            Defer<IMailHelper> mailHelper,
            Defer<IOrganizationController> organizationController,
            Defer<IUserController> userController,
            ITaskManager taskManager,
            IDataProvider dataProvider,
            Defer<IFilesController> filesController,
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
            _notificationGroupProcessor = notificationGroupProcessor;
            _reportBlobService = reportBlobService;
        }

        public override async Task DoWorkAsync()
        {
            // Declared before the try so the finally block can read it; if an exception occurs
            // before the parameter is parsed, it stays false and the schedule is kept.
            var removeScheduleAfterExecution = false;
            try
            {
                _taskManager.Write("Start SecurityGroupsReportTask");
                var topTask = _taskManager.TopTask;
                var email = topTask.GetParamValue(ScheduleTaskParamters
                    .SecurityGroupsReportTask.EmailParameter).ToString();
                var organizationId = topTask.GetParamValue(ScheduleTaskParamters
                    .SecurityGroupsReportTask.OrganizationIdParameter).ToString();
                // ParseBool's default of false applies when the parameter cannot be read as a
                // boolean.
                removeScheduleAfterExecution = TalleRex.Providers.Base.Common.Utils.ParseBool(Convert.ToString(topTask.GetParamValue(ScheduleTaskParamters
                        .SecurityGroupsReportTask.RemoveScheduleAfterExecutionParameter)), false);

                _taskManager.WriteParameter("email", email);
                _taskManager.WriteParameter("organizationId", organizationId);
                _taskManager.WriteParameter("removeScheduleAfterExecution", removeScheduleAfterExecution);

                var user = _packageController.Value.GetPackageOwner(topTask.PackageId);
                _taskManager.WriteParameter("user", user.Username);

                var itemName = topTask.ItemName;
                // The TryParse result is not checked; a non-numeric parameter leaves id at 0, and
                // 0 is what GetOrganization receives.
                int.TryParse(organizationId, out var id);
                var org = _organizationController.Value.GetOrganization(id);
                // The raw parameter string goes into the file name, so "42" gives
                // "SecurityGroupReport_42.xlsx".
                var reportName = "SecurityGroupReport_" + organizationId + ".xlsx";
                var reportData =
                    _organizationController.Value.GenerateSecurityGroupReport(org.Id);
                var organizationDisplayName = _organizationController.Value
                    .GetOrganizationDisplayNameForReports(org.Id);

                // The failure letter is sent with an empty array, which
                // SendMessageWithAttachedReport treats as "no attachment".
                if (reportData == null)
                {
                    // send error notification
                    await SendMessageWithAttachedReport(user, email, Array.Empty<byte>(), organizationId, organizationDisplayName,
                        "SecurityGroupsReportFailedNotificationLetter", reportName, topTask.ScheduleId);
                }
                else
                {
                    // The upload happens before any mail is sent.
                    await ReportBlobUploadHelper.TryUploadAsync(
                        _reportBlobService.Value, user.UserId, reportData,
                        "security-groups", "security-groups");

                    // send success notification
                    await SendMessageWithAttachedReport(user, email, reportData, organizationId, organizationDisplayName,
                        "SecurityGroupsReportSuccessNotificationLetter", reportName, topTask.ScheduleId);

                    // cleanup reports directory
                    CleanReportsDirectory(topTask.PackageId, reportName);
                }
            }

            catch (OperationCanceledException)
            {
                // Cancellation propagates to the scheduler; the finally block still runs first, so
                // a one-shot schedule is removed.
                throw;
            }
            catch (Exception ex)
            {
                // Other exceptions are logged and not rethrown, so "End SecurityGroupsReportTask"
                // is still written and the run ends normally.
                _taskManager.WriteError(ex);
            }
            finally
            {
                if (removeScheduleAfterExecution)
                {
                    // The schedule is deleted under the current security context user, not the
                    // package owner.
                    _dataProvider.DeleteSchedule(_securityContext.User.UserId,
                        _taskManager.TopTask.ScheduleId);
                }
            }

            _taskManager.Write("End SecurityGroupsReportTask");
        }

        /// <summary>
        /// Wraps the bytes in a MemoryStream and adds an attachment with the xlsx spreadsheet MIME
        /// type under the given name.
        /// </summary>
        private static void PrepareAttachment(string name, byte[] reportData, ICollection<Attachment> attachments)
        {
            var att = new Attachment(new MemoryStream(reportData), name, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
            attachments.Add(att);
        }

        public async Task SendMessageWithAttachedReport(UserInfo user,
            string email,
            byte[] reportData,
            string organizationId,
            string organizationName,
            string mailTemplate,
            string reportName,
            int scheduleId)
        {
            _taskManager.Write("SendMessage");
            var attachments = new List<Attachment>();
            // The pattern matches only a non-null array with at least one byte.
            if (reportData is { Length: > 0 })
            {
                PrepareAttachment(reportName, reportData, attachments);
            }

            var templateItem = _userController.Value.GetMailTemplate(user.UserId,
                mailTemplate);

            var from = templateItem.From;
            var cc = templateItem.CC;
            var subject = templateItem.Subject;
            // HTML versus text follows the user's HtmlMail preference rather than whether the
            // template has an HTML body.
            var isHtml = user.HtmlMail;
            var body = isHtml ? templateItem.HtmlBody : templateItem.TextBody;

            // The same letter model is used for both the success and failure templates, and only
            // OrganizationName is set on it.
            var groupLetter =
                new TalleRex.EnterpriseServer.Base.MailTemplate.Models
                    .SecurityGroupsReportSuccessTaskLetter();
            groupLetter.OrganizationName = organizationName;

            var priority = templateItem.Priority;

            var templateHashtable = groupLetter.GetTemplateHashtable(_userController.Value, _organizationController.Value);
            body = _packageController.Value.EvaluateTemplate(body, templateHashtable);
            subject = _packageController.Value.EvaluateTemplate(subject, templateHashtable);

            // The direct send runs synchronously before the group send.
            SendReport(user, email, from, subject, body, cc, priority, isHtml, templateItem.AipLabelId, attachments);

            // Deliver to notification groups but skip recipients already covered above.
            attachments = new List<Attachment>();
            if (reportData is { Length: > 0 })
            {
                PrepareAttachment(reportName, reportData, attachments);
            }

            // The direct address is passed so notification groups can skip a recipient who already
            // got the report.
            await SendNotificationGroupMessage(scheduleId, from, cc, subject, body, priority, isHtml,
                attachments, templateItem.AipLabelId, email);
        }

        private void SendReport(UserInfo user, string email, string from, string subject, string body,
            string cc,
            global::System.Net.Mail.MailPriority priority, bool isHtml, string aipLabelId, List<Attachment> attachments)
        {
            _taskManager.WriteParameter("from", from);
            _taskManager.WriteParameter("email", email);
            _taskManager.WriteParameter("subject", subject);
            _taskManager.WriteParameter("body", body);

            // An empty address skips the direct send, but the from, email, subject and body
            // parameters above are still logged.
            if (!String.IsNullOrEmpty(email))
            {
                var result = _mailHelper.Value.SendMessage(from, email, cc, subject, body,
                    _userController.Value.GetUserGlobalMailCSSSettings(user.UserId),
                    priority, isHtml, attachments.ToArray(), aipLabelId);
                // A result of 0 is logged as success; any other code is logged as an error
                // together with its value.
                if (result == 0) _taskManager.Write("SendMessage OK");
                else _taskManager.WriteError("SendMessage error ", "error code", result.ToString());

                _taskManager.WriteParameter("", result);
                _taskManager.Write("End SendMessage");
            }
        }

        private async Task SendNotificationGroupMessage(
            int scheduleId,
            string from,
            string cc,
            string subject,
            string body,
            global::System.Net.Mail.MailPriority priority,
            bool isHtml,
            List<Attachment> attachments,
            string aipLabelId,
            string manualEmails = null)
        {
            try
            {
                // With no direct address, null is passed and no group recipient is excluded;
                // otherwise the string is split into individual recipients.
                var alreadySent = string.IsNullOrWhiteSpace(manualEmails)
                    ? null
                    : ReportEmailHelper.SplitRecipients(manualEmails);

                // The CSS argument is string.Empty here, while the direct send uses the user's
                // global mail CSS settings.
                await _notificationGroupProcessor.Value.SendMessage(
                    scheduleId,
                    from,
                    cc,
                    string.Empty,
                    subject,
                    body,
                    string.Empty,
                    priority,
                    isHtml,
                    attachments.ToArray(),
                    aipLabelId,
                    alreadySentEmails: alreadySent);
            }
            catch (Exception ex)
            {
                // Only a generic warning is logged; the exception's details are not recorded.
                _taskManager.WriteWarning("Error sending notification group message");
            }
        }

        private void CleanReportsDirectory(int packageId, string fileName)
        {
            // The path is cut off just after "Reports", so any file name gives "\Reports". For
            // example, "\Reports\SecurityGroupReport_42.xlsx" has "Reports" at index 1, 1 + 7 = 8,
            // and Substring(0, 8) is "\Reports"; the whole directory is then cleaned, not just
            // this file.
            var path = "\\Reports\\" + fileName;
            path = path.Substring(0, path.IndexOf("Reports", StringComparison.InvariantCultureIgnoreCase) +
                                     "Reports".Length);
            _filesController.Value.CleanDirectory(packageId, path, true);
        }
    }
}
