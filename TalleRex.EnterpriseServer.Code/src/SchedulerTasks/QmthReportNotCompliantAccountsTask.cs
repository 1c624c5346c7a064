/*
 * Finds the package owner's accounts that lack a licence matching the Office app pattern and mails
 * them as an Excel workbook. DoWorkAsync reads the notify list and the single OFFICE_APP_REGEX
 * parameter. It asks QmthProgramReport for the non-compliant accounts, together with each user's
 * licences through an out parameter, and turns both into workbook bytes. SendReportAsync then
 * expands the owner's mail template, uploads the bytes to report blob storage and sends one
 * attached copy per listed address. Cancellation propagates; every other exception is logged and
 * the run still ends with its closing log line.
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
    public class QmthReportNotCompliantAccountsTask : SchedulerTask
    {
        /// <summary>
        /// Attachment file name; the blob upload is labelled separately as qmth-not-compliant.
        /// </summary>
        private const string AdditionalReportName = "UsersWithoutCompliantLicense.xlsx";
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

        public QmthReportNotCompliantAccountsTask(SecurityContext securityContext,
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
                _taskManager.Write("Start QmthReportNotCompliantAccountsTask");

                var task = _taskManager.TopTask;

                // May hold several addresses separated by semicolons; if it is empty, the workbook
                // is built and uploaded but not mailed.
                var email = task.GetParamValue("EMAIL_ADDRESS_TO_NOTIFY").ToString();
                var node1 = task.GetParamValue("OFFICE_APP_REGEX");
                var rgx1 = node1.ToString();

                // Owner of the task's package; its user id scopes the account search and selects
                // the mail template and CSS settings.
                var user = _packageController.Value.GetPackageOwner(task.PackageId);

                _taskManager.WriteParameter("user", user.Username);
                var qmthReport = new QmthProgramReport(_securityContext,
                    _organizationController,
                    _microsoftOnlineServicesController,
                    _reportsManager,
                    _remoteDesktopServicesController,
                    _packageController,
                    _userController,
                    _taskManager,
                    _office365LicensesController);

                // Returns the accounts without a compliant licence and fills usersLicenses, which
                // the workbook step needs alongside them.
                var accountsWithoutLicense = qmthReport.GetAccountsWithoutCompliantLicenses(user.UserId,
                    out var usersLicenses, rgx1);
                var additionalReportData = qmthReport.GetAdditionalReportExcelData(accountsWithoutLicense, usersLicenses);
                await SendReportAsync(user, email, additionalReportData);
            }
            catch (OperationCanceledException)
            {
                // Lets cancellation end the task without a log entry; the closing Write below is
                // not reached in that case.
                throw;
            }
            catch (Exception ex)
            {
                // Failures from the lookup, report building, upload or mail all land here instead
                // of failing the scheduled run.
                _taskManager.WriteError(ex);
            }
            _taskManager.Write("End QmthReportNotCompliantAccountsTask");
        }

        private async Task SendReportAsync(Base.Users.UserInfo user, string email, byte[] additionalReportData)
        {
            var letter = _userController.Value.GetMailTemplate(user.UserId, "QmthReportNotCompliantAccountsLetter");

            var from = letter.From;
            var bcc = letter.CC;
            var priority = letter.Priority;
            var subject = letter.Subject;
            // The owner's HtmlMail flag picks the HTML or plain body, and the same flag tells
            // SendMessage how to send.
            var body_text = user.HtmlMail ? letter.HtmlBody : letter.TextBody;

            // Tokens come from QmthProgramReportLetter, the same source the program report task
            // uses, and fill both the body and the subject.
            var accountHastable = new QmthProgramReportLetter().GetTemplateHashtable(_userController.Value, _organizationController.Value);
            var body = _packageController.Value.EvaluateTemplate(body_text, accountHastable);
            subject = _packageController.Value.EvaluateTemplate(subject, accountHastable);

            // The upload runs first, so a workbook is stored even when no address is configured or
            // a later send fails.
            await ReportBlobUploadHelper.TryUploadAsync(_reportBlobService.Value, user.UserId, additionalReportData, "qmth-not-compliant", "qmth-not-compliant");

            if (!string.IsNullOrEmpty(email))
            {
                // Splitting on ';' and trimming turns "first ; second" into "first" and "second";
                // empty segments are kept and are sent to as well.
                var addresses = email.Split(';').Select(m => m.Trim()).ToArray();
                foreach (var address in addresses)
                {
                    _taskManager.WriteParameter("to", address);
                    _taskManager.WriteParameter("subject", subject);

                    // Each pass wraps the same byte array in a new stream; the using declaration
                    // disposes it when the pass ends, so the next message cannot reuse it.
                    using var report = new MemoryStream(additionalReportData);
                    Attachment[] attachments = { new(report, AdditionalReportName, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet") };
                    // Called once per address with the same subject, body and attachment name.
                    _mailHelper.Value.SendMessage(from, address, bcc, subject, body,
                        _userController.Value.GetUserGlobalMailCSSSettings(user.UserId), priority, user.HtmlMail, attachments, letter.AipLabelId);
                }
            }
        }
    }
}
