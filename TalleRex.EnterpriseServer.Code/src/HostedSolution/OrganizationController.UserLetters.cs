using System;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using OrganizationUser = TalleRex.Providers.Base.HostedSolution.OrganizationUser;
using UserInfo = TalleRex.EnterpriseServer.Base.Users.UserInfo;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

// IOrganizationController, first half: the user letters. The settings named in
// MailTemplateVariablesCatalog for UserVerificationLetter's model (reset reminder, expiration, verification,
// new O365 user, password request) carry the user, the reason and a link; the letter is the organization
// owner's template, evaluated as SendLoginEmailNotification does.
public partial class OrganizationController
{
    // CreatePasswordResetAccessToken (token and life span) in SendPeerResetNotification's link form
    // (base URL + escaped code). The base is the caller's resetUrl, else the WebDav portal URL setting.
    public string GenerateUserPasswordResetLink(int itemId, int accountId, string sendTo, out Guid tokenGuid, string resetUrl = null)
    {
        var token = CreatePasswordResetAccessToken(itemId, accountId, sendTo);
        tokenGuid = token.AccessTokenGuid;
        var baseUrl = resetUrl ?? GetWebDavSystemSettings()?.GetValueOrDefault(SystemSettings.WEBDAV_PORTAL_URL, string.Empty)?.Trim().TrimEnd('/') + "/";
        return baseUrl + Uri.EscapeDataString(tokenGuid.ToString());
    }

    // The letter family above; useExtenedUserLetterModel puts the directory's view of the user (with extra data)
    // into the letter instead of the given one. Returns the mail helper's code (0 sent), -1 when the user has no owner or address.
    public int SendUserNotificationEmail(UserInfo owner, OrganizationUser user, string reason, string mailTo, string settingsName, string taskName, string cc = null, bool showPasswordResetLink = true, bool useExtenedUserLetterModel = false)
    {
        using (_taskManager.StartTask(OrganizationTaskSource, taskName, user?.DisplayName))
        {
            _taskManager.WriteParameter("Reason", reason);
            if (owner == null || user == null || string.IsNullOrEmpty(mailTo))
            {
                _taskManager.WriteWarning("The " + settingsName + " letter was not sent: no owner, user or recipient address.");
                return -1;
            }

            var letterUser = useExtenedUserLetterModel ? GetUserGeneralSettingsWithExtraData(user.ItemId, user.AccountId) ?? user : user;
            var letter = new UserVerificationLetter
            {
                User = letterUser,
                Reason = reason,
                UserVerificationLink = showPasswordResetLink ? GenerateUserPasswordResetLink(user.ItemId, user.AccountId, mailTo, out _) : null
            };
            var template = _userController.Value.GetMailTemplate(owner.UserId, settingsName);
            var table = letter.GetTemplateHashtable(_userController.Value, (IOrganizationController)this);
            var body = _packageController.Value.EvaluateTemplate(template.HtmlBody, table);
            var subject = _packageController.Value.EvaluateTemplate(template.Subject, table);
            return _mailHelper.Value.SendMessage(template.From, mailTo, cc ?? template.CC, subject, body, _userController.Value.GetUserGlobalMailCSSSettings(owner.UserId), template.Priority, true);
        }
    }

    public void SendUserExpirationPasswordEmail(UserInfo owner, OrganizationUser user, string reason, string mailsTo)
    {
        SendUserNotificationEmail(owner, user, reason, mailsTo, MailTemplates.USER_PASSWORD_EXPIRATION_LETTER, "SEND_USER_PASSWORD_EXPIRATION_EMAIL");
    }

    // The reminder is for users with a pending password reset, so it carries the reset link.
    public void SendResetUserPasswordReminder(UserInfo owner, OrganizationUser user, string email)
    {
        SendUserNotificationEmail(owner, user, "Password reset reminder", email, MailTemplates.USER_PASSWORD_RESET_REMINDER_LETTER, "SEND_USER_PASSWORD_RESET_REMINDER");
    }

    public void SendUserPasswordRequestEmail(int itemId, int accountId, string reason, string mailTo)
    {
        var account = GetAccount(itemId, accountId);
        SendUserNotificationEmail(GetOrganizationOwner(itemId), account, reason, mailTo, MailTemplates.USER_PASSWORD_REQUEST_LETTER, "SEND_USER_PASSWORD_REQUEST_EMAIL");
    }

    // The new user's address is its primary e-mail address, else its external one.
    public void SendNewO365UserEmail(int itemId, int accountId, bool showPasswordResetLink)
    {
        var account = GetAccount(itemId, accountId);
        var mailTo = !string.IsNullOrEmpty(account?.PrimaryEmailAddress) ? account.PrimaryEmailAddress : account?.ExternalEmail;
        SendUserNotificationEmail(GetOrganizationOwner(itemId), account, "New Microsoft 365 user", mailTo, MailTemplates.NEW_O365_USER_LETTER, "SEND_NEW_O365_USER_EMAIL", null, showPasswordResetLink);
    }

    // The change-notification setting (USER_PASSWORD_CHANGE_NOTIFICATION_LETTER) with the user alone; no link.
    public void SendPasswordChangedEmailNotification(int itemId, int accountId, string mailTo, string cc)
    {
        var account = GetAccount(itemId, accountId);
        SendUserNotificationEmail(GetOrganizationOwner(itemId), account, "Password changed", mailTo, MailTemplates.USER_PASSWORD_CHANGE_NOTIFICATION_LETTER, "SEND_PASSWORD_CHANGED_EMAIL", cc, false);
    }

    private UserInfo GetOrganizationOwner(int itemId)
    {
        var org = GetOrganization(itemId);
        return org == null ? null : _packageController.Value.GetPackageOwner(org.PackageId);
    }
}
