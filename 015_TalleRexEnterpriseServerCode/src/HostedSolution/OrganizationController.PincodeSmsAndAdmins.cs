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

/// <summary>The password reset PIN by text message, and the tenant's Global Administrators.</summary>
public partial class OrganizationController
{
    /// <summary>
    /// Sends the password reset PIN to the user's mobile phone: the SMS body of the organization owner's
    /// password reset PIN template (the letter SendResetUserPasswordPincodeEmail sends), evaluated as
    /// SendUserVerificationPinCodeSms does; without a mobile phone nothing is sent.
    /// </summary>
    public void SendResetUserPasswordPincodeSms(OrganizationUser user, string pincode, string ip)
    {
        if (string.IsNullOrEmpty(user?.MobilePhone))
        {
            _taskManager.WriteWarning("The password reset PIN was not sent: the user has no mobile phone.");
            return;
        }

        var org = GetOrganization(user.ItemId);
        var owner = org == null ? null : _packageController.Value.GetPackageOwner(org.PackageId);
        if (owner == null)
            return;

        var template = _userController.Value.GetMailTemplate(owner.UserId, MailTemplates.USER_PASSWORD_RESET_PINCODE_LETTER);
        var letter = new UserPasswordResetPincodeLetter
        {
            PasswordResetPincode = pincode,
            Location = _serverController.Value.GetIPGelocationDataForMailTemplate(ip)
        };
        var table = letter.GetTemplateHashtable(_userController.Value, (IOrganizationController)this);
        var body = _packageController.Value.EvaluateTemplate(template.SmsBody, table);

        var message = SendSms(user.MobilePhone, body, user.Country);
        if (message.Status == MessageResource.StatusEnum.Failed || message.Status == MessageResource.StatusEnum.Undelivered)
            _taskManager.WriteWarning($"The password reset PIN SMS was not delivered. Status - {message.Status}. ErrorCode - {message.ErrorCode}.");
    }

    /// <summary>
    /// The organization's accounts that hold the tenant's Global Administrator role: the role found among the directory
    /// role templates by its display name (as MicrosoftOnlineServicesController finds it), its members matched to the
    /// accounts by Azure object id; none when the organization has no Microsoft Online service.
    /// </summary>
    public List<ExchangeAccount> GetOrganizationGlobalAdministratorUsers(int itemId)
    {
        var role = (_microsoftOnlineServicesController.Value.GetDirectoryRoleTemplates(itemId) ?? Array.Empty<DirectoryRole>())
            .FirstOrDefault(r => r.DisplayName == "Global Administrator");
        if (role == null || !Guid.TryParse(role.RoleTemplateId, out var roleTemplateId))
            return new List<ExchangeAccount>();

        var memberIds = (_microsoftOnlineServicesController.Value.GetAADRoleMembersById(itemId, roleTemplateId) ?? new List<MsolRoleMember>())
            .Where(m => !string.IsNullOrEmpty(m.ObjectId))
            .Select(m => m.ObjectId)
            .ToHashSet(StringComparer.OrdinalIgnoreCase);

        return GetAllOrganizationAccounts(itemId)
            .Where(a => !string.IsNullOrEmpty(a.AzureObjectId) && memberIds.Contains(a.AzureObjectId))
            .ToList();
    }
}
