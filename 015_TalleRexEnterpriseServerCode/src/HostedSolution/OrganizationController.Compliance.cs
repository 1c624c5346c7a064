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
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

/// <summary>
/// Deleted users, the password filter's change notices and the security compliance baseline policy states
/// (table SecurityComplianceBaselinePolicySettingState).
/// </summary>
public partial class OrganizationController
{
    /// <summary>The organization's deleted-user accounts.</summary>
    public List<OrganizationUser> GetOrganizationAllDeletedUsers(int itemId)
    {
        return ObjectUtils.CreateListFromDataReader<OrganizationUser>(_dataProvider.SearchExchangeAccountsByTypes(_securityContext.User.UserId, itemId,
            ToAccountTypesParameter(new[] { ExchangeAccountType.DeletedUser }), null, null, null));
    }

    /// <summary>
    /// The organization's directory reported a password change (password filter): the password goes on to the
    /// account's Microsoft 365 user when the organization syncs passwords; a failed change is queued for the
    /// password-change task when addToTaskOnFail.
    /// </summary>
    public void PasswordChangeNotify(string samAccountName, string password, bool addToTaskOnFail = false)
    {
        using (_taskManager.StartTask(OrganizationTaskSource, "PASSWORD_CHANGE_NOTIFY", samAccountName))
        {
            var account = ObjectUtils.FillObjectFromDataReader<ExchangeAccount>(_dataProvider.GetExchangeAccountByAccountNameWoId(samAccountName));
            if (account == null)
            {
                _taskManager.Write("Account not found");
                return;
            }

            if (!account.IsO365Account || GetOrganizationO365Settings(account.ItemId)?.SyncPasswords != true)
            {
                _taskManager.Write("Password sync is off for this account");
                return;
            }

            var result = _microsoftOnlineServicesController.Value.SetO365CustomerPassword(account.ItemId, account.UserPrincipalName, password, account.AzureObjectId, true);
            if (!result.IsSuccess && addToTaskOnFail)
            {
                _dataProvider.AddExchangeAccountsPasswordChangeRequest(account.ItemId, account.AccountId, password);
                _taskManager.WriteWarning("The password was not set in Microsoft 365; the change is queued");
            }
        }
    }

    public int AddSecurityComplianceBaselinePolicySettingState(SecurityComplianceBaselinePolicySettingState securityComplianceBaselinePolicySettingState)
    {
        using var db = _dbContextFactory.Value.Create();
        var entity = new SecurityComplianceBaselinePolicySettingStateEntity();
        CopyBaselinePolicySettingState(securityComplianceBaselinePolicySettingState, entity);
        db.SecurityComplianceBaselinePolicySettingState.Add(entity);
        db.SaveChanges();
        return entity.Id;
    }

    public void UpdateSecurityComplianceBaselinePolicySettingState(SecurityComplianceBaselinePolicySettingState securityComplianceBaselinePolicySettingState)
    {
        using var db = _dbContextFactory.Value.Create();
        var entity = db.SecurityComplianceBaselinePolicySettingState.FirstOrDefault(s => s.Id == securityComplianceBaselinePolicySettingState.Id);
        if (entity == null)
            return;

        CopyBaselinePolicySettingState(securityComplianceBaselinePolicySettingState, entity);
        db.SaveChanges();
    }

    public IEnumerable<SecurityComplianceBaselinePolicySettingState> GetSecurityComplianceBaselinePolicySettingsState(int itemId)
    {
        using var db = _dbContextFactory.Value.Create();
        return db.SecurityComplianceBaselinePolicySettingState.AsNoTracking().Where(s => s.ItemId == itemId).ToList()
            .Select(e => new SecurityComplianceBaselinePolicySettingState
            {
                Id = e.Id,
                ItemId = e.ItemId,
                SettingId = (SecurityComplianceBaselinePolicySetting)e.SettingId,
                IsMatch = e.IsMatch,
                IsAutoRemediation = e.IsAutoRemediation,
                LastResolveDate = e.LastResolveDate,
                UpdatedDate = e.UpdatedDate,
                CurrentValue = e.CurrentValue,
                ExpectedValue = e.ExpectedValue
            }).ToList();
    }

    private static void CopyBaselinePolicySettingState(SecurityComplianceBaselinePolicySettingState s, SecurityComplianceBaselinePolicySettingStateEntity e)
    {
        e.ItemId = s.ItemId;
        e.SettingId = (byte)s.SettingId;
        e.IsMatch = s.IsMatch;
        e.IsAutoRemediation = s.IsAutoRemediation;
        e.LastResolveDate = s.LastResolveDate;
        e.UpdatedDate = s.UpdatedDate;
        e.CurrentValue = s.CurrentValue;
        e.ExpectedValue = s.ExpectedValue;
    }
}
