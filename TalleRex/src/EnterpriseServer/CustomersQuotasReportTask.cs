/*
 * Generates the customers quotas report, converts it to an .xlsx byte array and mails it as an
 * attachment to each address in EMAIL_ADDRESSES_TO_NOTIFY. The mail subject and body come from the
 * "CustomersQuotasReportLetter" template of the task's effective user, evaluated against a table
 * built from that user. Errors are logged and not rethrown. The schedule is deleted afterwards
 * only when REMOVE_SCHEDULE_AFTER_EXECUTION is true.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Mail;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.MailTemplate;
using TalleRex.CoreEnterpriseServer.Base.MailTemplate.Models;
using TalleRex.CoreEnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;

namespace TalleRex.EnterpriseServer
{
    public class CustomersQuotasReportTask : SchedulerTask
    {
        private const string ReportName = "CustomersQuotasReport.xlsx";

        private readonly Lazy<SecurityContext> _securityContext;
        private readonly Lazy<ICustomersQuotasReport> _customersQuotasReport;
        private readonly Lazy<IUserController> _userController;
        private readonly Lazy<IPackageController> _packageController;
        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<IMailHelper> _mailHelper;
        private readonly Lazy<IOrganizationController> _organizationController;
        private readonly Lazy<IDataProvider> _dataProvider;

        public CustomersQuotasReportTask(
            Lazy<SecurityContext> securityContext, 
            Lazy<ICustomersQuotasReport> customersQuotasReport, 
            Lazy<IUserController> userController,
            Lazy<IPackageController> packageController, 
            Lazy<ITaskManager> taskManager, 
            Lazy<IMailHelper> mailHelper, 
            Lazy<IOrganizationController> organizationController, 
            Lazy<IDataProvider> dataProvider)
        {
            _dataProvider = dataProvider;
            _securityContext = securityContext;
            _customersQuotasReport = customersQuotasReport;
            _userController = userController;
            _packageController = packageController;
            _taskManager = taskManager;
            _mailHelper = mailHelper;
            _organizationController = organizationController;
        }

        public override void DoWork()
        {
            // This starts as false, so if reading the flag throws, the finally block keeps the
            // schedule.
            bool removeScheduleAfterExecution = false;
            try
            {
                _taskManager.Value.Write("Start CustomersQuotasReportTask");

                // false is passed as the fallback, so the schedule is kept unless the parameter
                // parses to true.
                removeScheduleAfterExecution = Utils.ParseBool(_taskManager.Value.TopTask.GetParamValue("REMOVE_SCHEDULE_AFTER_EXECUTION"), false);

                var data = _customersQuotasReport.Value.ReportGenerate();

                // Rows are sorted by customer username before conversion, so the spreadsheet lists
                // customers in that order.
                var arr = _customersQuotasReport.Value.GetReportExcelData(data
                    .OrderBy(r=>r.Customer.Username).ToList());

                SendReport(arr);
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                if (removeScheduleAfterExecution)
                {
                    _dataProvider.Value.DeleteSchedule(_securityContext.Value.User.UserId, _taskManager.Value.TopTask.ScheduleId);
                }
            }
            // End is logged after the try/finally, so it follows any schedule deletion.
            _taskManager.Value.Write("End CustomersQuotasReportTask");
        }

        private void SendReport(byte[] reportData)
        {
            // The effective user is cast to int. The template, HTML preference and CSS settings
            // all come from this user.
            int createUserId = (int)_taskManager.Value.TopTask.EffectiveUserId;

            UserInfoInternal user = _userController.Value.GetUser(createUserId);
            bool userIsHtmlMail = user.HtmlMail;

            MailTemplateItem template = _userController.Value.GetMailTemplate(user.UserId, "CustomersQuotasReportLetter");

            var from = template.From;
            var cc = template.CC;
            var subject = template.Subject;
            var priority = template.Priority;
            var bodyTemplate = userIsHtmlMail ? template.HtmlBody : template.TextBody;

            var table = new CustomersQuotasReportLetter { User = user }.GetTemplateHashtable(_userController.Value, _organizationController.Value);

            bodyTemplate = _packageController.Value.EvaluateTemplate(bodyTemplate, table);
            subject = _packageController.Value.EvaluateTemplate(subject, table);

            // The template is loaded and evaluated before this check, so an empty address
            // parameter still does that work but sends nothing.
            var emailAdresses = _taskManager.Value.TopTask.GetParamValue("EMAIL_ADDRESSES_TO_NOTIFY");
            if (string.IsNullOrEmpty(emailAdresses?.ToString()))
                return;

            // Addresses are separated by semicolons and trimmed, so "a@x; b@y" gives two separate
            // messages.
            var toAdresses = emailAdresses.ToString().Split(';').Select(m => m.Trim()).ToArray();
            foreach (var to in toAdresses)
            {
                _taskManager.Value.WriteParameter("to", to);
                _taskManager.Value.WriteParameter("subject", subject);

                // A separate stream and attachment are built for each recipient, all reading the
                // same report bytes, so no message reuses another message's attachment.
                var attachments = new[]
                    {new Attachment(new MemoryStream(reportData), ReportName, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet")};
                _mailHelper.Value.SendMessage(from, to, cc, subject, bodyTemplate,
                    _userController.Value.GetUserGlobalMailCSSSettings(user.UserId), priority, userIsHtmlMail, attachments, template.AipLabelId);
            }
        }
    }
}
