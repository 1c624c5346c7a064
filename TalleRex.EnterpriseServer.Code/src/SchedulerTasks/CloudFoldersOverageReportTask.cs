/*
 * Builds a cloud folders report as an Excel workbook for the package owner, then mails it to the
 * task's address and to the schedule's notification group. DoWorkAsync reads the task parameters,
 * fetches the report rows, turns them into bytes, uploads a copy when there is any data, and hands
 * the bytes to SendMessage. SendMessage renders the owner's mail template, sends the direct email,
 * and then forwards the same letter through SendNotificationGroupMessage. Failures other than
 * cancellation are logged, not rethrown. The one-time schedule is removed in the finally block and
 * again from OnCancel, so a finished or cancelled run never stays scheduled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.ExchangeServer;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.Managers;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.HostedSolution.CynedexCloudFolders;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Notifications;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    public class CloudFoldersOverageReportTask : SchedulerTask
    {
        private readonly Defer<ICynedexCloudFoldersController> _enterpriseStorageController;
        private readonly Defer<IMailHelper> _mailHelper;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IPackageController> _packageController;
        private readonly Defer<IReportBlobService> _reportBlobService;
        private readonly ITaskManager _taskManager;
        private readonly Defer<IUserController> _userController;
        private readonly Defer<INotificationGroupProcessor> _notificationGroupProcessor;

        /// <summary>
        /// Parameter keys read from the top task; they must match the parameter ids stored on the
        /// schedule.
        /// </summary>
        private readonly string EMAIL = "EMAIL";
        private readonly string INCLUDE_PERSONAL_FOLDERS = "INCLUDE_PERSONAL_FOLDERS";

        private readonly string INCLUDE_SHARED_FOLDERS = "INCLUDE_SHARED_FOLDERS";
        private readonly string ORGANIZATION_ID = "ORGANIZATION_ID";

        public CloudFoldersOverageReportTask(Defer<IPackageController> packageController,
            Defer<ICynedexCloudFoldersController> enterpriseStorageController,
            Defer<IOrganizationController> organizationController, Defer<IUserController> userController,
            ITaskManager taskManager, Defer<IMailHelper> mailHelper, Defer<INotificationGroupProcessor> notificationGroupProcessor, Defer<IReportBlobService> reportBlobService)
        {
            _packageController = packageController;
            _enterpriseStorageController = enterpriseStorageController;
            _organizationController = organizationController;
            _userController = userController;
            _taskManager = taskManager;
            _mailHelper = mailHelper;
            _notificationGroupProcessor = notificationGroupProcessor;
            _reportBlobService = reportBlobService;
        }

        public override async Task DoWorkAsync()
        {
            _taskManager.Write("Start CloudFoldersOverageReportTask");

            try
            {
                var topTask = _taskManager.TopTask;
                var email = topTask.GetParamValue(EMAIL).ToString();
                var organizationIdVal = topTask.GetParamValue(ORGANIZATION_ID).ToString();
                // A missing or empty organization id becomes 0, for example "" gives 0 and "15"
                // gives 15. Non-numeric text throws FormatException, which the general catch below
                // logs.
                var organizationId = !string.IsNullOrEmpty(organizationIdVal) ? Convert.ToInt32(organizationIdVal) : 0;
                // Convert.ToBoolean accepts "True" or "false" in any case; any other text throws
                // FormatException and the run ends in the general catch.
                var isSharedFolders = Convert.ToBoolean(topTask.GetParamValue(INCLUDE_SHARED_FOLDERS).ToString());
                var isPersonalFolders = Convert.ToBoolean(topTask.GetParamValue(INCLUDE_PERSONAL_FOLDERS).ToString());

                _taskManager.WriteParameter("email", email);
                _taskManager.WriteParameter("organizationId", organizationId);
                _taskManager.WriteParameter("includeSharedFolders", isSharedFolders);
                _taskManager.WriteParameter("includePersonalFolders", isPersonalFolders);

                // The package owner is both the user whose report is built and the user whose mail
                // template and CSS settings are used later.
                var user = _packageController.Value.GetPackageOwner(topTask.PackageId);
                _taskManager.WriteParameter("user", user.Username);

                var overageReports = _enterpriseStorageController.Value.GetCloudFoldersReport(user.UserId, organizationId,
                    isSharedFolders, isPersonalFolders);

                // The generated data is disposed when this block ends, so its bytes are copied
                // into reportData first. A null result gives an empty byte array, so an empty
                // attachment is still sent.
                using (var data = _enterpriseStorageController.Value.GenerateCloudFoldersReportExcelData(overageReports))
                {
                    var reportData = data?.ToArray() ?? Array.Empty<byte>();
                    var attachments = new List<Attachment>();
                    var organization = _organizationController.Value.GetOrganization(organizationId);
                    var organizationOverageName = "AllOrgs";

                    // The file name uses "AllOrgs" whenever no organization is returned for the
                    // id, as happens in the default case of id 0.
                    if (organization != null) organizationOverageName = organization.OrganizationId;

                    var reportName = $"CloudFoldersReport_{organizationOverageName}_{DateTime.Now.Date:yyyy-MM-dd}.xlsx";
                    PrepareAttachment(reportName, reportData, attachments);

                    var periodTitle = $"{DateTime.Now.Date:yyyy-MM-dd}";

                    // The upload is skipped for null or empty data, but the email is still sent
                    // either way.
                    if (data != null && data.Length > 0)
                        await ReportBlobUploadHelper.TryUploadAsync(_reportBlobService.Value, user.UserId, data,
                            "cloud-folders-overage", "cloud-folders-overage");

                    await SendMessage(user, email, periodTitle, attachments, topTask.ScheduleId, reportData, reportName);
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception exception)
            {
                _taskManager.WriteError(exception);
            }
            finally
            {
                // Runs after success, logged failure and cancellation alike, so a one-time
                // schedule is always attempted for deletion.
                _taskManager.TryDeleteOneTimeSchedule(_taskManager.TopTask);
            }

            _taskManager.Write("End CloudFoldersOverageReportTask");
        }

        /// <summary>
        /// Removes the one-time schedule of the cancelled task before the base cancellation
        /// handling runs.
        /// </summary>
        public override void OnCancel(BackgroundTask backgroundTask)
        {
            _taskManager.TryDeleteOneTimeSchedule(backgroundTask);

            base.OnCancel(backgroundTask);
        }

        /// <summary>
        /// Each call wraps a new MemoryStream over the same bytes with the xlsx content type. This
        /// lets the attachment list be rebuilt for a second send.
        /// </summary>
        private static void PrepareAttachment(string name, byte[] reportData, ICollection<Attachment> attachments)
        {
            var attachment = new Attachment(new MemoryStream(reportData), name,
                "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
            attachments.Add(attachment);
        }

        /// <summary>
        /// A missing template throws ObjectNotFoundException, which DoWorkAsync logs. In that case
        /// neither the direct email nor the notification group message is sent.
        /// </summary>
        private async Task SendMessage(UserInfo user, string email, string periodTitle, List<Attachment> attachments, int scheduleId,
            byte[] reportData, string reportName)
        {
            _taskManager.Write("SendMessage");

            var template = _userController.Value.GetMailTemplate(user.UserId, "CloudFoldersOverageReportLetter");

            if (template == null)
                throw new ObjectNotFoundException(
                    $"Mail template for user (id={user.UserId}) was not found.");

            // Supplies the placeholder values for template evaluation; only Period is set here, as
            // the report date in yyyy-MM-dd form.
            var template2 = new AzureUtilizationRecordsCollectorLetter();

            template2.Period = periodTitle;

            var from = template.From ?? string.Empty;
            var cc = template.CC ?? string.Empty;
            var subject = template.Subject;

            // The owner's HtmlMail setting picks the HTML or text body and is also passed to the
            // mailer as the format flag.
            bool isHtml = user.HtmlMail;

            var letterBodyStr = isHtml ? template.HtmlBody : template.TextBody;

            var priority = template.Priority;

            var templateHashtable = template2.GetTemplateHashtable(_userController.Value, _organizationController.Value);

            // Body and subject are evaluated against the same hashtable, so both see the same
            // placeholder values.
            letterBodyStr = _packageController.Value.EvaluateTemplate(letterBodyStr, templateHashtable);
            subject = _packageController.Value.EvaluateTemplate(subject, templateHashtable);

            _taskManager.WriteParameter("from", from);
            _taskManager.WriteParameter("cc", cc);
            _taskManager.WriteParameter("email", email);
            _taskManager.WriteParameter("subject", subject);
            _taskManager.WriteParameter("body", letterBodyStr);

            // The direct email is sent only when an address was given; the notification group
            // message below is sent either way.
            if (!string.IsNullOrEmpty(email))
            {
                var res = _mailHelper.Value.SendMessage(from, email, cc, subject, letterBodyStr,
                    _userController.Value.GetUserGlobalMailCSSSettings(user.UserId),
                    priority, isHtml, attachments.ToArray(), template.AipLabelId);

                // Only a result of 0 is logged as success; any other code is logged as an error
                // but does not stop the group send.
                if (res == 0)
                    _taskManager.Write("SendMessage OK");
                else
                    _taskManager.WriteError("SendMessage error ", "error code", res.ToString());

                _taskManager.WriteParameter("", res);

                _taskManager.Write("End SendMessage");
            }

            // The attachments are replaced with fresh ones built from the same bytes, so the group
            // send does not reuse the attachment objects already handed to the direct send.
            attachments.Clear();

            PrepareAttachment(reportName, reportData, attachments);

            await SendNotificationGroupMessage(scheduleId, from, cc, subject, letterBodyStr, priority, isHtml, attachments,
                template.AipLabelId, email);
        }

        /// <summary>
        /// Forwards the rendered letter to the notification group of the schedule, adding any
        /// comma-style manual recipients. A blank manual string passes null instead of an empty
        /// list. Any exception here, cancellation included, is only logged as a warning, so a group
        /// failure never fails the task.
        /// </summary>
        private async Task SendNotificationGroupMessage(int scheduleId, string from, string cc, string subject, string body,
            MailPriority priority, bool isHtml, List<Attachment> attachments, string aipLabelId,
            string manualEmails = null)
        {
            try
            {
                var manualList = string.IsNullOrWhiteSpace(manualEmails)
                    ? null
                    : ReportEmailHelper.SplitRecipients(manualEmails);
                await _notificationGroupProcessor.Value.SendMessage(scheduleId, from, cc, "", subject, body, "", priority,
                    isHtml, attachments.ToArray(), aipLabelId, manualList);
            }
            catch (Exception)
            {
                _taskManager.WriteWarning("Error sending notification group message");
            }
        }
    }
}
