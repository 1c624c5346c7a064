/*
 * Produces the RDS collection local administrators report for a package and mails it as one
 * message. DoWorkAsync reads EMAIL and SUBJECT from the running task and has the remote desktop
 * controller gather the report and render it to Excel data. It uploads that data to report blob
 * storage and wraps it as a dated attachment through the inherited PrepareAttachment. SendReport
 * fills in the owner's template and sends the whole EMAIL value as a single recipient string, then
 * logs success or the returned error code. Cancellation propagates; other exceptions are logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.RemoteDesktopServices;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    public class RDSLocalAdminsReportTask : SchedulerTaskWithAttachment
    {
        private readonly TalleRex.Base.Defer.Defer<IMailHelper> _mailHelper;
        private readonly TalleRex.Base.Defer.Defer<IOrganizationController> _organizationController;
        private readonly TalleRex.Base.Defer.Defer<IPackageController> _packageController;
        private readonly TalleRex.Base.Defer.Defer<IRemoteDesktopServicesController> _remoteDesktopServicesController;
        private readonly TalleRex.Base.Defer.Defer<IReportBlobService> _reportBlobService;
        private readonly ITaskManager _taskManager;
        private readonly TalleRex.Base.Defer.Defer<IUserController> _userController;

        /// <summary>
        /// Names of the task parameters read for the recipient and the subject override.
        /// </summary>
        private readonly string EMAIL = "EMAIL";
        private readonly string SUBJECT = "SUBJECT";

        public RDSLocalAdminsReportTask(ITaskManager taskManager,
            TalleRex.Base.Defer.Defer<IRemoteDesktopServicesController> remoteDesktopServicesController,
            TalleRex.Base.Defer.Defer<IUserController> userController,
            TalleRex.Base.Defer.Defer<IMailHelper> mailHelper,
            TalleRex.Base.Defer.Defer<IPackageController> packageController,
            TalleRex.Base.Defer.Defer<IOrganizationController> organizationController,
            TalleRex.Base.Defer.Defer<IReportBlobService> reportBlobService)
        {
            _mailHelper = mailHelper;
            _userController = userController;
            _remoteDesktopServicesController = remoteDesktopServicesController;
            _packageController = packageController;
            _organizationController = organizationController;
            _taskManager = taskManager;
            _reportBlobService = reportBlobService;
        }

        public override async Task DoWorkAsync()
        {
            _taskManager.Write("Start RDSLocalAdminsReport");
            try
            {
                var task = _taskManager.TopTask;
                var email = task.GetParamValue(EMAIL).ToString();
                _taskManager.WriteParameter("email", email);

                var subjectTxt = task.GetParamValue(SUBJECT).ToString();
                _taskManager.WriteParameter("subject", subjectTxt);

                // Owner of the task's package; its user id picks the mail template, the CSS
                // settings and the owner of the blob upload.
                var user = _packageController.Value.GetPackageOwner(task.PackageId);
                _taskManager.WriteParameter("user", user.Username);

                // Timestamps before and after each controller call let the log show how long
                // gathering and rendering took.
                _taskManager.WriteParameter("START GET_LOCAL_ADMINS:", DateTime.Now);
                var reports = _remoteDesktopServicesController.Value.GenerateRdsCollectionLocalAdminsReport(task.PackageId);
                _taskManager.WriteParameter("FINISHED GET_LOCAL_ADMINS:", DateTime.Now);


                _taskManager.WriteParameter("START GENERATE_LOCAL_ADMINS_REPORT:", DateTime.Now);
                var data = _remoteDesktopServicesController.Value.GeneratRdsCollectionLocalAdminsReportExcelData(reports);
                _taskManager.WriteParameter("FINISHED GENERATE_LOCAL_ADMINS_REPORT:", DateTime.Now);

                // The upload happens before the mail is assembled, so a stored copy exists even if
                // sending fails.
                await ReportBlobUploadHelper.TryUploadAsync(_reportBlobService.Value, user.UserId, data, "rds-local-admins", "rds-local-admins");


                var attachmentsFiles = new List<Attachment>();
                // The attachment name carries today's local date in yyyy-MM-dd form, as in
                // RDSLocalAdminsReport_yyyy-MM-dd.xlsx.
                PrepareAttachment($"RDSLocalAdminsReport_{DateTime.Now.Date:yyyy-MM-dd}.xlsx", data.ToArray(), attachmentsFiles);

                // The whole EMAIL value goes through unchanged; unlike the Qmth tasks, it is not
                // split on semicolons.
                SendReport(user, email, subjectTxt, attachmentsFiles);
            }
            catch (OperationCanceledException)
            {
                // Rethrown so cancellation stops the task; the closing log line is then skipped.
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }
            _taskManager.Write("End RDSLocalAdminsReport");
        }
        private void SendReport(Base.Users.UserInfo user, string email, string subjectReport, List<Attachment> attachments)
        {
            _taskManager.Write("SendReport");
            var letter = _userController.Value.GetMailTemplate(user.UserId, "RdsUsersReportLetter");

            var htmlMail = user.HtmlMail;
            // Null template fields become empty strings before logging and sending.
            var from = letter.From ?? string.Empty;
            var cc = letter.CC ?? string.Empty;
            // A non-empty SUBJECT parameter replaces the template subject. An empty one falls back
            // to letter.Subject, or to an empty string if that is null. Either way the result is
            // still expanded as a template at the next step, so the parameter may carry tokens.
            var subject = string.IsNullOrEmpty(subjectReport) ? letter.Subject ?? string.Empty : subjectReport;
            var priority = letter.Priority;
            var bodyText = htmlMail ? letter.HtmlBody : letter.TextBody;

            bodyText ??= string.Empty;
            var body = bodyText;

            // A token table built from the user and organization controllers fills both the body
            // and the subject.
            var tokens = new TemplateHashtable(_userController.Value, _organizationController.Value);
            body = _packageController.Value.EvaluateTemplate(bodyText, tokens);
            subject = _packageController.Value.EvaluateTemplate(subject, tokens);

            _taskManager.WriteParameter("from", from);
            _taskManager.WriteParameter("cc", cc);
            _taskManager.WriteParameter("email", email);
            _taskManager.WriteParameter("subject", subject);
            _taskManager.WriteParameter("body", body);

            var errorCode = _mailHelper.Value.SendMessage(from, email, cc, subject, body,
                _userController.Value.GetUserGlobalMailCSSSettings(user.UserId), priority, htmlMail, attachments.ToArray(), letter.AipLabelId);
            // SendMessage reports success as 0; any other value is logged as an error with the
            // code, and the run carries on.
            if (errorCode == 0)
            {
                _taskManager.Write("SendReport OK");
            }
            else
            {
                _taskManager.WriteError("SendReport error ", "error code", errorCode.ToString());
            }
            _taskManager.WriteParameter("", errorCode);
            _taskManager.Write("End SendReport");
        }
    }
}
