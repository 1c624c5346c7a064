using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.ResultObjects;
using Twilio.Rest.Api.V2010.Account;
using System.Linq;
using ItemNotFoundException = System.Management.Automation.ItemNotFoundException;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

// IOrganizationController, first half: a user's identity verification (PIN by SMS).
public partial class OrganizationController
{
    public bool CheckUserVerificationPinCode(Guid token, string code)
    {
        // The PIN sent for the token is kept in its SMS response.
        var accessToken = GetVerificationAccessToken(token);
        return accessToken != null && !string.IsNullOrEmpty(accessToken.SmsResponse) && ConstantTime.AreEqual(accessToken.SmsResponse, code);
    }

    public void CreateUserVerification(int accountId, UserVerificationMethod verificationMethod, UserVerificationStatus status)
    {
        using var db = _dbContextFactory.Value.Create();
        db.UserVerifications.Add(new UserVerificationsEntity
        {
            AccountId = accountId,
            VerificationTime = DateTimeOffset.Now,
            Status = (int)status,
            Method = (int)verificationMethod
        });
        db.SaveChanges();
    }

    public ResultObject SendUserVerificationPinCodeSms(Guid token)
    {
        var result = new ResultObject { IsSuccess = true };
        try
        {
            var accessToken = GetVerificationAccessToken(token) ?? throw new ArgumentException("Invalid or expired verification token.", nameof(token));
            var org = GetOrganization(accessToken.ItemId) ?? throw new ItemNotFoundException("Organization not found");
            var account = GetAccount(accessToken.ItemId, accessToken.AccountId);
            if (string.IsNullOrEmpty(accessToken.SendTo))
                throw new ArgumentException("The verification token names no phone number.", nameof(token));

            // A new PIN for every request; it replaces the one kept for the token.
            var pinCode = GeneratePincode();
            SetAccessTokenResponse(token, pinCode);

            // The text is the SMS body of the organization owner's verification PIN template.
            var owner = _packageController.Value.GetPackageOwner(org.PackageId);
            var template = _userController.Value.GetMailTemplate(owner.UserId, nameof(UserVerificationPinCodeLetter));
            var table = new UserVerificationPinCodeLetter { VerificationPinCode = pinCode, User = account }.GetTemplateHashtable(_userController.Value, this);
            var body = _packageController.Value.EvaluateTemplate(template.SmsBody, table);

            var message = SendSms(accessToken.SendTo, body, account?.Country);
            if (message.Status == MessageResource.StatusEnum.Failed || message.Status == MessageResource.StatusEnum.Undelivered)
                result.AddError("", new Exception(string.IsNullOrEmpty(message.ErrorMessage) ? $"SMS not delivered. Status - {message.Status}. ErrorCode - {message.ErrorCode}." : message.ErrorMessage));
        }
        catch (Exception ex)
        {
            result.AddError("", ex);
        }
        return result;
    }

    private AccessToken GetVerificationAccessToken(Guid token)
    {
        // A verification token is of either verification type.
        return GetAccessToken(token, AccessTokenTypes.UserVerification) ?? GetAccessToken(token, AccessTokenTypes.UserVerificationWithoutHelpDesk);
    }
}
