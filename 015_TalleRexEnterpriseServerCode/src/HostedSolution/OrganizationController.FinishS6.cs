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

using PendingActiveUserRequestsEntity = TalleRex.EnterpriseServer.Code.Data.Entity.Entities.PendingActiveUserRequestsEntity;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

// IOrganizationController (session 15): approving or rejecting a pending active user request, and the account's state
// after a cancelled deletion.
public partial class OrganizationController
{
    /// <summary>
    /// Rejects the pending request (with its reason) or approves it: a create request creates the user (a new policy
    /// password) and writes its attributes, an update request writes the changed attributes, service level and device
    /// profile, a disable request disables the account of the request's user name. The row is then marked processed.
    /// </summary>
    // Rests on: the payloads AddCreateUserRequestAsync/AddUpdateUserRequestAsync store (the request data as JSON; a
    // disable request's data holds no fields, so its Username names the account), CreateUser, SetUserGeneralSettings,
    // SetUserServiceLevel and DisableOrganizationUserAccount. The country is left empty (CountryId has no lookup: Country
    // holds no id), and the activation date does not defer the approval (no task reads it).
    public async Task ProcessActiveUserRequest(int requestId, bool isApproved, string rejectionReason)
    {
        PendingActiveUserRequestsEntity row;
        using (var db = _dbContextFactory.Value.Create())
            row = db.PendingActiveUserRequests.FirstOrDefault(r => r.Id == requestId);
        if (row == null)
            throw new ItemNotFoundException("Active user request not found");
        if (row.Status != (int)ActiveUserRequestStatus.Pending)
            throw new InvalidOperationException("The active user request was processed already.");

        if (isApproved)
        {
            switch ((ActiveUserRequestType)row.Type)
            {
                case ActiveUserRequestType.CreateUser:
                    ApproveCreateUserRequest(JsonConvert.DeserializeObject<CreateActiveUserRequestData>(row.Payload));
                    break;
                case ActiveUserRequestType.UpdateUser:
                    ApproveUpdateUserRequest(JsonConvert.DeserializeObject<UpdateActiveUserRequestData>(row.Payload));
                    break;
                default:
                    await DisableOrganizationUserAccountExt(row.OrganizationId, GetAccountIdByUserPrincipalName(row.OrganizationId, row.Username) is var id && id > 0 ? id : throw new ItemNotFoundException("Account not found"),
                        new DisableUserOptions { DisableUser = true });
                    break;
            }
        }

        using (var db = _dbContextFactory.Value.Create())
        {
            var stored = db.PendingActiveUserRequests.First(r => r.Id == requestId);
            stored.Status = (int)(isApproved ? ActiveUserRequestStatus.Approved : ActiveUserRequestStatus.Rejected);
            stored.RejectionReason = isApproved ? null : rejectionReason;
            stored.ProcessedDate = DateTimeOffset.UtcNow;
            stored.ProcessedByUserId = _securityContext.User.UserId;
            await db.SaveChangesAsync();
        }
    }

    private void ApproveCreateUserRequest(CreateActiveUserRequestData data)
    {
        var itemId = data.OrganizationId;
        var password = NewPolicyPassword(GetOrganizationPasswordSettings(itemId));
        string accountName = null;
        var twoFactor = data.TwoFactorProvider == TwoFactorProvider.None || data.TwoFactorProvider == TwoFactorProvider.Undefined ? null : data.TwoFactorProvider.ToString();
        int accountId = CreateUser(itemId, data.DisplayName, data.AccountName, data.DomainName, password, null, true, false, null, ref accountName,
            data.IsO365User, twoFactor, data.DeviceProfileOverride, data.AlternateEmail);
        if (accountId < 0)
            throw new InvalidOperationException("The user was not created: " + accountId);

        var manager = data.ManagerAccountId.HasValue ? GetAccount(itemId, data.ManagerAccountId.Value) : null;
        int result = SetUserGeneralSettings(itemId, accountId, data.DisplayName, data.AlternateEmail, null, false, false, false, false,
            data.FirstName, data.Initials, data.LastName, data.Address, data.City, data.State, data.Zip, null, data.JobTitle, data.Company,
            data.Department, data.Office, manager?.AccountName, data.BusinessPhone, data.FaxPhone, data.HomePhone, data.MobilePhone,
            data.Extension1, data.DirectPhone, data.Extension2, data.Pager, data.WebPage, null, data.ExternalEmail, null, data.ServiceLevel,
            data.Vip, false, false, data.Location > 0 ? data.Location : null, twoFactor, false, data.DeviceProfileOverride, false, false, false,
            data.ExcludeFromMFACompliance, data.ExclusionReasonMFACompliance, null, false, false, false);
        if (result < 0)
            throw new InvalidOperationException("The new user's settings were not written: " + result);
    }

    private void ApproveUpdateUserRequest(UpdateActiveUserRequestData data)
    {
        var account = LoadOrgAndAccount(data.OrganizationId, data.AccountId, out var org) ?? throw new ItemNotFoundException("Account not found");
        var user = GetOrganizationProxy(org.ServiceId).GetUserGeneralSettings(account.AccountName, org.OrganizationId) ?? throw new ItemNotFoundException("Account not found");
        if (!string.IsNullOrEmpty(data.DisplayName))
            user.DisplayName = data.DisplayName;
        if (data.Initials != null)
            user.Initials = data.Initials;
        if (data.ExternalEmail != null)
            user.ExternalEmail = data.ExternalEmail;
        if (data.ManagerAccountId > 0 && GetAccount(data.OrganizationId, data.ManagerAccountId) is { } manager)
            user.Manager = new OrganizationUser { AccountName = manager.AccountName };
        WriteDirectoryUser(org, account.AccountName, user);

        if (data.LevelId > 0)
            SetUserServiceLevel(data.OrganizationId, data.AccountId, data.LevelId);
        var stored = _exchangeServerController.Value.GetAccount(data.OrganizationId, data.AccountId);
        if (stored != null)
        {
            if (!string.IsNullOrEmpty(data.DisplayName))
                stored.DisplayName = data.DisplayName;
            if (data.DeviceProfileOverride > 0)
                stored.DeviceProfileOverride = data.DeviceProfileOverride;
            _exchangeServerController.Value.UpdateAccount(stored);
        }
    }

    /// <summary>
    /// After a cancelled or failed background deletion: the stored account, where it still stands, is active again.
    /// </summary>
    // Rests on: SetDeletedUser changes nothing before the task runs, so what a partial deletion can leave behind is a
    // status other than Active (IExchangeServerController.UpdateAccountStatus); a deleted directory user cannot be recreated.
    public void RestoreUserStateAfterCancelDeleting(int itemId, int accountId)
    {
        var account = _exchangeServerController.Value.GetAccount(itemId, accountId);
        if (account == null)
        {
            _taskManager.WriteWarning("Account " + accountId + " no longer exists; nothing to restore.");
            return;
        }
        if (account.AccountStatus != ExchangeAccountStatus.Active)
            _exchangeServerController.Value.UpdateAccountStatus(account, ExchangeAccountStatus.Active);
    }
}
