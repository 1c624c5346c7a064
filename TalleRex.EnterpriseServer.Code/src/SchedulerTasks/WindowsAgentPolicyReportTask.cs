/*
 * Generates a Windows agent policy report for a package, optionally narrowed to one organization,
 * uploads it and mails it. DoWorkAsync loads the schedule and reads ORGANIZATION_ID and the
 * comma-separated EMAIL_ADDRESS_TO_NOTIFY from the top task. It asks
 * WindowsAgentPolicyReportManager, built in the constructor, for the data and the Excel bytes.
 * SendMessageWithAttachedReport fills the template once and sends it twice: to the manual
 * addresses through IMailHelper via SendReport, and through INotificationGroupProcessor for the
 * schedule with the same manual list. Once the try block is entered, a one-time schedule is
 * deleted in finally whatever the outcome.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Notifications;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.WindowsAgentPolicy;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    public class WindowsAgentPolicyReportTask : SchedulerTask
    {
        private readonly ITaskManager _taskManager;
        private readonly Defer<ISchedulerController> _schedulerController;
        private readonly Defer<IUserController> _userController;
        private readonly WindowsAgentPolicyReportManager _reportManager;
        private readonly Defer<IPackageController> _packageController;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<TalleRex.EnterpriseServer.Code.Common.IMailHelper> _mailHelper;

        private readonly Defer<INotificationGroupProcessor> _notificationGroupProcessor;
        private readonly Defer<IReportBlobService> _reportBlobService;

        /// <summary>
        /// The Exchange, Windows agent and Microsoft Online controllers and the DbContext factory
        /// are not stored; they are only forwarded to the report manager.
        /// </summary>
        public WindowsAgentPolicyReportTask(ITaskManager taskManager, Defer<ISchedulerController> schedulerController,
            Defer<IPackageController> packageController, Defer<IExchangeServerController> exchangeServerController,
            Defer<IOrganizationController> organizationController, Defer<IWindowsAgentController> windowsAgentController,
            Defer<IUserController> userController,
            Defer<IMicrosoftOnlineServicesController> microsoftOnlineServicesController,
            IDbContextFactory dbContextFactory, Defer<TalleRex.EnterpriseServer.Code.Common.IMailHelper> mailHelper,
            Defer<INotificationGroupProcessor> notificationGroupProcessor,
            Defer<IReportBlobService> reportBlobService)
        {
            _taskManager = taskManager;
            _mailHelper = mailHelper;
            _schedulerController = schedulerController;
            _userController = userController;
            _packageController = packageController;
            _organizationController = organizationController;
            _notificationGroupProcessor = notificationGroupProcessor;
            // The report manager is created per task instance and receives the same user
            // controller wrapper and task manager this class uses.
            _reportManager = new WindowsAgentPolicyReportManager(
                dbContextFactory,
                packageController,
                exchangeServerController,
                organizationController,
                microsoftOnlineServicesController,
                windowsAgentController,
                _userController,
                _taskManager);
            _reportBlobService = reportBlobService;
        }

        public override async Task DoWorkAsync()
        {
            _taskManager.Write("Start WindowsAgentPolicyReportTask");

            // The schedule is read before the try block so finally can inspect it; if this call
            // throws, neither the report work nor the finally block runs.
            var scheduleInfo = _schedulerController.Value.GetSchedule(_taskManager.TopTask.ScheduleId);

            try
            {
                var topTask = _taskManager.TopTask;
                // A missing ORGANIZATION_ID becomes an empty string, which later selects the
                // generic upload and the "All Organizations" label.
                var organizationId = topTask.GetParamValue("ORGANIZATION_ID")?.ToString() ?? string.Empty;
                var emails = topTask.GetParamValue("EMAIL_ADDRESS_TO_NOTIFY")?.ToString()?.Split(',').Select(s => s.Trim())
                    ?? Array.Empty<string>();

                // The effective user of the top task acts as the report owner for data access,
                // upload and mail template.
                var owner = _userController.Value.GetUser(topTask.EffectiveUserId);

                var data = await _reportManager.GetWindowsAgentPolicyReportData(topTask.PackageId, owner.UserId, organizationId);

                // With no data, nothing is uploaded or mailed, but the finally block still runs
                // and may delete a one-time schedule.
                if (!data.Any())
                {
                    _taskManager.WriteWarning("Report data was not found");
                    return;
                }

                var report = _reportManager.GenerateReport(data);

                // Only a positive integer id uses the organization-specific upload with its
                // display name. "17" uploads for organization 17, while "", "0", "-3" or "abc"
                // fall back to the generic upload.
                if (int.TryParse(organizationId, out var parsedOrgId) && parsedOrgId > 0)
                {
                    var displayName = _organizationController.Value.GetOrganizationDisplayNameForReports(parsedOrgId);
                    await ReportBlobUploadHelper.TryUploadAsync(
                        _reportBlobService.Value, owner.UserId, report, "windows-agent-policy", parsedOrgId, displayName, "windows-agent-policy");
                }
                else
                {
                    await ReportBlobUploadHelper.TryUploadAsync(
                        _reportBlobService.Value, owner.UserId, report, "windows-agent-policy", "windows-agent-policy");
                }

                await SendMessageWithAttachedReport(owner, string.Join(",", emails), report,
                    "WindowsAgentReportDefaultTemplate", "WindowsAgentPolicyReport", organizationId,
                    topTask.ScheduleId);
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
                // This check runs after success, the early return, a logged error and a rethrown
                // cancellation alike.
                if (scheduleInfo.ScheduleType == ScheduleType.OneTime)
                    _schedulerController.Value.DeleteSchedule(scheduleInfo.ScheduleId);

                _taskManager.Write("End WindowsAgentPolicyReportTask");
            }
        }

        /// <summary>
        /// Builds one evaluated subject and body from the named template. It sends the report to
        /// the given addresses, then hands the same content with a fresh attachment to the
        /// notification group processor for the schedule.
        /// </summary>
        private async Task SendMessageWithAttachedReport(UserInfo user, string email, byte[] reportData,
            string mailTemplate, string reportName, string organizationId, int scheduleId)
        {
            _taskManager.Write("SendMessage");

            // The file name carries no organization or owner suffix, so every run produces
            // "WindowsAgentPolicyReport.xlsx".
            string reportFileName = $"{reportName}.xlsx";

            var mainAttachments = new global::System.Collections.Generic.List<Attachment>();
            // The direct send and the notification send each get their own attachment and
            // MemoryStream over the same bytes, so the two sends never share one stream.
            PrepareAttachment(reportFileName, reportData, mainAttachments);

            var tpl = _userController.Value.GetMailTemplate(user.UserId, mailTemplate);
            var from = tpl.From;
            var cc = tpl.CC;
            var subject = tpl.Subject;
            var isHtml = user.HtmlMail;
            var body = isHtml ? tpl.HtmlBody : tpl.TextBody;

            var model = new WingowsAgentReportLetter
            {
                OrganizationName = !string.IsNullOrEmpty(organizationId) ? organizationId : "All Organizations"
            };
            var priority = tpl.Priority;

            // Body and subject are evaluated once here and reused unchanged for both sends.
            var tplHash = model.GetTemplateHashtable(_userController.Value, _organizationController.Value);

            body = _packageController.Value.EvaluateTemplate(body, tplHash);
            subject = _packageController.Value.EvaluateTemplate(subject, tplHash);

            // If the address string is empty, SendReport logs the parameters but sends nothing;
            // the notification group send below still happens.
            SendReport(user, email, from, subject, body, cc, priority, isHtml, tpl.AipLabelId, mainAttachments);

            var notificationAttachments = new global::System.Collections.Generic.List<Attachment>();
            // Unlike the direct send, the notification message gets an attachment only when the
            // report bytes are present and non-empty.
            if (reportData != null && reportData.Length > 0)
            {
                PrepareAttachment(reportFileName, reportData, notificationAttachments);
            }
            // The same address string is passed as manualEmails, so the processor receives the
            // manual recipients alongside the schedule's group.
            await SendNotificationGroupMessage(
                scheduleId,
                from,
                cc,
                subject,
                body,
                priority,
                isHtml,
                notificationAttachments,
                tpl.AipLabelId,
                manualEmails: email);
        }

        /// <summary>
        /// Each call wraps the bytes in a new MemoryStream that belongs to the returned attachment.
        /// </summary>
        private static void PrepareAttachment(string name, byte[] reportData, ICollection<Attachment> attachments)
        {
            var ms = new MemoryStream(reportData);
            var att = new Attachment(ms, name, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
            attachments.Add(att);
        }

        private void SendReport(UserInfo user, string email, string from, string subject, string body,
            string cc, MailPriority priority, bool isHtml, string aipLabelId, global::System.Collections.Generic.List<Attachment> attachments)
        {
            _taskManager.WriteParameter("from", from);
            _taskManager.WriteParameter("email", email);
            _taskManager.WriteParameter("subject", subject);
            _taskManager.WriteParameter("body", body);
            // The parameters above are written even when there is no address, but the send, its
            // result and the end marker are then skipped.
            if (!string.IsNullOrEmpty(email))
            {
                int ret = _mailHelper.Value.
                        SendMessage(from, email, cc, subject, body,
                        _userController.Value.GetUserGlobalMailCSSSettings(user.UserId),
                        priority, isHtml, attachments.ToArray(), aipLabelId);
                // Zero means success; any other code is logged as an error and not thrown.
                if (ret == 0)
                    _taskManager.Write("SendMessage OK");
                else
                    _taskManager.WriteError("SendMessage error ", "error code", ret.ToString());

                _taskManager.WriteParameter("", ret);

                _taskManager.Write("End SendMessage");
            }
        }

        /// <summary>
        /// Sends through the notification group processor for the given schedule. Any exception,
        /// including cancellation, is reduced to a warning, so a failure here never fails the
        /// report task.
        /// </summary>
        private async Task SendNotificationGroupMessage(
            int scheduleId,
            string from,
            string cc,
            string subject,
            string body,
            MailPriority priority,
            bool isHtml,
            global::System.Collections.Generic.List<Attachment> attachments,
            string aipLabelId,
            string manualEmails = null)
        {
            try
            {
                // A blank address string sends null rather than an empty list, and otherwise
                // ReportEmailHelper.SplitRecipients parses it.
                var manualList = string.IsNullOrWhiteSpace(manualEmails)
                    ? null
                    : ReportEmailHelper.SplitRecipients(manualEmails);
                await _notificationGroupProcessor.Value.SendMessage(
                    scheduleId, from, cc, string.Empty, subject, body, string.Empty, priority, isHtml, attachments.ToArray(), aipLabelId, manualList);
            }
            catch (Exception)
            {
                // Only this fixed warning is written and the exception details are not logged; the
                // direct send has already finished by this point.
                _taskManager.WriteWarning("Error sending notification group message");
            }
        }
    }
}
