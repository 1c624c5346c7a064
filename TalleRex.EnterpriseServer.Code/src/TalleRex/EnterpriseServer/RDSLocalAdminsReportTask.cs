/*
 * Builds an Excel report of local administrators for the RDS collections of the task's package and
 * mails it to the EMAIL parameter. Each generation step is bracketed by logged timestamps.
 * SendReport uses the package owner's "RdsUsersReportLetter" template, replaces its null fields
 * with empty strings, and lets a non-empty SUBJECT parameter override the template subject.
 * PrepareAttachment is inherited from SchedulerTaskWithAttachment.
 */
using Ionic.Zip;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;

namespace TalleRex.EnterpriseServer
{
    public class RDSLocalAdminsReportTask : SchedulerTaskWithAttachment
    {
        /// <summary>
        /// Task parameter names read in DoWork.
        /// </summary>
        private readonly string EMAIL = "EMAIL";
        private readonly string SUBJECT = "SUBJECT";

        public override void DoWork()
        {
            TaskManager.Write("Start RDSLocalAdminsReport");

            try
            {
                BackgroundTask topTask = TaskManager.TopTask;
                string email = topTask.GetParamValue(EMAIL).ToString();
                TaskManager.WriteParameter("email", email);
                string subject = topTask.GetParamValue(SUBJECT).ToString();
                TaskManager.WriteParameter("subject", subject);

                UserInfo user = PackageController.GetPackageOwner(topTask.PackageId);
                TaskManager.WriteParameter("user", user.Username);

                TaskManager.WriteParameter("START GET_LOCAL_ADMINS:", DateTime.Now);
                var report = RemoteDesktopServicesController.GenerateRdsCollectionLocalAdminsReport(topTask.PackageId);
                TaskManager.WriteParameter("FINISHED GET_LOCAL_ADMINS:", DateTime.Now);

                TaskManager.WriteParameter("START GENERATE_LOCAL_ADMINS_REPORT:", DateTime.Now);
                // ToArray copies the whole stream content no matter where the stream position is.
                MemoryStream memoryStream = RemoteDesktopServicesController.GeneratRdsCollectionLocalAdminsReportExcelData(report);
                TaskManager.WriteParameter("FINISHED GENERATE_LOCAL_ADMINS_REPORT:", DateTime.Now);

                List<Attachment> attachments = new List<Attachment>();
                // The attachment name carries the current date in yyyy-MM-dd form.
                PrepareAttachment($"RDSLocalAdminsReport_{DateTime.Now.Date:yyyy-MM-dd}.xlsx", memoryStream.ToArray(), attachments);

                SendReport(user, email, subject, attachments);
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
            }

            // Written whether or not an exception was caught.
            TaskManager.Write("End RDSLocalAdminsReport");
        }

        private void SendReport(UserInfo user, string email, string subjectReport, List<Attachment> attachments)
        {
            TaskManager.Write("SendReport");

            MailTemplate.MailTemplateItem mailTemplate = UserController.GetMailTemplate(user.UserId, "RdsUsersReportLetter");

            bool isHtml = user.HtmlMail;
            string from = mailTemplate.From ?? string.Empty;
            string cc = mailTemplate.CC ?? string.Empty;
            // An empty or null SUBJECT parameter falls back to the template subject, and a missing
            // template subject becomes an empty string.
            string subject = string.IsNullOrEmpty(subjectReport) ? mailTemplate.Subject ?? string.Empty : subjectReport;
            string body = (isHtml ? mailTemplate.HtmlBody : mailTemplate.TextBody) ?? string.Empty;

            var priority = mailTemplate.Priority;

            // An empty hashtable is used, so templates are evaluated with no model values.
            Common.MailTemplate.TemplateHashtable hashtable = new Common.MailTemplate.TemplateHashtable();

            body = PackageController.EvaluateTemplate(body, hashtable);
            subject = PackageController.EvaluateTemplate(subject, hashtable);

            TaskManager.WriteParameter("from", from);
            TaskManager.WriteParameter("cc", cc);
            TaskManager.WriteParameter("email", email);
            TaskManager.WriteParameter("subject", subject);
            TaskManager.WriteParameter("body", body);

            int errorCode = MailHelper.SendMessage(from, email, cc, subject, body, UserController.GetUserGlobalMailCSSSettings(user.UserId), priority, isHtml, attachments.ToArray(), mailTemplate.AipLabelId);
            // A return code of 0 counts as success; other codes are logged and not thrown.
            if (errorCode == 0)
                TaskManager.Write("SendReport OK");
            else
                TaskManager.WriteError("SendReport error ", "error code", errorCode.ToString());

            TaskManager.WriteParameter("", errorCode);
            TaskManager.Write("End SendReport");
        }
    }
}
