using System;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.Providers.Base.ResultObjects;
using Twilio.Rest.Api.V2010.Account;
using ItemNotFoundException = System.Management.Automation.ItemNotFoundException;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

// IOrganizationController, first half: the password reset letter and the reset/request SMS, in the
// organization owner's templates (the SMS body as SendUserVerificationPinCodeSms sends it).
public partial class OrganizationController
{
    // The USER_PASSWORD_RESET_LETTER setting, whose model is UserPasswordLetter (MailTemplateVariablesCatalog).
    public void SendResetUserPasswordEmail(int itemId, int accountId, string reason, string mailTo)
    {
        using (_taskManager.StartTask(OrganizationTaskSource, "SEND_USER_PASSWORD_RESET_EMAIL", accountId))
        {
            _taskManager.WriteParameter("Reason", reason);
            var owner = GetOrganizationOwner(itemId) ?? throw new ItemNotFoundException("Organization not found");
            var account = GetAccount(itemId, accountId) ?? throw new ItemNotFoundException("Account not found");
            var letter = new UserPasswordLetter { PasswordResetLink = GenerateUserPasswordResetLink(itemId, accountId, mailTo, out _), ShowPasswordResetLink = true };
            var table = letter.GetTemplateHashtable(_userController.Value, (IOrganizationController)this);
            table["user"] = account;
            _mailHelper.Value.SendMessageBasedOnTemplate(owner, MailTemplates.USER_PASSWORD_RESET_LETTER, mailTo, table);
        }
    }

    // As SendResetUserPasswordEmail, the SMS body of the same setting; the number is phoneTo, else the account's mobile phone.
    public ResultObject SendResetUserPasswordLinkSms(int itemId, int accountId, string reason, string phoneTo = null)
    {
        return SendUserSms(itemId, accountId, reason, phoneTo, MailTemplates.USER_PASSWORD_RESET_LETTER, true);
    }

    // The USER_PASSWORD_REQUEST_LETTER setting's SMS body (UserVerificationLetter model, with the reset link).
    public ResultObject SendUserPasswordRequestSms(int itemId, int accountId, string reason, string phoneTo = null)
    {
        return SendUserSms(itemId, accountId, reason, phoneTo, MailTemplates.USER_PASSWORD_REQUEST_LETTER, false);
    }

    private ResultObject SendUserSms(int itemId, int accountId, string reason, string phoneTo, string settingsName, bool passwordLetterModel)
    {
        var result = new ResultObject { IsSuccess = true };
        try
        {
            var owner = GetOrganizationOwner(itemId) ?? throw new ItemNotFoundException("Organization not found");
            var account = GetAccount(itemId, accountId) ?? throw new ItemNotFoundException("Account not found");
            var to = !string.IsNullOrEmpty(phoneTo) ? phoneTo : account.MobilePhone;
            if (string.IsNullOrEmpty(to))
                throw new ArgumentException("The account has no mobile phone number.", nameof(phoneTo));

            var link = GenerateUserPasswordResetLink(itemId, accountId, to, out _);
            var table = passwordLetterModel
                ? new UserPasswordLetter { PasswordResetLink = link, ShowPasswordResetLink = true }.GetTemplateHashtable(_userController.Value, (IOrganizationController)this)
                : new UserVerificationLetter { User = account, Reason = reason, UserVerificationLink = link }.GetTemplateHashtable(_userController.Value, (IOrganizationController)this);
            table["user"] = account;
            var template = _userController.Value.GetMailTemplate(owner.UserId, settingsName);
            var message = SendSms(to, _packageController.Value.EvaluateTemplate(template.SmsBody, table), account.Country);
            if (message.Status == MessageResource.StatusEnum.Failed || message.Status == MessageResource.StatusEnum.Undelivered)
                result.AddError("", new Exception(string.IsNullOrEmpty(message.ErrorMessage) ? $"SMS not delivered. Status - {message.Status}. ErrorCode - {message.ErrorCode}." : message.ErrorMessage));
        }
        catch (Exception ex)
        {
            result.AddError("", ex);
        }
        return result;
    }
}
