/*
 * Builds a spreadsheet of the customers returned by CustomersQuotasReport.ReportGenerate, ordered
 * by user name. It mails the sheet to the addresses in the task's EMAIL_ADDRESSES_TO_NOTIFY
 * parameter. DoWork gathers and renders the data, then SendReport fills the letter template for
 * the task's effective user and sends one mail per address. The REMOVE_SCHEDULE_AFTER_EXECUTION
 * parameter can make the schedule delete itself after the run, whether or not the run succeeded.
 */
using System;
using System.IO;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.MailTemplate;
using TalleRex.EnterpriseServer.MailTemplate.Models;
using System.Net.Mail;

namespace TalleRex.EnterpriseServer
{
    public class CustomersQuotasReportTask : SchedulerTask
    {
        private const string ReportName = "CustomersQuotasReport.xlsx";

        public override void DoWork()
        {
            // Declared before the try so the finally can read it. If anything throws before the
            // parameter is read, it stays false and the schedule is kept.
            bool removeScheduleAfterExecution = false;
            
            try
            {
                TaskManager.Write("Start CustomersQuotasReportTask");

                // Utils.ParseBool is given false as its default value for this parameter.
                removeScheduleAfterExecution = Utils.ParseBool(TaskManager.TopTask.GetParamValue("REMOVE_SCHEDULE_AFTER_EXECUTION"), false);

                //Getting data
                var customers = CustomersQuotasReport.ReportGenerate()
                    .OrderBy(r => r.Customer.Username)
                    .ToList();

                //Prepare report
                var reportData = CustomersQuotasReport.GetReportExcelData(customers);

                SendReport(reportData);
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
            }
            finally
            {
                if (removeScheduleAfterExecution)
                {
                    DataProvider.DeleteSchedule(SecurityContext.User.UserId, TaskManager.TopTask.ScheduleId);
                }
            }

            TaskManager.Write("End CustomersQuotasReportTask");
        }

        /// <summary>
        /// The template, sender and body format come from the task's effective user. Subject and
        /// body are evaluated once for all recipients.
        /// </summary>
        private void SendReport(byte[] reportData)
        {
            UserInfoInternal user = UserController.GetUser(TaskManager.TopTask.EffectiveUserId);
            bool isHtml = user.HtmlMail;

            var mailTemplate = UserController.GetMailTemplate(user.UserId, TemplateName.CustomersQuotasReportLetter);
            var from = mailTemplate.From;
            var cc = mailTemplate.CC;
            var subject = mailTemplate.Subject;
            var priority = mailTemplate.Priority;
            var body = isHtml ? mailTemplate.HtmlBody : mailTemplate.TextBody;

            var templateHashtable = new CustomersQuotasReportLetter { User = user }.GetTemplateHashtable();

            body = PackageController.EvaluateTemplate(body, templateHashtable);
            subject = PackageController.EvaluateTemplate(subject, templateHashtable);

            var emailsTo = TaskManager.TopTask.GetParamValue("EMAIL_ADDRESSES_TO_NOTIFY");

            // When the address parameter is missing or empty, nothing is sent and the report bytes
            // are discarded.
            if (!string.IsNullOrEmpty(emailsTo?.ToString()))
            {
                foreach (var to in emailsTo.ToString().Split(';').Select(m => m.Trim()).ToArray())
                {

                    TaskManager.WriteParameter("to", to);
                    TaskManager.WriteParameter("subject", subject);

                    // Each recipient gets its own attachment over a new MemoryStream of the same
                    // report bytes.
                    Attachment[] attachment = { new Attachment(new MemoryStream(reportData), ReportName, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet") };

                    MailHelper.SendMessage(
                        from,
                        to,
                        cc,
                        subject,
                        body,
                        UserController.GetUserGlobalMailCSSSettings(user.UserId),
                        priority,
                        isHtml,
                        attachment,
                        mailTemplate.AipLabelId);
                }
            }
        }
    }
}
