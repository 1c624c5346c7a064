using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Threading.Tasks;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.AutomationIntegration;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.CustomFields;
using TalleRex.EnterpriseServer.Base.EmailTriage;
using TalleRex.EnterpriseServer.Base.ExchangeServer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.HostedSolution.ExchangeUsersReport;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Base.ObjectAuditLog;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.PendingActiveUserRequests;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Scheduling.Models;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.RemoteAd;
using TalleRex.EnterpriseServer.Base.WindowsAgent.RemoteApps;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.FTP;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.HostedSolution.ACL;
using TalleRex.Providers.Base.HostedSolution.AutomationIntegration;
using TalleRex.Providers.Base.HostedSolution.Import;
using TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.OS;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.Providers.Base.Web;
using Twilio.Rest.Api.V2010.Account;
using Organization = TalleRex.Providers.Base.HostedSolution.Organization;
using OrphanedAdUser = TalleRex.EnterpriseServer.Base.HostedSolution.OrphanedAdUser;
using OrganizationAzureSecuritySettings = TalleRex.EnterpriseServer.Base.HostedSolution.OrganizationAzureSecuritySettings;
using OrganizationO365Settings = TalleRex.Providers.Base.HostedSolution.OrganizationO365Settings;
using OrganizationO365TenantInfo = TalleRex.Providers.Base.HostedSolution.OrganizationO365TenantInfo;
using OrganizationDomainName = TalleRex.Providers.Base.HostedSolution.OrganizationDomainName;
using OrganizationUser = TalleRex.Providers.Base.HostedSolution.OrganizationUser;
using OrganizationUsersPaged = TalleRex.Providers.Base.HostedSolution.OrganizationUsersPaged;
using OrganizationUserWhenChanged = TalleRex.Providers.HostedSolution.OrganizationUserWhenChanged;
using OrganizationUserProjectionsPaged = TalleRex.Providers.Base.HostedSolution.OrganizationUserProjectionsPaged;
using OrganizationUserIncludesPaged = TalleRex.Providers.Base.HostedSolution.OrganizationUserIncludesPaged;
using OrganizationUserSummariesPaged = TalleRex.Providers.Base.HostedSolution.OrganizationUserSummariesPaged;
using UserAdvancedCriteria = TalleRex.Providers.Base.HostedSolution.UserAdvancedCriteria;
using UserSearchResult = TalleRex.Providers.Base.HostedSolution.UserSearchResult;
using UserFieldInfo = TalleRex.Providers.Base.HostedSolution.UserFieldInfo;
using OrganizationUserSummary = TalleRex.Providers.Base.HostedSolution.OrganizationUserSummary;
using OrganizationUserFacets = TalleRex.Providers.Base.HostedSolution.OrganizationUserFacets;
using ExchangeAccount = TalleRex.Providers.Base.HostedSolution.ExchangeAccount;
using ExchangeAccountType = TalleRex.Providers.Base.HostedSolution.ExchangeAccountType;
using ExchangeAccountArchive = TalleRex.Providers.Base.HostedSolution.ExchangeAccountArchive;
using ExchangeAccountsPaged = TalleRex.Providers.Base.HostedSolution.ExchangeAccountsPaged;
using ExchangeAccountsPasswordChangeRequest = TalleRex.Providers.Base.HostedSolution.ExchangeAccountsPasswordChangeRequest;
using StorageSpaceFileItem = TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.StorageSpaceFileItem;
using OrganizationDeletedUser = TalleRex.Providers.Base.HostedSolution.OrganizationDeletedUser;
using OrganizationDeletedUsersPaged = TalleRex.Providers.Base.HostedSolution.OrganizationDeletedUsersPaged;
using PasswordPolicyResult = TalleRex.Providers.ResultObjects.PasswordPolicyResult;
using DirectoryEntryForImportFilter = TalleRex.Providers.HostedSolution.DirectoryEntryForImportFilter;
using SyncGroupWithO365Result = TalleRex.Providers.Base.MicrosoftOnlineServices.SyncGroupWithO365Result;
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
