/*
 * Runs a scheduled job for the task's effective user in three independent stages. Each stage has
 * its own try/catch, so a failure in one is logged and the next still runs. The first stage walks
 * the Exchange organizations under the user's packages. It emails users whose passwords are about
 * to expire, renews passwords that are due for auto-renewal and reminds users left in a
 * password-reset state. The second stage emails peer users whose password change date falls inside
 * a configured window. The third checks Microsoft Online partner password expiry for the owner's
 * non-end-user accounts and mails the owner once a notification is due.
 */
using System;
using System.Linq;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices;
using TalleRex.CoreEnterpriseServer;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.Extensions;

namespace TalleRex.EnterpriseServer
{
    public class UserPasswordExpirationNotificationTask : SchedulerTask
    {
        /// <summary>
        /// Dependencies are held as Lazy, so each controller is only resolved when a stage first
        /// reads its Value.
        /// </summary>
        private readonly Lazy<IUserController> _userController;
        private readonly Lazy<IPackageController> _packageController;
        private readonly Lazy<IOrganizationController> _organizationController;
        private readonly Lazy<IExchangeServerController> _exchangeServerController;
        private readonly Lazy<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;
        private readonly Lazy<SecurityContext> _securityContext;
        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<IMailHelper> _mailHelper;

        public UserPasswordExpirationNotificationTask(Lazy<IUserController> userController, Lazy<IPackageController> packageController, Lazy<IOrganizationController> organizationController, Lazy<IExchangeServerController> exchangeServerController, Lazy<IMailHelper> mailHelper, Lazy<IMicrosoftOnlineServicesController> microsoftOnlineServicesController, Lazy<SecurityContext> securityContext, Lazy<ITaskManager> taskManager)
        {
            _mailHelper = mailHelper;
            _userController = userController;
            _packageController = packageController;
            _organizationController = organizationController;
            _exchangeServerController = exchangeServerController;
            _microsoftOnlineServicesController = microsoftOnlineServicesController;
            _securityContext = securityContext;
            _taskManager = taskManager;
        }

        public override void DoWork()
        {
            // The owner comes from the top task's effective user and is shared by all three
            // stages. This lookup sits outside the try blocks, so an exception here ends DoWork
            // before any stage runs.
            var owner = _userController.Value.GetUser(_taskManager.Value.TopTask.EffectiveUserId);
            try
            {
                OrgUserNotification(owner);
                _taskManager.Value.Write("Org User notifications have been performed");
            }
            catch (Exception e)
            {
                _taskManager.Value.WriteError(e, "Can not send Org User Notification");
            }

            try
            {
                PeerNotification(owner);
                _taskManager.Value.Write("Peer notifications have been sent successfull");
            }
            catch (Exception e)
            {
                _taskManager.Value.WriteError(e, "Can not send Peer Notification");
            }

            try
            {
                _taskManager.Value.Write("MsolPartnerNotification email: " + owner.Email);
                MsolPartnerNotification(owner);
                _taskManager.Value.Write("Checking Microsoft Online Partner password expiring has been performed successfully");
            }
            catch (Exception e)
            {
                _taskManager.Value.WriteError(e, "Can not send Microsoft Online Partner Notification");
            }
        }

        private void OrgUserNotification(UserInfoInternal owner)
        {
            var myPackages = _packageController.Value.GetMyPackages(owner.Id);
            // Expired tokens are purged once per run, before the package loop, so this happens
            // even when the owner has no packages.
            _organizationController.Value.DeleteAllExpiredTokens();
            foreach (var pi in myPackages)
            {
                var spaces = _exchangeServerController.Value.GetExchangeOrganizations(pi.PackageId, true);
                foreach (var organization in spaces)
                {
                    // The package holding the organization supplies the UserId that is passed to
                    // RenewPasswordForUser below.
                    var orgOwner = _packageController.Value.GetPackage(organization.PackageId);
                    _taskManager.Value.Write($"organization.Id - {organization.Id}");
                    // This try is per organization: an exception in one organization is logged and
                    // the loop moves on to the next.
                    try
                    {
                        var passwordSettings = _organizationController.Value.GetOrganizationPasswordSettings(organization.Id);

                        // Users are selected with the organization's NotificationDays and
                        // MaxPasswordAge. The Where keeps users whose AutoRenewPassword is false
                        // or null, so accounts flagged for auto-renewal get no expiration email.
                        foreach (var user in _organizationController.Value
                            .GetOrganizationUsersWithExpiredPassword(organization.Id, passwordSettings.NotificationDays, passwordSettings.MaxPasswordAge)
                            .Where(u => u.AutoRenewPassword != true))
                        {
                            _taskManager.Value.Write("user.SamAccountName - " + user.SamAccountName);
                            // ItemId is set to the organization id on each user object before it
                            // is handed to the email call.
                            user.ItemId = organization.Id;
                            // Checks run in order. A missing primary address only warns, and a
                            // disabled account is only logged. Only the remaining users get the
                            // expiration email.
                            if (string.IsNullOrEmpty(user.PrimaryEmailAddress))
                            {
                                _taskManager.Value.WriteWarning(
                                    "Unable to send Password Expiration email to " + user.DisplayName +
                                    " user (organization: " + organization.OrganizationId +
                                    "), user primary email address is not set.");
                            }
                            else if (user.Disabled)
                            {
                                _taskManager.Value.Write("User " + user.DisplayName + " is disabled");
                            }
                            else
                            {
                                _organizationController.Value.SendUserExpirationPasswordEmail(owner, user, "Scheduler Password Expiration Notification", user.PrimaryEmailAddress);
                            }
                        }

                        // Renewal candidates come from a separate query driven by AutoRenewDays,
                        // independent of the expiration list above.
                        var usersForRenewPassword = _organizationController.Value.GetOrganizationUsersWithPasswordForRenew(organization.Id, passwordSettings.AutoRenewDays);

                        var generalSettings = _organizationController.Value.GetOrganizationO365Settings(organization.Id);
                        var organizationPasswordSettings = _organizationController.Value.GetOrganizationPasswordSettings(organization.Id);
                        foreach (var organizationUser in usersForRenewPassword)
                        {
                            // Each candidate's password is renewed first. The change notice then
                            // goes to the alternate address only when one is set, so users without
                            // one are renewed without a mail.
                            _organizationController.Value.RenewPasswordForUser(organizationUser, organization.Id,
                                organizationPasswordSettings, generalSettings, orgOwner.UserId);
                            if (!organizationUser.AlternateEmailAddress.IsNullOrEmpty())
                                _organizationController.Value.SendPasswordChangedEmailNotification(organization.Id,
                                    organizationUser.AccountId, organizationUser.AlternateEmailAddress);
                        }

                        // Users in the password-reset state get a reminder when they have a
                        // primary email; the others only produce a warning.
                        var usersResetPassword = _organizationController.Value.GetOrganizationUsersWithPasswordResetState(organization.Id);

                        foreach (var userResetPassword in usersResetPassword)
                        {
                            if (string.IsNullOrEmpty(userResetPassword.PrimaryEmailAddress))
                            {
                                _taskManager.Value.WriteWarning(
                                    "Unable to send Password Reset email to " + userResetPassword.DisplayName +
                                    " user (organization: " + organization.OrganizationId +
                                    "), user primary email address is not set.");
                            }
                            else
                            {
                                _organizationController.Value.SendResetUserPasswordReminder(owner, userResetPassword);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        _taskManager.Value.WriteError(e, "Can not send Org User Notification");
                    }
                }
            }
        }

        private void PeerNotification(UserInfoInternal owner)
        {
            // Each of these three lookups is checked for -1. Any -1 ends the peer stage before any
            // peer is loaded, and nothing is logged.
            var passwordsAge = _userController.Value.GetPasswordAge(owner.UserId);
            if (passwordsAge == -1)
                return;

            var notifyAfterDays = _userController.Value.GetDaysAfterWhichNotify(owner.UserId, -1);
            if (notifyAfterDays == -1)
                return;

            var stopNotifyingAfterDays = _userController.Value.GetDaysAfterWhichDoNotNotify(owner.UserId);
            if (stopNotifyingAfterDays == -1)
                return;

            // When the owner's id is 1, peers are requested for id 0 instead.
            foreach (var user in _userController.Value.GetUserPeers(owner.UserId == 1 ? 0 : owner.UserId))
            {
                // A peer must be login-enabled and active; each rejection is logged and the peer
                // skipped.
                if (user.LoginStatus != UserLoginStatus.Enabled)
                {
                    _taskManager.Value.Write(user.UserName + " User LoginStatusId is not = Enabled");
                    continue;
                }

                if (user.Status != UserStatus.Active)
                {
                    _taskManager.Value.Write(user.UserName + " User StatusID is not = Active");
                    continue;
                }

                var pwNeverExpireSetting = _userController.Value.GetUserSettings(user.UserId, "PasswordNeverExpires");
                // The never-expires flag is only read when the setting exists with a settings
                // array. Users with the flag set are skipped without logging.
                if (pwNeverExpireSetting?.SettingsArray != null && pwNeverExpireSetting.GetBool("PasswordNeverExpires"))
                    continue;

                // A mail goes out only inside a window: PasswordChanged plus notifyAfterDays must
                // already be past, and PasswordChanged plus stopNotifyingAfterDays still ahead.
                // With 30 and 45 days, a password changed 40 days ago is notified, while one
                // changed 20 or 50 days ago is skipped. A null change date is always skipped.
                if (!user.PasswordChanged.HasValue || user.PasswordChanged.Value.AddDays(notifyAfterDays) >= DateTime.Now)
                    continue;

                if (user.PasswordChanged.Value.AddDays(stopNotifyingAfterDays) <= DateTime.Now)
                    continue;

                // The same owner-level passwordsAge is passed with every peer mail.
                _userController.Value.SendPeerPasswordExpirationEmail(user, passwordsAge);
            }
        }

        public void MsolPartnerNotification(UserInfo owner)
        {
            // Users are listed under the owner's id and filtered to roles other than End_User.
            var users = _userController.Value.GetUsers(owner.Id, true, false)
                .Where(u => u.Role != UserRole.End_User);

            foreach (var user in users)
            {
                var packageByUserId = _packageController.Value.GetMyPackages(user.UserId);
                foreach (var package in packageByUserId)
                {
                    // A package whose MicrosoftOnlineServices service id is zero or negative is
                    // skipped.
                    var serviceId = _packageController.Value.GetPackageServiceId(package.PackageId, "MicrosoftOnlineServices");
                    if (serviceId <= 0)
                        continue;

                    var msolUserPasswordExpiryInfo = _microsoftOnlineServicesController.Value
                        .GetPartnerPasswordExpiryInfo(serviceId);

                    _taskManager.Value.Write($"effectiveUserId: '{_securityContext.Value.User.EffectiveUserId}'");
                    _taskManager.Value.Write($"serviceId: '{serviceId}'");
                    _taskManager.Value.Write($"LastPasswordChangeTimestamp: '{msolUserPasswordExpiryInfo.LastPasswordChangeTimestamp}'");
                    _taskManager.Value.Write($"NotificationDays: '{msolUserPasswordExpiryInfo.NotificationDays}'");
                    _taskManager.Value.Write($"ValidityPeriod: '{msolUserPasswordExpiryInfo.ValidityPeriod}'");

                    // The first package reporting IsNeedNotification triggers a mail to the
                    // owner's own address, not to the user whose package matched. The return then
                    // ends the whole method, so at most one partner notification is sent per run.
                    if (msolUserPasswordExpiryInfo.IsNeedNotification)
                    {
                        SendMsolPartnerNotification(owner, owner.Email, msolUserPasswordExpiryInfo);
                        return;
                    }
                }
            }

        }

        private void SendMsolPartnerNotification(UserInfo user, string email, MsolUserPasswordExpiryInfo passwordExpiryInfo)
        {
            _taskManager.Value.Write("SendMsolPartnerNotification");

            string strPasswordExpiryLocalTime = $"{passwordExpiryInfo.PasswordExpiryLocalTime}";
            // TimeSpan.Days truncates, so an expiry 2 days 20 hours away reads " (2 Days left)".
            // The same suffix is appended both to the subject and to the PasswordExpirationTime
            // placeholder value.
            string expiringInDays = $" ({passwordExpiryInfo.PasswordExpiryLocalTime.Value.Subtract(DateTime.Now).Days} Days left)";

            // Get Template
            var template = _userController.Value.GetMailTemplate(user.UserId, "MsolPartnerPasswordExpirationLetter");

            var from = template.From;
            var cc = template.CC;
            var subject = $"{template.Subject}{expiringInDays}";
            // The user's HtmlMail flag picks between the template's HTML and text body, and it is
            // also passed to SendMessage.
            var isHtml = user.HtmlMail;
            var body = isHtml ? template.HtmlBody : template.TextBody;
            var templatePriority = template.Priority;
            var templateHashtable = new TalleRex.CoreEnterpriseServer.MailTemplate.Models.MsolPartnerPasswordExpireLetter
            {
                User = user,
                MsolPartnerUsername = passwordExpiryInfo.UserPrincipalName,
                PasswordExpirationTime = strPasswordExpiryLocalTime + expiringInDays
            }.GetTemplateHashtable(_userController.Value, _organizationController.Value);

            // Provider title and logo URL are added to the hashtable before evaluation, so both
            // the subject and the body can use them.
            templateHashtable.AddProviderTitle(user.Id);
            templateHashtable.AddLogoUrl(user.Id);
            subject = _packageController.Value.EvaluateTemplate(subject, templateHashtable);
            body = _packageController.Value.EvaluateTemplate(body, templateHashtable);

            _taskManager.Value.WriteParameter("from", from);
            _taskManager.Value.WriteParameter("email", email);
            _taskManager.Value.WriteParameter("subject", subject);
            _taskManager.Value.WriteParameter("body", body);

            var res = _mailHelper.Value.SendMessage(from, email, cc, subject, body, _userController.Value.GetUserGlobalMailCSSSettings(user.UserId), templatePriority, isHtml);

            // A result of 0 counts as success. Any other value is logged with its error code, and
            // no exception is raised here.
            if (res == 0)
                _taskManager.Value.Write("SendMsolPartnerNotification OK");
            else
                _taskManager.Value.WriteError("SendMsolPartnerNotification error ", "error code", res.ToString());

            _taskManager.Value.WriteParameter("", res);
            _taskManager.Value.Write("End SendMsolPartnerNotification");
        }
    }
}
