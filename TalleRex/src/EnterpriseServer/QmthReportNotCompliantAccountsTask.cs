/*
 * Finds accounts without a compliant license through QmthProgramReport and mails a spreadsheet of
 * them to each address in the task's EMAIL_ADDRESS_TO_NOTIFY parameter. DoWork reads that
 * parameter and one regular expression string, looks up the package owner, and asks the report for
 * the non-compliant accounts while receiving each account's licenses through an out dictionary.
 * Both results go to GetAdditionalReportExcelData, and SendReport mails the bytes, one message per
 * semicolon-separated recipient. An exception from any step is logged and the closing log line is
 * still written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.MailTemplate.Models;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Code.HostedSolution.Managers;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;

namespace TalleRex.EnterpriseServer
{
    public class QmthReportNotCompliantAccountsTask : SchedulerTask
    {
        /// <summary>
        /// Attachment file name used for every recipient.
        /// </summary>
        private const string AdditionalReportName = "UsersWithoutCompliantLicense.xlsx";
        private readonly Lazy<SecurityContext> _securityContext;
        private readonly Lazy<IOrganizationController> _organizationController;
        private readonly Lazy<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;
        private readonly Lazy<IReportsManager> _reportsManager;
        private readonly Lazy<IRemoteDesktopServicesController> _remoteDesktopServicesController;
        private readonly Lazy<IPackageController> _packageController;
        private readonly Lazy<IUserController> _userController;
        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<IMailHelper> _mailHelper;
        private readonly Lazy<IOffice365LicensesController> _office365LicensesController;

        public QmthReportNotCompliantAccountsTask(
                                     Lazy<SecurityContext> securityContext,
                                     Lazy<IOrganizationController> organizationController,
                                     Lazy<IMailHelper> mailHelper,
                                     Lazy<IMicrosoftOnlineServicesController> microsoftOnlineServicesController,
                                     Lazy<IUserController> userController,
                                     Lazy<ITaskManager> taskManager,
                                     Lazy<IReportsManager> reportsManager,
                                     Lazy<IRemoteDesktopServicesController> remoteDesktopServicesController,
                                     Lazy<IPackageController> packageController,
                                     Lazy<IOffice365LicensesController> office365LicensesController)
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
        }

        public override void DoWork()
        {
            try
            {
                _taskManager.Value.Write("Start QmthReportNotCompliantAccountsTask");
                BackgroundTask topTask = _taskManager.Value.TopTask;
                string email = topTask.GetParamValue<string>("EMAIL_ADDRESS_TO_NOTIFY").ToString();
                string officeAppRegex = topTask.GetParamValue<string>("OFFICE_APP_REGEX").ToString();
                UserInfo user = _packageController.Value.GetPackageOwner(topTask.PackageId);
                _taskManager.Value.WriteParameter("user", user.Username);

                // The report is built from this task's own Lazy wrappers, so services resolved
                // through them are shared with this task.
                QmthProgramReport report = new QmthProgramReport(
                    _securityContext,
                    _organizationController,
                    _microsoftOnlineServicesController,
                    _reportsManager,
                    _remoteDesktopServicesController,
                    _packageController,
                    _userController,
                    _taskManager,
                    _office365LicensesController);

                // Declared ahead of the call because it is filled through an out parameter; its
                // keys are whatever the report call produces.
                Dictionary<int, Core.Common.Providers.Base.MicrosoftOnlineServices.Office365.O365UserLicense[]> accountsLicenses;

                // Only the office pattern and the owner's user id drive this check.
                var accountsWithoutProperLicense = report.GetAccountsWithoutCompliantLicenses(user.UserId, out accountsLicenses, officeAppRegex);

                // The account list and the license dictionary must come from the same call, since
                // the spreadsheet combines them.
                byte[] additionalExcelData = report.GetAdditionalReportExcelData(accountsWithoutProperLicense, accountsLicenses);

                SendReport(user, email, additionalExcelData);
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
            }

            _taskManager.Value.Write("End QmthReportNotCompliantAccountsTask");
        }

        private void SendReport(UserInfo user, string email, byte[] additionalReportData)
        {
            // The letter template is specific to this task, but the token values below come from
            // the QmthProgramReportLetter model.
            var template = _userController.Value.GetMailTemplate(user.UserId, "QmthReportNotCompliantAccountsLetter");

            string from = template.From;
            string cc = template.CC;
            System.Net.Mail.MailPriority priority = template.Priority;
            string subject = template.Subject;
            // HtmlMail picks the body here and is passed again as isHtml, keeping body and
            // declared format in step.
            string body = user.HtmlMail ? template.HtmlBody : template.TextBody;

            // The model is created without setting any of its members, and tokens are replaced
            // once for all recipients.
            var templateHashtable = (new QmthProgramReportLetter()).GetTemplateHashtable(_userController.Value, _organizationController.Value);

            body = _packageController.Value.EvaluateTemplate(body, templateHashtable);
            subject = _packageController.Value.EvaluateTemplate(subject, templateHashtable);

            // A null or empty address list sends nothing and logs nothing further.
            if (!string.IsNullOrEmpty(email))
            {
                // Splits on ';' and trims each entry, so "a; b" yields "a" and "b"; a trailing
                // semicolon yields an empty entry that is still passed on.
                var addresses = email.Split(';').Select(m => m.Trim()).ToArray();
                foreach (string recipient in addresses)
                {
                    _taskManager.Value.WriteParameter("to", recipient);
                    _taskManager.Value.WriteParameter("subject", subject);

                    // Each recipient gets a new stream and attachment over the same bytes rather
                    // than sharing one.
                    var attachments = new[] { new Attachment(new MemoryStream(additionalReportData), AdditionalReportName, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet") };

                    // The same cc goes with every message, so the cc address gets one copy per
                    // recipient, and the returned result is not checked.
                    _mailHelper.Value.SendMessage(
                        from,
                        recipient,
                        cc,
                        subject,
                        body,
                        _userController.Value.GetUserGlobalMailCSSSettings(user.UserId),
                        priority,
                        user.HtmlMail,
                        attachments,
                        template.AipLabelId);
                }
            }
        }
    }
}
