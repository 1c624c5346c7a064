/*
 * Builds a spreadsheet report with QmthProgramReport and mails it to each address in the task's
 * EMAIL_ADDRESS_TO_NOTIFY parameter. DoWork reads that parameter and three regular expression
 * strings, looks up the package owner, passes the owner's user id and the patterns to
 * QmthReportGenerate, and turns the result into Excel bytes for SendReport. SendReport fills the
 * QmthProgramReportLetter template once and then sends one message per semicolon-separated
 * recipient. An exception from any step is logged and the closing log line is still written.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Mail;
using TalleRex.CoreEnterpriseServer;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Code.HostedSolution.Managers;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.CoreEnterpriseServer.MailTemplate.Models;

namespace TalleRex.EnterpriseServer
{
    public class QmthProgramReportTask : SchedulerTask
    {
        /// <summary>
        /// Attachment file name used for every recipient.
        /// </summary>
        private const string ReportName = "QmthProgramReport.xlsx";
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

        public QmthProgramReportTask(Lazy<SecurityContext> securityContext,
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
                _taskManager.Value.Write("Start QmthProgramReportTask");
                BackgroundTask topTask = _taskManager.Value.TopTask;
                string email = topTask.GetParamValue<string>("EMAIL_ADDRESS_TO_NOTIFY").ToString();
                string officeAppRegex = topTask.GetParamValue<string>("OFFICE_APP_REGEX").ToString();
                string projectAppRegex = topTask.GetParamValue<string>("PROJECT_APP_REGEX").ToString();
                string visioAppRegex = topTask.GetParamValue<string>("VISIO_APP_REGEX").ToString();
                UserInfo user = _packageController.Value.GetPackageOwner(topTask.PackageId);
                _taskManager.Value.WriteParameter("user", user.Username);

                // The report receives this task's own Lazy wrappers, so any service already
                // resolved through them is the same instance the report uses.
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

                // The patterns are passed in office, project, visio order, and the owner's user id
                // scopes the data.
                var data = report.QmthReportGenerate(user.UserId, officeAppRegex, projectAppRegex, visioAppRegex);
                byte[] excelData = report.GetQmthReportExcelData(data);

                // The bytes are built once and reused for every recipient.
                SendReport(user, email, excelData);
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
            }

            _taskManager.Value.Write("End QmthProgramReportTask");
        }

        private void SendReport(UserInfo user, string email, byte[] reportData)
        {
            var template = _userController.Value.GetMailTemplate(user.UserId, "QmthProgramReportLetter");

            string from = template.From;
            string cc = template.CC;
            System.Net.Mail.MailPriority priority = template.Priority;
            string subject = template.Subject;
            // HtmlMail picks the body here and is passed again as isHtml, keeping body and
            // declared format in step.
            string body = user.HtmlMail ? template.HtmlBody : template.TextBody;

            // The letter model is created without setting any of its members, and token
            // replacement happens once for all recipients.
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
                    var attachments = new[] { new Attachment(new MemoryStream(reportData), ReportName, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet") };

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
