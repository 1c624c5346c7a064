/*
 * Builds the program licence report for a package owner and delivers it as an Excel workbook.
 * DoWorkAsync reads the notify address list and three app-name patterns from the running task's
 * parameters. It has QmthProgramReport generate the report and its Excel bytes for the owner's
 * user id, then passes those bytes to SendReportAsync. That method fills in the owner's mail
 * template, uploads the workbook to report blob storage and mails one copy to each listed address.
 * Cancellation escapes the task; any other exception is logged and the run still writes its end
 * line.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.HostedSolution.Managers;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.RemoteDesktopServices;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    public class QmthProgramReportTask : SchedulerTask
    {
        /// <summary>
        /// File name the workbook carries as a mail attachment; the blob upload uses its own
        /// labels.
        /// </summary>
        private const string ReportName = "QmthProgramReport.xlsx";
        private readonly TalleRex.Base.Defer.Defer<IMailHelper> _mailHelper;
        private readonly TalleRex.Base.Defer.Defer<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;
        private readonly TalleRex.Base.Defer.Defer<IOffice365LicensesController> _office365LicensesController;
        private readonly TalleRex.Base.Defer.Defer<IOrganizationController> _organizationController;
        private readonly TalleRex.Base.Defer.Defer<IPackageController> _packageController;
        private readonly TalleRex.Base.Defer.Defer<IRemoteDesktopServicesController> _remoteDesktopServicesController;
        private readonly TalleRex.Base.Defer.Defer<IReportBlobService> _reportBlobService;
        private readonly TalleRex.Base.Defer.Defer<IReportsManager> _reportsManager;
        private readonly SecurityContext _securityContext;
        private readonly ITaskManager _taskManager;
        private readonly TalleRex.Base.Defer.Defer<IUserController> _userController;

        public QmthProgramReportTask(SecurityContext securityContext,
            TalleRex.Base.Defer.Defer<IOrganizationController> organizationController,
            TalleRex.Base.Defer.Defer<IMailHelper> mailHelper,
            TalleRex.Base.Defer.Defer<IMicrosoftOnlineServicesController> microsoftOnlineServicesController,
            TalleRex.Base.Defer.Defer<IUserController> userController,
            ITaskManager taskManager,
            TalleRex.Base.Defer.Defer<IReportsManager> reportsManager,
            TalleRex.Base.Defer.Defer<IRemoteDesktopServicesController> remoteDesktopServicesController,
            TalleRex.Base.Defer.Defer<IPackageController> packageController,
            TalleRex.Base.Defer.Defer<IOffice365LicensesController> office365LicensesController,
            TalleRex.Base.Defer.Defer<IReportBlobService> reportBlobService)
        {
            _office365LicensesController = office365LicensesController;
            _mailHelper = mailHelper;
            _taskManager = taskManager;
            _securityContext = securityContext;
            _organizationController = organizationController;
            _microsoftOnlineServicesController = microsoftOnlineServicesController;
            _reportsManager = reportsManager;
            _remoteDesktopServicesController = remoteDesktopServicesController;
            _packageController = packageController;
            _userController = userController;
            _reportBlobService = reportBlobService;
        }

        public override async Task DoWorkAsync()
        {
            try
            {
                _taskManager.Write("Start QmthProgramReportTask");

                var task = _taskManager.TopTask;

                // Semicolon-separated recipients; an empty value still produces the report and the
                // upload but sends no mail.
                var email = task.GetParamValue("EMAIL_ADDRESS_TO_NOTIFY").ToString();
                var node1 = task.GetParamValue("OFFICE_APP_REGEX");
                var rgx1 = node1.ToString();

                var node2 = task.GetParamValue("PROJECT_APP_REGEX");
                var rgx2 = node2.ToString();

                var node3 = task.GetParamValue("VISIO_APP_REGEX");
                var rgx3 = node3.ToString();
                // The package owner drives everything below: report scope, mail template, HTML or
                // text choice and CSS settings all come from this user's id.
                var user = _packageController.Value.GetPackageOwner(task.PackageId);

                _taskManager.WriteParameter("user", user.Username);
                // Receives the deferred wrappers themselves, not their resolved values.
                var qmthReport = new QmthProgramReport(_securityContext,
                    _organizationController,
                    _microsoftOnlineServicesController,
                    _reportsManager,
                    _remoteDesktopServicesController,
                    _packageController,
                    _userController,
                    _taskManager,
                    _office365LicensesController);

                // Patterns go in the order Office, Project, Visio.
                var report = qmthReport.QmthReportGenerate(user.UserId, rgx1, rgx2, rgx3);
                var reportData = qmthReport.GetQmthReportExcelData(report);

                await SendReportAsync(user, email, reportData);
            }
            catch (OperationCanceledException)
            {
                // Rethrown so a stop request ends the task instead of being logged as a failure;
                // the end line below is then skipped.
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure, including one while sending, is logged here and the task
                // completes normally.
                _taskManager.WriteError(ex);
            }
            _taskManager.Write("End QmthProgramReportTask");
        }
        private async Task SendReportAsync(Base.Users.UserInfo user, string email, byte[] reportData)
        {
            var letter = _userController.Value.GetMailTemplate(user.UserId, "QmthProgramReportLetter");

            var from = letter.From;
            var bcc = letter.CC;
            var priority = letter.Priority;
            var subject = letter.Subject;
            // The same HtmlMail flag is later passed to SendMessage, so the body format and the
            // message type stay in step.
            var body_text = user.HtmlMail ? letter.HtmlBody : letter.TextBody;

            var accountHastable = new QmthProgramReportLetter().GetTemplateHashtable(_userController.Value, _organizationController.Value);
            // Body and subject are both expanded with the one token table built above.
            var body = _packageController.Value.EvaluateTemplate(body_text, accountHastable);
            subject = _packageController.Value.EvaluateTemplate(subject, accountHastable);

            // Uploaded before any mail is sent, whether or not there are recipients.
            await ReportBlobUploadHelper.TryUploadAsync(_reportBlobService.Value, user.UserId, reportData, "qmth-program", "qmth-program");

            if (!string.IsNullOrEmpty(email))
            {
                // TO can be delimited string
                var addresses = email.Split(';').Select(m => m.Trim()).ToArray();
                // One message per address. For example, "first; second" gives two sends, to
                // "first" and "second". A trailing semicolon leaves an empty last entry, which is
                // still passed to SendMessage.
                foreach (var address in addresses)
                {
                    _taskManager.WriteParameter("to", address);
                    _taskManager.WriteParameter("subject", subject);

                    // A fresh stream over the same bytes for each message, because the using
                    // declaration disposes it at the end of each loop pass.
                    using var report = new MemoryStream(reportData);
                    Attachment[] attachments = { new(report, ReportName, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet") };
                    // CSS settings are looked up again for every recipient.
                    _mailHelper.Value.SendMessage(from, address, bcc, subject, body,
                        _userController.Value.GetUserGlobalMailCSSSettings(user.UserId), priority, user.HtmlMail, attachments, letter.AipLabelId);
                }
            }
        }
    }
}
