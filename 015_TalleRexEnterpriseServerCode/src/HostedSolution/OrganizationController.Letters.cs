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
using OrganizationLocation = TalleRex.EnterpriseServer.Base.HostedSolution.OrganizationLocation;
using ServiceLevel = TalleRex.EnterpriseServer.Base.HostedSolution.ServiceLevel;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

/// <summary>The letters of organization users: how a user's creation ended, a password reset PIN.</summary>
public partial class OrganizationController
{
    public void SendCreateNewUserSuccessMessage(int itemId, int userId, int createdBy, string organizationName, string createdUserDisplayName)
    {
        SendCreateNewUserLetter(MailTemplates.CREATE_USER_SUCCESS_LETTER, itemId, userId, createdBy, organizationName, createdUserDisplayName, null);
    }

    public void SendCreateNewUserFinishedWithErrorsMessage(int itemId, int userId, int createdBy, string organizationName, string createdUserDisplayName, string errorsMessage)
    {
        SendCreateNewUserLetter(MailTemplates.CREATE_USER_FINISHED_WITH_ERRORS_LETTER, itemId, userId, createdBy, organizationName, createdUserDisplayName, errorsMessage);
    }

    /// <summary>
    /// The letter of the organization owner's (userId) template goes to the panel user who created the account (else to the
    /// owner); without an address nothing is sent and a warning is written.
    /// </summary>
    private void SendCreateNewUserLetter(string template, int itemId, int userId, int createdBy, string organizationName, string createdUserDisplayName, string errorsMessage)
    {
        var owner = _userController.Value.GetUser(userId);
        var creator = createdBy > 0 ? _userController.Value.GetUser(createdBy) : null;
        var emailTo = !string.IsNullOrEmpty(creator?.Email) ? creator.Email : owner?.Email;
        if (owner == null || string.IsNullOrEmpty(emailTo))
        {
            _taskManager.WriteWarning($"The {template} of organization {itemId} was not sent: no recipient address.");
            return;
        }

        var letter = new OrganizationCreateNewUser
        {
            CreatedUserDisplayName = createdUserDisplayName,
            OrganizationName = organizationName,
            CreatedByUserDisplayName = creator?.GetFullName(),
            ErrorsMessage = errorsMessage
        };
        var table = letter.GetTemplateHashtable(_userController.Value, (IOrganizationController)this);
        _mailHelper.Value.SendMessageBasedOnTemplate(owner, template, emailTo, table);
    }

    /// <summary>
    /// Sends the password reset PIN to the user's external e-mail address with the location of the asking address,
    /// in the letter template of the organization's owner; without an external address nothing is sent.
    /// </summary>
    public void SendResetUserPasswordPincodeEmail(OrganizationUser user, string pincode, string ip)
    {
        if (string.IsNullOrEmpty(user?.ExternalEmail))
        {
            _taskManager.WriteWarning("The password reset PIN was not sent: the user has no external e-mail address.");
            return;
        }

        var org = GetOrganization(user.ItemId);
        var package = org == null ? null : _packageController.Value.GetPackage(org.PackageId);
        var owner = package == null ? null : _userController.Value.GetUser(package.UserId);
        if (owner == null)
            return;

        var letter = new UserPasswordResetPincodeLetter
        {
            PasswordResetPincode = pincode,
            Location = _serverController.Value.GetIPGelocationDataForMailTemplate(ip)
        };
        var table = letter.GetTemplateHashtable(_userController.Value, (IOrganizationController)this);
        _mailHelper.Value.SendMessageBasedOnTemplate(owner, MailTemplates.USER_PASSWORD_RESET_PINCODE_LETTER, user.ExternalEmail, table);
    }
}
