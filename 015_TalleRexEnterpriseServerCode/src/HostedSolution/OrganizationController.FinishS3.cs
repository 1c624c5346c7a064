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
using PasswordResetState = TalleRex.EnterpriseServer.Base.Users.PasswordResetState;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using OrganizationLocation = TalleRex.EnterpriseServer.Base.HostedSolution.OrganizationLocation;
using ServiceLevel = TalleRex.EnterpriseServer.Base.HostedSolution.ServiceLevel;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using ItemNotFoundException = System.Management.Automation.ItemNotFoundException;
using TalleRex.EnterpriseServer.Code.FtpServers;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.OrganizationTasks;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

// IOrganizationController (session 15): the user summary and verification letters, and the user lists built on the
// stored accounts.
public partial class OrganizationController
{
    /// <summary>
    /// The organization owner's OrganizationUserSummaryLetter template evaluated for the account: the HTML body in
    /// e-mail mode, else the text body.
    /// </summary>
    // Rests on: MailTemplates.ORGANIZATION_USER_SUMMARY_LETTER and its model OrganizationUserSummaryLetter (Organization,
    // user = owner, Account); pmm and signup change nothing that a template or caller shows.
    public UserSummaryLetter GetOrganizationUserSummuryLetter(int itemId, int accountId, bool pmm, bool emailMode, bool signup)
    {
        var template = EvaluateUserSummaryLetter(itemId, accountId, out var table, out _);
        if (template == null)
            return null;
        return new UserSummaryLetter { Letter = _packageController.Value.EvaluateTemplate(emailMode ? template.HtmlBody : template.TextBody ?? template.HtmlBody, table) };
    }

    /// <summary>Sends the account's summary letter (the owner's template) to "to"; returns the mail helper's code.</summary>
    public int SendSummaryLetter(int itemId, int accountId, bool signup, string to, string cc)
    {
        var template = EvaluateUserSummaryLetter(itemId, accountId, out var table, out var owner);
        if (template == null || string.IsNullOrEmpty(to))
            return -1;
        var body = _packageController.Value.EvaluateTemplate(template.HtmlBody, table);
        var subject = _packageController.Value.EvaluateTemplate(template.Subject, table);
        return _mailHelper.Value.SendMessage(template.From, to, cc ?? template.CC, subject, body, _userController.Value.GetUserGlobalMailCSSSettings(owner.UserId), template.Priority, true);
    }

    private TalleRex.EnterpriseServer.Base.MailTemplate.MailTemplateItem EvaluateUserSummaryLetter(int itemId, int accountId, out global::System.Collections.Hashtable table, out UserInfo owner)
    {
        table = null;
        var org = GetOrganization(itemId);
        owner = GetOrganizationOwner(itemId);
        var account = GetAccount(itemId, accountId);
        if (org == null || owner == null || account == null)
            return null;
        table = new OrganizationUserSummaryLetter { Organization = org, User = owner, Account = account }.GetTemplateHashtable(_userController.Value, (IOrganizationController)this);
        return _userController.Value.GetMailTemplate(owner.UserId, MailTemplates.ORGANIZATION_USER_SUMMARY_LETTER);
    }

    // A user-verification token for the account and its link (WebDav portal URL + token, as GenerateUserPasswordResetLink).
    // sendTo is where SendUserVerificationPinCodeSms later sends the PIN (a phone number) or the letter's address.
    private string CreateUserVerificationLink(int itemId, int accountId, string sendTo)
    {
        int lifeSpanHours = GetWebDavSystemSettings()?.GetValueOrDefault(SystemSettings.WEBDAV_PASSWORD_RESET_LINK_LIFE_SPAN, 0) ?? 0;
        var tokenGuid = Guid.NewGuid();
        _dataProvider.AddAccessToken(tokenGuid, accountId, itemId, DateTime.Now.AddHours(lifeSpanHours > 0 ? lifeSpanHours : DefaultPasswordResetLinkLifeSpanHours), AccessTokenTypes.UserVerification, sendTo);
        var baseUrl = GetWebDavSystemSettings()?.GetValueOrDefault(SystemSettings.WEBDAV_PORTAL_URL, string.Empty)?.Trim().TrimEnd('/') + "/";
        return baseUrl + Uri.EscapeDataString(tokenGuid.ToString());
    }

    /// <summary>
    /// Sends the user-verification letter (owner's UserVerificationLetter template) with a new verification link to
    /// mailTo; with SMS verification the token keeps the account's mobile phone for the PIN.
    /// </summary>
    // Rests on: MailTemplates.USER_VERIFICATION_LETTER, the UserVerificationLetter model, AccessTokenTypes.UserVerification
    // and SendUserVerificationPinCodeSms (which sends the PIN to the token's SendTo). allowVerifiedId needs nothing stored:
    // IsVerifiedIdAllowedForToken decides from the organization's configuration.
    public void SendUserVerificationEmail(int itemId, int accountId, string reason, string mailTo, bool enableSmsVerification, bool allowVerifiedId = false)
    {
        var owner = GetOrganizationOwner(itemId) ?? throw new ItemNotFoundException("Organization not found");
        var account = GetAccount(itemId, accountId) ?? throw new ItemNotFoundException("Account not found");
        using (_taskManager.StartTask(OrganizationTaskSource, "SEND_USER_VERIFICATION_EMAIL", account.DisplayName, itemId))
        {
            _taskManager.WriteParameter("Reason", reason);
            var link = CreateUserVerificationLink(itemId, accountId, enableSmsVerification ? account.MobilePhone : mailTo);
            var table = new UserVerificationLetter { User = account, Reason = reason, UserVerificationLink = link }.GetTemplateHashtable(_userController.Value, (IOrganizationController)this);
            table["user"] = account;
            _mailHelper.Value.SendMessageBasedOnTemplate(owner, MailTemplates.USER_VERIFICATION_LETTER, mailTo, table);
        }
    }

    /// <summary>The verification link by SMS (the UserVerificationLetter template's SMS body) to phoneTo, else the account's mobile phone.</summary>
    public ResultObject SendUserVerificationSms(int itemId, int accountId, string reason, string phoneTo, bool enableSmsVerification, bool allowVerifiedId = false)
    {
        var result = new ResultObject { IsSuccess = true };
        try
        {
            var owner = GetOrganizationOwner(itemId) ?? throw new ItemNotFoundException("Organization not found");
            var account = GetAccount(itemId, accountId) ?? throw new ItemNotFoundException("Account not found");
            var to = !string.IsNullOrEmpty(phoneTo) ? phoneTo : account.MobilePhone;
            if (string.IsNullOrEmpty(to))
                throw new ArgumentException("The account has no mobile phone number.", nameof(phoneTo));
            var link = CreateUserVerificationLink(itemId, accountId, to);
            var table = new UserVerificationLetter { User = account, Reason = reason, UserVerificationLink = link }.GetTemplateHashtable(_userController.Value, (IOrganizationController)this);
            table["user"] = account;
            var template = _userController.Value.GetMailTemplate(owner.UserId, MailTemplates.USER_VERIFICATION_LETTER);
            var message = SendSms(to, _packageController.Value.EvaluateTemplate(template.SmsBody, table), account.Country);
            if (message.Status == MessageResource.StatusEnum.Failed || message.Status == MessageResource.StatusEnum.Undelivered)
                result.AddError("", new Exception(string.IsNullOrEmpty(message.ErrorMessage) ? $"SMS not delivered. Status - {message.Status}." : message.ErrorMessage));
        }
        catch (Exception ex)
        {
            result.AddError("", ex);
        }
        return result;
    }

    /// <summary>Tells the organization owner whether the token's user passed the verification.</summary>
    // Rests on: SendUserNotificationEmail
    // to the owner's address with the USER_VERIFICATION_LETTER template; no line names another recipient.
    public void SendUSerVerificationNotificationEmail(Guid accessTokenId, bool isSuccess)
    {
        var token = GetVerificationAccessToken(accessTokenId) ?? throw new ArgumentException("Invalid or expired verification token.", nameof(accessTokenId));
        var owner = GetOrganizationOwner(token.ItemId);
        var account = GetAccount(token.ItemId, token.AccountId);
        SendUserNotificationEmail(owner, account, isSuccess ? "User verification succeeded" : "User verification failed", owner?.Email,
            MailTemplates.USER_VERIFICATION_LETTER, "SEND_USER_VERIFICATION_NOTIFICATION", null, false);
    }
}
