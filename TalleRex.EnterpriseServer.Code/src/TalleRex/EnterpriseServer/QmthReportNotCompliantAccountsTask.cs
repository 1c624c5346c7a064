/*
 * Finds the accounts that lack a compliant license, turns them into an Excel file and mails it to
 * each address in EMAIL_ADDRESS_TO_NOTIFY. DoWork reads the address list and the Office
 * application pattern. It asks QmthProgramReport for the package owner's non-compliant users,
 * along with license details returned through an out parameter, and builds the spreadsheet from
 * both. SendReport evaluates the owner's "QmthReportNotCompliantAccountsLetter" template once and
 * sends one message per recipient, each with its own copy of the attachment. Exceptions are
 * logged, and the end message is written either way.
 */
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.MailTemplate;
using TalleRex.EnterpriseServer.MailTemplate.Models;
using TalleRex.Providers.Common;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;

namespace TalleRex.EnterpriseServer
{
    /// <summary>
    /// Qmth Report Not Compliant Accounts task
    /// </summary>
    public class QmthReportNotCompliantAccountsTask : SchedulerTask
    {
        /// <summary>
        /// The attachment name shown to recipients.
        /// </summary>
        private const string AdditionalReportName = "UsersWithoutCompliantLicense.xlsx";
        /// <summary>
        /// Do work
        /// </summary>
        public override void DoWork()
        {
            try
            {
                TaskManager.Write("Start QmthReportNotCompliantAccountsTask");

                BackgroundTask topTask = TaskManager.TopTask;

                // A null parameter value makes ToString throw. The catch logs it, and no report is
                // built.
                string email = ((string)topTask.GetParamValue("EMAIL_ADDRESS_TO_NOTIFY")).ToString();
                string officeAppRegex = ((string)topTask.GetParamValue("OFFICE_APP_REGEX")).ToString();
                UserInfo user = PackageController.GetPackageOwner(topTask.PackageId);
                TaskManager.WriteParameter("user", user.Username);

                QmthProgramReport qmthProgramReport = new QmthProgramReport();
                // licensesInfo comes back through the out parameter. The spreadsheet below needs
                // it together with the user list.
                List<OrganizationUser> usersWithoutLicens = qmthProgramReport.GetAccountsWithoutCompliantLicenses(user.UserId, out var licensesInfo, officeAppRegex);
                byte[] additionalReportData = qmthProgramReport.GetAdditionalReportExcelData(usersWithoutLicens, licensesInfo);
                SendReport(user, email, additionalReportData);
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
            }

            TaskManager.Write("End QmthReportNotCompliantAccountsTask");
        }

        /// <summary>
        /// Send report email
        /// </summary>
        /// <param name="user">User where email template where settled</param>
        /// <param name="email">Email where need to send report</param>
        /// <param name="additionalReportData">report byte[] array</param>
        private void SendReport(UserInfo user, string email, byte[] additionalReportData)
        {
            MailTemplateItem template = UserController.GetMailTemplate(user.UserId, "QmthReportNotCompliantAccountsLetter");

            string from = template.From;
            string cc = template.CC;
            MailPriority priority = template.Priority;
            string subject = template.Subject;
            string body = user.HtmlMail ? template.HtmlBody : template.TextBody;

            // Body and subject are filled from a new QmthProgramReportLetter, the same model the
            // program report task uses, not a model specific to this letter.
            var templateHashtable = new QmthProgramReportLetter().GetTemplateHashtable();
            string bodyResult = PackageController.EvaluateTemplate(body, templateHashtable);
            subject = PackageController.EvaluateTemplate(subject, templateHashtable);

            // Nothing is sent when the address list is null or empty.
            if (!string.IsNullOrEmpty(email))
            {
                var emails = email.Split(';')
                    .Select(m => m.Trim())
                    .ToArray();

                foreach (string to in emails)
                {
                    TaskManager.WriteParameter("to", to);
                    TaskManager.WriteParameter("subject", subject);

                    // A fresh MemoryStream per message means each send reads the bytes from the
                    // start.
                    Attachment[] attachments = new[]
                    {
                        new Attachment(new MemoryStream(additionalReportData), AdditionalReportName, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet"),
                    };

                    MailHelper.SendMessage(from, to, cc, subject, bodyResult, UserController.GetUserGlobalMailCSSSettings(user.UserId), priority, user.HtmlMail, attachments, template.AipLabelId);
                }
            }
        }
    }
}
