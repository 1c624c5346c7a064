using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using TalleRex.EnterpriseServer.Code.Documentation.Certificates;
using TalleRex.EnterpriseServer.MailTemplate;
using TalleRex.EnterpriseServer.Base.Documentation.Certificates;
using TalleRex.EnterpriseServer.MailTemplate.Models;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;

namespace TalleRex.EnterpriseServer
{
    /// <summary>
    /// Mails each certificate owner one list of their certificates due for renewal within
    /// DAYS_BEFORE days.
    /// </summary>
    public class ExpiringCertificatesNotificationTask : SchedulerTask
    {
        private const string DaysBefore = "DAYS_BEFORE";

        public override void DoWork()
        {
            var task = TaskManager.TopTask;
            if (string.IsNullOrEmpty((string) task.GetParamValue(DaysBefore)))
            {
                TaskManager.WriteError("Unable to renew certificates. The 'Days before Expiry' parameter is empty.");
                return;
            }

            // The TryParse result is ignored. A non-numeric value leaves daysBeforeExpiry at 0.
            int.TryParse((string) task.GetParamValue(DaysBefore), out var daysBeforeExpiry);
            // Grouping by user means each owner gets one mail for all their certificates.
            var mapOfCertsGroupedByUserId = CertificatesController.GetCertificatesToRenew(daysBeforeExpiry).GroupBy(o => o.UserId);
            foreach (var certs in mapOfCertsGroupedByUserId)
            {
                var userId = certs.Key;
                var user = UserController.GetUser(userId);
                // Certificates whose user is not found are skipped with a warning.
                if (user == null)
                {
                    TaskManager.WriteWarning("No user with ID {0} found.", userId.ToString());
                    continue;
                }

                var certsColl = certs.Select(o => new CertExpiresInfo {Description = o.Description, Expires = o.Expires.ToString()});
                SendMailMessageToOwner(user, certsColl);
            }
        }

        private void SendMailMessageToOwner(UserInfo user, IEnumerable<CertExpiresInfo> certs)
        {
            var template = UserController.GetMailTemplate(user.UserId, "ExpiringCertificatesNotificationLetter");
            // A disabled template means no mail and nothing logged.
            if (!template.Enable)
                return;

            var from = template.From;
            var cc = template.CC;
            var subject = template.Subject;
            var to = user.Email;
            var isHtml = user.HtmlMail;
            var body = isHtml ? template.HtmlBody : template.TextBody;
            var priority = template.Priority;
            var model = new ExpiringCertificatesNotificationLetter{User = user, Certificates = certs};
            var tmpH = model.GetTemplateHashtable();
            subject = PackageController.EvaluateTemplate(subject, tmpH);
            body = PackageController.EvaluateTemplate(body, tmpH);
            MailHelper.SendMessage(from, to, cc, subject, body, UserController.GetUserGlobalMailCSSSettings(user.UserId), priority, isHtml);
        }
    }
}
