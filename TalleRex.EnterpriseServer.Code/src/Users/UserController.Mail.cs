using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Reflection;
using System.Security.Cryptography;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.Providers.Base.ResultObjects;
using Twilio.Rest.Api.V2010.Account;

namespace TalleRex.EnterpriseServer.Code.Users;

// Mail templates and the letters and text messages sent to users.
public partial class UserController
{
    private const string MailTemplateResourceName = "TalleRex.EnterpriseServer.Code.MailTemplate.DefaultTemplate.";

    public void SendPeerTwoFactorEmail(UserInfo user, string code)
    {
        using (_taskManager.StartTask(UserTaskSource, "SEND_PEER_TWO_FACTOR_LETTER", user.UserName))
        {
            try
            {
                _taskManager.Write("Owner ID : " + user.OwnerId);
                _taskManager.Write("User : " + user.UserName);
                SendPeerTwoFactorEmail(user.UserId, user, code);
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public void SendPeerTwoFactorEmail(int settingUserId, UserInfo templateUser, string code)
    {
        var model = PeerTwoFactorCodeLetterExtension.GetModel(settingUserId, templateUser, code, this);

        MailTemplateItem template = GetMailTemplate(settingUserId, "PeerTwoFactorCodeLetter");
        bool isHtmlMail = templateUser.HtmlMail;
        string body = isHtmlMail ? template.HtmlBody : template.TextBody;

        TemplateHashtable items = model.GetTemplateHashtable(this, _organizationController.Value);
        items.AddProviderTitle(templateUser.Id);
        items.AddLogoUrl(templateUser.Id);

        body = _packageController.Value.EvaluateTemplate(body, items);

        _taskManager.Write("MailTo : " + templateUser.Email);
        _mailHelper.Value.SendMessage(template.From, templateUser.Email, template.CC, template.Subject, body, GetUserGlobalMailCSSSettings(settingUserId), template.Priority, isHtmlMail);
    }

    public void SendPeerTwoFactorCodeSms(UserInfo user, string code)
    {
        using (_taskManager.StartTask(UserTaskSource, "SEND_PEER_TWO_FACTOR_CODE"))
        {
            try
            {
                _taskManager.Write("User ID : " + user.UserId);
                _taskManager.Write("User Name : " + user.UserName);
                SendPeerTwoFactorCodeSms(user.UserId, user, code);
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public void SendPeerTwoFactorCodeSms(int settingUserId, UserInfo templateUser, string code)
    {
        string phoneTo = templateUser.SecondaryPhone;
        if (string.IsNullOrEmpty(phoneTo))
        {
            throw new Exception("User's mobile phone is empty");
        }

        _taskManager.Write("SmsTo : " + phoneTo);

        MailTemplateItem template = GetMailTemplate(settingUserId, "PeerTwoFactorCodeLetter");
        var model = PeerTwoFactorCodeLetterExtension.GetModel(settingUserId, templateUser, code, this);

        // A body of the letter's own text-message setting wins over the template's.
        string body = model.Settings["TwoFactorCodeSmsBody"];
        if (string.IsNullOrWhiteSpace(body))
        {
            body = template.SmsBody;
        }

        TemplateHashtable items = model.GetTemplateHashtable(this, _organizationController.Value);
        items.AddProviderTitle(settingUserId);
        items.AddLogoUrl(settingUserId);
        body = _packageController.Value.EvaluateTemplate(body, items);

        SendSms(phoneTo, body, templateUser.Country);
    }

    public void SendPeerPasswordExpirationEmail(UserInfo user, int passwordAge)
    {
        using (_taskManager.StartTask("ORGANIZATION", "SEND_PEER_PASSWORD_EXPIRATION_LETTER", user.UserName))
        {
            try
            {
                DateTime passwordChanged = user.PasswordChanged ?? DateTime.UtcNow;
                string passwordResetLink = _systemController.Value.GetSystemSettings(SystemSettings.ACCOUNT_SETTINGS)?["AccountResetPasswordLink"];

                var model = PeerPasswordExpirationLetterExtension.GetModel(user, passwordChanged, passwordAge, passwordResetLink, this);
                MailTemplateItem template = GetMailTemplate(user.Id, "PeerPasswordExpirationLetter");

                bool isHtmlMail = user.HtmlMail;
                string body = isHtmlMail ? template.HtmlBody : template.TextBody;

                // A template with its own day count notifies only that many days before expiry.
                if (template.NoitificationDays > 0)
                {
                    int daysAfterWhichNotify = GetDaysAfterWhichNotify(user.UserId, template.NoitificationDays);
                    if (passwordChanged.AddDays(daysAfterWhichNotify) > DateTime.Now)
                    {
                        _taskManager.Write("Mail Template Notification Days says do not send notification");
                        return;
                    }
                }

                TemplateHashtable items = model.GetTemplateHashtable(this, _organizationController.Value);
                items.AddProviderTitle(user.Id);
                items.AddLogoUrl(user.Id);
                body = _packageController.Value.EvaluateTemplate(body, items);

                _taskManager.Write("Owner ID : " + user.OwnerId);
                _taskManager.Write("User : " + user.UserName);
                _taskManager.Write("MailTo : " + user.Email);

                if (string.IsNullOrEmpty(user.Email))
                {
                    _taskManager.WriteWarning("WARNING: User do not have Email");
                    return;
                }

                _mailHelper.Value.SendMessage(template.From, user.Email, template.CC, template.Subject, body, GetUserGlobalMailCSSSettings(user.UserId), template.Priority, isHtmlMail);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }
        }
    }

    public void SendPeerPasswordChangedEmail(UserInfo user)
    {
        using (_taskManager.StartTask("ORGANIZATION", "SEND_PEER_PASSWORD_CHANGED_LETTER", user.UserName))
        {
            try
            {
                var model = PeerPasswordChangedLetterExtension.GetModel(user, this);
                MailTemplateItem template = GetMailTemplate(user.Id, "PeerPasswordChangedLetter");

                bool isHtml = model.Owner?.HtmlMail ?? user.HtmlMail;
                string body = isHtml ? template.HtmlBody : template.TextBody;

                TemplateHashtable items = model.GetTemplateHashtable(this, _organizationController.Value);
                items.AddProviderTitle(user.Id);
                items.AddLogoUrl(user.Id);
                body = _packageController.Value.EvaluateTemplate(body, items);

                _taskManager.Write("Owner ID : " + user.OwnerId);
                _taskManager.Write("User : " + user.UserName);
                _taskManager.Write("MailTo : " + user.Email);

                _mailHelper.Value.SendMessage(template.From, user.Email, template.CC, template.Subject, body, GetUserGlobalMailCSSSettings(user.UserId), template.Priority, isHtml);
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public void SendLoginFailEmailNotification(string login, string ip)
    {
        SendLoginEmailNotification("SendLoginFailEmailNotification", "WebDevLoginFailMessage", login, ip, false);
    }

    public void SendLoginSuccessEmailNotification(string login, string ip)
    {
        SendLoginEmailNotification("SendLoginSuccessEmailNotification", "WebDevLoginSuccessMessage", login, ip, true);
    }

    public void SendManyUsernamesLoginFailEmailNotification(string[] loginNames, string ip)
    {
        using (_taskManager.StartTask("User", "SendManyUsernamesLoginFailEmailNotification"))
        {
            _taskManager.WriteParameter("IP", ip);
            try
            {
                MailTemplateItem template = GetMailTemplate(SecurityContext.AdminId, "ManyUsernamesLoginFailMessage");
                if (!template.Enable)
                {
                    _taskManager.Write("Mail Template is disabled");
                    return;
                }

                var model = ManyUsernamesLoginMessageExtension.GetModel(loginNames, ip, this, _serverController, _dataProvider);
                TemplateHashtable items = model.GetTemplateHashtable(this, _organizationController.Value);

                string body = _packageController.Value.EvaluateTemplate(template.HtmlBody, items);
                string subject = _packageController.Value.EvaluateTemplate(template.Subject, items);

                _mailHelper.Value.SendMessage(template.From, model.User.Email, template.CC, subject, body, GetUserGlobalMailCSSSettings(model.User.Id), template.Priority, true);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }
        }
    }

    public int SendPasswordReminder(string username, string ip, UserPasswordRestoreType type)
    {
        using (_taskManager.StartTask(UserTaskSource, "SEND_REMINDER", username))
        {
            _taskManager.WriteParameter("IP", ip);
            try
            {
                UserInfoInternal user = GetUserInternally(username);
                if (user == null)
                {
                    _taskManager.WriteWarning("Account not found");
                    return 0;
                }

                if (user.IsPeer && PeerInvitationIsExpired(user.UserId))
                {
                    _taskManager.WriteWarning("Your invitation code expired. Please contact with Administrator.");
                    return BusinessErrorCodes.WARN_PEER_INVITATION_IS_EXPIRED;
                }

                string code = (100000 + RandomNumberGenerator.GetInt32(899999)).ToString();
                var model = PasswordReminderLetterExtension.GetModel(user, code, this, _serverController, ip);

                MailTemplateItem template = GetMailTemplate(user.UserId, "PasswordReminderLetter");

                _dataProvider.SetUserOneTimePassword(user.UserId, CryptoUtils.Encrypt(code, _systemController.Value));

                TemplateHashtable items = model.GetTemplateHashtable(this, _organizationController.Value);

                switch (type)
                {
                    case UserPasswordRestoreType.Email:
                    {
                        bool isHtmlMail = user.HtmlMail;
                        string body = isHtmlMail ? template.HtmlBody : template.TextBody;
                        if (string.IsNullOrEmpty(body))
                        {
                            return BusinessErrorCodes.ERROR_EMPTY_SETTINGS;
                        }

                        string subject = _packageController.Value.EvaluateTemplate(template.Subject, items);
                        body = _packageController.Value.EvaluateTemplate(body, items);

                        return _mailHelper.Value.SendMessage(template.From, user.Email, template.CC, subject, body, GetUserGlobalMailCSSSettings(user.UserId), template.Priority, isHtmlMail);
                    }
                    case UserPasswordRestoreType.Sms:
                    {
                        if (string.IsNullOrEmpty(user.SecondaryPhone))
                        {
                            throw new Exception("Mobile phone is empty");
                        }

                        SendSms(user.SecondaryPhone, _packageController.Value.EvaluateTemplate(template.SmsBody, items), user.Country);
                        return 0;
                    }
                    default:
                        throw new Exception("Invalid restore type " + type);
                }
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public string GetUserGlobalMailCSSSettings(int userId)
    {
        UserSettings settings = GetUserSettings(userId, userId, MailTemplates.GLOBAL_MAIL_CSS);
        return settings?["CSS"];
    }

    public (string MailFooter, string MailFooterHtml) GetUserGlobalMailFooterSettings(int userId)
    {
        // Every caller takes the HTML footer first and the text footer second.
        UserSettings settings = GetUserSettings(userId, userId, MailTemplates.GLOBAL_MAIL_FOOTER);
        return (settings?["HtmlBody"], settings?["TextBody"]);
    }

    public string GetDefaultMailTemplateSubject(string name)
    {
        return GetEmbeddedTemplateResource(name + ".subject");
    }

    public MailTemplateItem GetMailTemplate(int userId, string name)
    {
        var item = new MailTemplateItem { Name = name };

        UserSettings settings = userId > 0 ? GetUserSettings(userId, name) : null;

        if (settings != null && settings["HtmlBody"] != null)
        {
            string enableLetter = settings["EnableLetter"];
            // "1" is kept by templates stored before the editor wrote booleans.
            item.Enable = enableLetter == null || enableLetter == "1" || (bool.TryParse(enableLetter, out bool enabled) && enabled);
            item.Subject = settings["Subject"];
            item.From = settings["From"];
            item.To = settings["To"];
            item.CC = settings["CC"];
            item.HtmlBody = settings["HtmlBody"];
            item.TextBody = settings["TextBody"];
            item.SmsBody = settings["SmsBody"];
            item.Priority = MailPriority.Normal;
            if (!string.IsNullOrEmpty(settings["Priority"]))
            {
                item.Priority = (MailPriority)Enum.Parse(typeof(MailPriority), settings["Priority"], true);
            }

            item.NoitificationDays = int.TryParse(settings["NoitificationDays"], out int days) ? days : 0;
            item.ResellerEnable = bool.TryParse(settings["EnableReseller"], out bool reseller) && reseller;
            item.NoChangesHtmlBody = settings["NoChangesHtmlBody"];
            item.NoChangesTextBody = settings["NoChangesTextBody"];
            item.AipLabelId = settings["AipLabelId"];
        }
        else
        {
            item.Enable = true;
            item.Subject = GetDefaultMailTemplateSubject(name);
            item.From = "support@HostingCompany.com";
            item.CC = "";
            item.HtmlBody = GetEmbeddedTemplateResource(name + ".html");
            item.TextBody = GetEmbeddedTemplateResource(name + ".txt");
            item.SmsBody = GetEmbeddedTemplateResource(name + ".sms");
            item.NoChangesHtmlBody = GetEmbeddedTemplateResource(name + "NoChanges.html");
            item.NoChangesTextBody = GetEmbeddedTemplateResource(name + "NoChanges.txt");
            item.Priority = MailPriority.Normal;
            item.NoitificationDays = 0;
            item.ResellerEnable = false;
        }

        return item;
    }

    public MailTemplateItem GetDefaultMailTemplate(int userId, string name)
    {
        UserInfoInternal user = GetUser(userId);
        return user == null ? null : GetMailTemplate(user.OwnerId, name);
    }

    public int SetMailTemplate(int userId, MailTemplateItem template)
    {
        var settings = new UserSettings { UserId = userId, SettingsName = template.Name };
        settings["EnableLetter"] = template.Enable.ToString();
        settings["Subject"] = template.Subject;
        settings["From"] = template.From;
        if (!string.IsNullOrEmpty(template.To))
        {
            settings["To"] = template.To;
        }

        settings["CC"] = template.CC;
        settings["HtmlBody"] = template.HtmlBody;
        settings["TextBody"] = template.TextBody;
        if (!string.IsNullOrEmpty(template.SmsBody))
        {
            settings["SmsBody"] = template.SmsBody;
        }

        settings["Priority"] = template.Priority.ToString();
        settings["AipLabelId"] = template.AipLabelId;

        if (template.NoitificationDays > 0)
        {
            settings["NoitificationDays"] = template.NoitificationDays.ToString();
        }

        if (template.ResellerEnable)
        {
            settings["EnableReseller"] = template.ResellerEnable.ToString();
        }

        return UpdateUserSettings(settings);
    }

    public int ResetMailTemplate(int userId, string name)
    {
        // An empty group of the user's own drops its copy; the inherited template applies again.
        return UpdateUserSettings(new UserSettings { UserId = userId, SettingsName = name });
    }

    public int ResetAllMailTemplates(int userId)
    {
        foreach (string name in GetOwnMailTemplateNames(userId))
        {
            int result = ResetMailTemplate(userId, name);
            if (result < 0)
                return result;
        }

        return 0;
    }

    public List<string> GetMailTemplateVariables(string name)
    {
        return MailTemplateVariablesCatalog.GetVariables(name);
    }

    public List<MailTemplateCustomisationStatus> GetMailTemplatesCustomisationStatus(int userId)
    {
        var result = new List<MailTemplateCustomisationStatus>();
        UserInfoInternal user = GetUser(userId);
        if (user == null)
            return result;

        foreach (string name in GetOwnMailTemplateNames(userId))
        {
            // The user's own copy against the one it would inherit from its owner.
            MailTemplateItem own = GetMailTemplate(userId, name);
            MailTemplateItem inherited = GetMailTemplate(user.OwnerId, name);
            result.Add(new MailTemplateCustomisationStatus
            {
                Name = name,
                IsSubjectCustomised = own.Subject != inherited.Subject,
                IsHtmlCustomised = own.HtmlBody != inherited.HtmlBody,
                IsTextCustomised = own.TextBody != inherited.TextBody,
                IsSmsCustomised = own.SmsBody != inherited.SmsBody
            });
        }

        return result;
    }

    public int SendAccountSelfCreatedLetter(int userId)
    {
        var model = AccountSelfCreatedLetterExtension.GetModel(userId, true, this);
        if (model.User == null)
            return BusinessErrorCodes.ERROR_USER_NOT_FOUND;

        return SendAccountSelfCreatedLetters(userId, "AccountSelfCreatedLetter", model.GetTemplateHashtable(this, _organizationController.Value), model.User, model.User.Email);
    }

    public int SendAccountSelfCreatedApproveLetter(int userId, string baseApproveUrl)
    {
        var uri = new Uri(baseApproveUrl);
        UserInfoInternal admin = GetUser(SecurityContext.AdminId);

        string approveUrl = uri.Scheme + "://" + uri.Authority + uri.AbsolutePath + "?pid=Login&invite=";
        string key = Uri.EscapeDataString(CryptoUtils.Encrypt($"{userId},{approveUrl}", _systemController.Value));
        string keyUrl = uri.Scheme + "://" + uri.Authority + "/api/Customers/Approve?key=" + key;

        var model = AccountSelfCreatedApproveLetterExtension.GetModel(userId, baseApproveUrl, keyUrl, this);
        if (model.User == null)
            return BusinessErrorCodes.ERROR_USER_NOT_FOUND;

        return SendAccountSelfCreatedLetters(userId, "AccountSelfCreatedApproveLetter", model.GetTemplateHashtable(this, _organizationController.Value), model.User, admin.Email);
    }

    public int SendAccountSelfCreatedInviteLetter(int userId, string inviteUrl)
    {
        var model = AccountSelfCreatedInviteLetterExtension.GetModel(userId, inviteUrl, this);
        if (model.User == null)
            return BusinessErrorCodes.ERROR_USER_NOT_FOUND;

        return SendAccountSelfCreatedLetters(userId, "AccountSelfCreatedInviteLetter", model.GetTemplateHashtable(this, _organizationController.Value), model.User, model.User.Email);
    }

    public int SendAccountSelfCreatedRejectionLetter(int userId, string reason)
    {
        var model = AccountSelfCreatedRejectionLetterExtension.GetModel(userId, true, reason, this);
        if (model.User == null)
            return BusinessErrorCodes.ERROR_USER_NOT_FOUND;

        return SendAccountSelfCreatedLetters(userId, "AccountSelfCreatedRejectionLetter", model.GetTemplateHashtable(this, _organizationController.Value), model.User, model.User.Email);
    }

    private int SendAccountSelfCreatedLetters(int userId, string mailTemplateCode, TemplateHashtable items, UserInfo user, string mailTo)
    {
        MailTemplateItem template = GetMailTemplate(userId, mailTemplateCode);

        bool isHtmlMail = user.HtmlMail;
        string subject = _packageController.Value.EvaluateTemplate(template.Subject, items);
        string body = _packageController.Value.EvaluateTemplate(isHtmlMail ? template.HtmlBody : template.TextBody, items);

        _taskManager.WriteParameter("to", mailTo);
        _taskManager.WriteParameter("subject", subject);

        return _mailHelper.Value.SendMessage(template.From, mailTo, template.CC, subject, body, GetUserGlobalMailCSSSettings(userId), template.Priority, isHtmlMail);
    }

    private void SendLoginEmailNotification(string taskName, string templateName, string login, string ip, bool honourDisabled)
    {
        using (_taskManager.StartTask("User", taskName, login))
        {
            _taskManager.WriteParameter("IP", ip);
            try
            {
                var model = WebDevLoginMessageExtension.GetModel(login, ip, this, _serverController, _dataProvider);
                if (model == null)
                {
                    _taskManager.WriteWarning("User not found: " + login + ".");
                    return;
                }

                MailTemplateItem template = GetMailTemplate(model.User.UserId, templateName);
                if (honourDisabled && !template.Enable)
                {
                    _taskManager.Write("Mail Template is disabled");
                    return;
                }

                TemplateHashtable items = model.GetTemplateHashtable(this, _organizationController.Value);
                _taskManager.WriteParameter("Whois", model.Whois);

                string body = _packageController.Value.EvaluateTemplate(template.HtmlBody, items);
                string subject = _packageController.Value.EvaluateTemplate(template.Subject, items);

                _mailHelper.Value.SendMessage(template.From, model.User.Email, template.CC, subject, body, GetUserGlobalMailCSSSettings(model.User.Id), template.Priority, true);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }
        }
    }

    private void SendSms(string phoneTo, string body, string country)
    {
        _taskManager.Write("SmsTo : " + phoneTo);

        MessageResource message = _organizationController.Value.SendSms(phoneTo, body, country);
        if (message.Status == MessageResource.StatusEnum.Failed || message.Status == MessageResource.StatusEnum.Undelivered)
        {
            if (!string.IsNullOrEmpty(message.ErrorMessage))
            {
                throw new Exception(message.ErrorMessage);
            }

            throw new Exception($"Unknown exception from the text message service. Status - {message.Status}. ErrorCode - {message.ErrorCode}.");
        }

        _taskManager.Write($"Twilio status : {message.Status}");
        _taskManager.Write("Twilio sid : " + message.Sid);
    }

    /// <summary>
    /// The names of the mail templates the user holds a copy of (its settings groups with a
    /// letter body).
    /// </summary>
    private List<string> GetOwnMailTemplateNames(int userId)
    {
        using EnterpriseServerContext db = _dbContextFactory.Create();
        return db.UserSettings
            .Where(s => s.UserID == userId && s.PropertyName == "HtmlBody")
            .Select(s => s.SettingsName)
            .Distinct()
            .ToList();
    }

    private static string GetEmbeddedTemplateResource(string name)
    {
        Assembly assembly = typeof(UserController).Assembly;
        using var stream = assembly.GetManifestResourceStream(MailTemplateResourceName + name);
        if (stream == null)
            return null;

        using var reader = new global::System.IO.StreamReader(stream);
        return reader.ReadToEnd();
    }
}
