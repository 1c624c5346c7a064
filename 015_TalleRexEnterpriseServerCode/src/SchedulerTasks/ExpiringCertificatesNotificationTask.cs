using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Documentation.Certificate;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    /// <summary>
    /// Mails each certificate owner one list of their certificates due for renewal within DAYS_BEFORE days
    /// (SCHEDULE_TASK_EXPIRING_CERTIFICATES_NOTIFICATION).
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
            var daysBefore = _taskManager.TopTask.GetParamValue(DaysBefore)?.ToString();
            if (string.IsNullOrEmpty(daysBefore))
            {
                _taskManager.WriteError("Unable to renew certificates. The 'Days before Expiry' parameter is empty.");
                return;
            }

            // The TryParse result is ignored: a non-numeric value leaves daysBeforeExpiry at 0.
            int.TryParse(daysBefore, out var daysBeforeExpiry);
            // Grouping by user means each owner gets one mail for all their certificates.
            foreach (var certs in _certificatesController.Value.GetCertificatesToRenew(daysBeforeExpiry).GroupBy(o => o.UserId))
            {
                var user = _userController.Value.GetUser(certs.Key);
                if (user == null)
                {
                    _taskManager.WriteWarning($"No user with ID {certs.Key} found.");
                    continue;
                }

                SendMailMessageToOwner(user, certs.Select(o => new CertExpiresInfo { Description = o.Description, Expires = o.Expires.ToString() }));
            }
        }

        private void SendMailMessageToOwner(UserInfo user, IEnumerable<CertExpiresInfo> certs)
        {
            var template = _userController.Value.GetMailTemplate(user.UserId, "ExpiringCertificatesNotificationLetter");
            // A disabled template means no mail and nothing logged.
            if (!template.Enable)
            {
                return;
            }

            var body = user.HtmlMail ? template.HtmlBody : template.TextBody;
            var hashtable = new ExpiringCertificatesNotificationLetter { User = user, Certificates = certs }
                .GetTemplateHashtable(_userController.Value, _organizationController.Value);
            _mailHelper.Value.SendMessage(template.From, user.Email, template.CC,
                _packageController.Value.EvaluateTemplate(template.Subject, hashtable),
                _packageController.Value.EvaluateTemplate(body, hashtable),
                _userController.Value.GetUserGlobalMailCSSSettings(user.UserId), template.Priority, user.HtmlMail);
        }
    }
}
