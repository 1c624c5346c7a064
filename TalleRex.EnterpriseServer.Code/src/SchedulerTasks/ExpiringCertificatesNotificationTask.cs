/*
 * Finds the certificates that the certificates controller reports as due within DAYS_BEFORE days,
 * groups them by owner, and mails each found owner one letter. DoWorkAsync checks the parameter,
 * looks up each user, and passes the user with a list of descriptions and expiry text to
 * SendMailMessageToOwner. That method fills the template's subject and body from the letter
 * model's hashtable and sends the result through the mail helper. Every dependency except the task
 * manager is a Defer wrapper, read through Value where it is used.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using TalleRex.EnterpriseServer.Code.Documentation.Certificate;
using TalleRex.EnterpriseServer.MailTemplate;
using TalleRex.EnterpriseServer.Base.Documentation.Certificates;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    /// <summary>
    /// Mails each certificate owner one list of their certificates due for renewal within
    /// DAYS_BEFORE days.
    /// </summary>
    public class ExpiringCertificatesNotificationTask : SchedulerTask
    {
        private const string DaysBefore = "DAYS_BEFORE";

        private readonly ITaskManager _taskManager;
        private readonly Defer<ICertificatesController> _certificatesController;
        private readonly Defer<IUserController> _userController;
        private readonly Defer<IPackageController> _packageController;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IMailHelper> _mailHelper;

        public ExpiringCertificatesNotificationTask(ITaskManager taskManager, Defer<ICertificatesController> certificatesController,
            Defer<IUserController> userController, Defer<IPackageController> packageController,
            Defer<IOrganizationController> organizationController, Defer<IMailHelper> mailHelper)
        {
            _taskManager = taskManager;
            _certificatesController = certificatesController;
            _userController = userController;
            _packageController = packageController;
            _organizationController = organizationController;
            _mailHelper = mailHelper;
        }

        public override async Task DoWorkAsync()
        {
            await Task.CompletedTask;
            var task = _taskManager.TopTask;
            // The value is cast to string before the check. A null or empty value stops the task
            // with an error, while a non-string value throws InvalidCastException out of the
            // method.
            if (string.IsNullOrEmpty((string) task.GetParamValue(DaysBefore)))
            {
                _taskManager.WriteError("Unable to renew certificates. The 'Days before Expiry' parameter is empty.");
                return;
            }

            // The TryParse result is ignored. A non-numeric value leaves daysBeforeExpiry at 0.
            int.TryParse((string) task.GetParamValue(DaysBefore), out var daysBeforeExpiry);
            // Grouping by user means each owner gets one mail for all their certificates.
            var mapOfCertsGroupedByUserId = _certificatesController.Value.GetCertificatesToRenew(daysBeforeExpiry).GroupBy(o => o.UserId);
            foreach (var certs in mapOfCertsGroupedByUserId)
            {
                // The group key is the certificate's UserId. For example, certificates owned by
                // users 5, 5 and 7 form two groups and produce at most two mails.
                var userId = certs.Key;
                var user = _userController.Value.GetUser(userId);
                // Certificates whose user is not found are skipped with a warning.
                if (user == null)
                {
                    _taskManager.WriteWarning("No user with ID {0} found.", userId.ToString());
                    continue;
                }

                // Only the description and the expiry as text reach the letter model. Expires is
                // converted to a string here with its default ToString.
                var certsColl = certs.Select(o => new CertExpiresInfo {Description = o.Description, Expires = o.Expires.ToString()});
                SendMailMessageToOwner(user, certsColl);
            }
        }

        private void SendMailMessageToOwner(UserInfo user, IEnumerable<CertExpiresInfo> certs)
        {
            // The template is looked up by each owner's user id, so enablement, sender, copy
            // address and priority come from that owner's template.
            var template = _userController.Value.GetMailTemplate(user.UserId, "ExpiringCertificatesNotificationLetter");
            // A disabled template means no mail and nothing logged.
            if (!template.Enable)
                return;

            var from = template.From;
            var cc = template.CC;
            var subject = template.Subject;
            var to = user.Email;
            // The user's HtmlMail flag chooses the body variant and is also passed to SendMessage
            // as the format flag, so the two always agree.
            var isHtml = user.HtmlMail;
            var body = isHtml ? template.HtmlBody : template.TextBody;
            var priority = template.Priority;
            var model = new ExpiringCertificatesNotificationLetter{User = user, Certificates = certs};
            var tmpH = model.GetTemplateHashtable(_userController.Value, _organizationController.Value);
            // Subject and body are evaluated against the same hashtable built from the letter
            // model, so a placeholder resolves to the same value in either.
            subject = _packageController.Value.EvaluateTemplate(subject, tmpH);
            body = _packageController.Value.EvaluateTemplate(body, tmpH);
            // Neither this method nor the loop handles errors. An exception while sending ends
            // DoWorkAsync, and later owners receive no mail.
            _mailHelper.Value.SendMessage(from, to, cc, subject, body, _userController.Value.GetUserGlobalMailCSSSettings(user.UserId), priority, isHtml);
        }
    }
}
