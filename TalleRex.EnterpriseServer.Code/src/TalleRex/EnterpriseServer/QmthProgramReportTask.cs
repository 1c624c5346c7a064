/*
 * Generates the Qmth program report as an Excel file and mails it to each address in the
 * EMAIL_ADDRESS_TO_NOTIFY parameter. DoWork reads that address list and three regular-expression
 * parameters for Office, Project and Visio applications. It runs QmthProgramReport for the package
 * owner, converts the result to spreadsheet bytes and hands them to SendReport. SendReport fills
 * the owner's "QmthProgramReportLetter" template once and sends one message per recipient.
 * Exceptions are logged, and the end message is written either way.
 */
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.MailTemplate;
using TalleRex.EnterpriseServer.MailTemplate.Models;
using TalleRex.Providers.Common;
using TalleRex.Providers.HostedSolution;
using System;
using System.IO;
using System.Linq;
using System.Net.Mail;

namespace TalleRex.EnterpriseServer
{
    /// <summary>
    /// Qmth Program Report task
    /// </summary>
    public class QmthProgramReportTask : SchedulerTask
    {
        /// <summary>
        /// The file name recipients see on the attachment.
        /// </summary>
        private const string ReportName = "QmthProgramReport.xlsx";
        /// <summary>
        /// Do work
        /// </summary>
        public override void DoWork()
        {
            try
            {
                TaskManager.Write("Start QmthProgramReportTask");

                BackgroundTask topTask = TaskManager.TopTask;

                // A null parameter value makes ToString throw. The catch logs it, and no report is
                // built.
                string email = ((string)topTask.GetParamValue("EMAIL_ADDRESS_TO_NOTIFY")).ToString();
                string officeAppRegex = ((string)topTask.GetParamValue("OFFICE_APP_REGEX")).ToString();
                string projectAppRegex = ((string)topTask.GetParamValue("PROJECT_APP_REGEX")).ToString();
                string visioAppRegex = ((string)topTask.GetParamValue("VISIO_APP_REGEX")).ToString();
                UserInfo user = PackageController.GetPackageOwner(topTask.PackageId);
                TaskManager.WriteParameter("user", user.Username);

                QmthProgramReport qmthProgramReport = new QmthProgramReport();
                // The report is built for the package owner's user ID, with the three patterns
                // passed through unchanged.
                var result = qmthProgramReport.QmthReportGenerate(user.UserId, officeAppRegex, projectAppRegex, visioAppRegex);
                byte[] reportData = qmthProgramReport.GetQmthReportExcelData(result);

                SendReport(user, email, reportData);
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
            }

            TaskManager.Write("End QmthProgramReportTask");
        }
        /// <summary>
        /// Send report to email
        /// </summary>
        /// <param name="user">User in which settled templates</param>
        /// <param name="email">Email to send report</param>
        /// <param name="reportData">report byte[] array</param>
        private void SendReport(UserInfo user, string email, byte[] reportData)
        {
            MailTemplateItem template = UserController.GetMailTemplate(user.UserId, "QmthProgramReportLetter");

            string from = template.From;
            string cc = template.CC;
            MailPriority priority = template.Priority;
            string subject = template.Subject;
            string body = user.HtmlMail ? template.HtmlBody : template.TextBody;

            // A new QmthProgramReportLetter with no properties set supplies the values for both
            // body and subject.
            var templateHashtable = new QmthProgramReportLetter().GetTemplateHashtable();
            string bodyResult = PackageController.EvaluateTemplate(body, templateHashtable);
            subject = PackageController.EvaluateTemplate(subject, templateHashtable);

            // A null or empty address list sends nothing and logs nothing.
            if (!string.IsNullOrEmpty(email))
            {
                var emails = email.Split(';')
                    .Select(m => m.Trim())
                    .ToArray();

                foreach (string to in emails)
                {
                    TaskManager.WriteParameter("to", to);
                    TaskManager.WriteParameter("subject", subject);

                    // Each message gets a new MemoryStream over the same bytes, so one send's read
                    // position does not carry over to the next.
                    Attachment[] attachments = new[]
                    {
                        new Attachment(new MemoryStream(reportData), ReportName, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet"),
                    };

                    // The HTML flag follows the owner's HtmlMail setting, matching the body chosen
                    // above.
                    MailHelper.SendMessage(from, to, cc, subject, bodyResult, UserController.GetUserGlobalMailCSSSettings(user.UserId), priority, user.HtmlMail, attachments, template.AipLabelId);
                }
            }
        }
    }
}
