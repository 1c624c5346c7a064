using System.Collections.Generic;
using System.Data;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.ExchangeServer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Scheduling.Models;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using Twilio.Rest.Api.V2010.Account;
using Organization = TalleRex.Providers.Base.HostedSolution.Organization;
using OrganizationUser = TalleRex.Providers.Base.HostedSolution.OrganizationUser;
using ExchangeAccount = TalleRex.Providers.Base.HostedSolution.ExchangeAccount;
using OrganizationDeletedUser = TalleRex.Providers.Base.HostedSolution.OrganizationDeletedUser;
using System.Linq;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using ItemNotFoundException = System.Management.Automation.ItemNotFoundException;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.OrganizationTasks;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

/// <summary>
/// Restoring a deleted user in the background (one-time schedules of SCHEDULE_TASK_RESTORE_USER, which
/// RestoreUserTask runs) from what its deletion recorded (ExchangeDeletedAccounts), and the user's country.
/// </summary>
public partial class OrganizationController
{
    /// <summary>
    /// Runs the restore steps in order (account record, directory login, groups and RDS, settings and OneDrive, the
    /// chosen licences), writes what each did to the task log, then drops the deleted-user record.
    /// </summary>
    public void RestoreUserTaskExecute(RestoreUserTaskExecuteDataModel data)
    {
        var steps = new Func<List<string>>[]
        {
            () => RestoreAccountRecord(data.ItemId, data.AccountId, data.RestoredBy),
            () => RestoreAdLogin(data.ItemId, data.AccountId, data.RestoredBy),
            () => RestoreGroupsRolesRdsAndFolderAccess(data.ItemId, data.AccountId, data.RestoredBy),
            () => RestoreSettingsFlagsAndOneDriveOwnership(data.ItemId, data.AccountId, data.RestoredBy),
            () => RestoreLicenses(data.ItemId, data.AccountId, data.RestoredBy, data.SelectedLicenseOfferIds, data.ConfirmBillableSeats)
        };
        foreach (var step in steps)
            foreach (var line in step())
                _taskManager.Write(line);
        RemoveDeletedUser(data.AccountId);
    }

    /// <summary>The account is of its type before the deletion again, active, with the e-mail aliases it had.</summary>
    public List<string> RestoreAccountRecord(int itemId, int accountId, int restoredBy)
    {
        var deleted = DeletedUserOrThrow(itemId, accountId);
        var messages = new List<string>();
        _dataProvider.SetExchangeAccountType(accountId, (int)deleted.OriginAT);
        messages.Add("The account is a " + deleted.OriginAT + " again.");

        var account = _exchangeServerController.Value.GetAccount(itemId, accountId);
        if (account != null && account.AccountStatus != ExchangeAccountStatus.Active)
            _exchangeServerController.Value.UpdateAccountStatus(account, ExchangeAccountStatus.Active);

        var present = (_exchangeServerController.Value.GetAccountEmailAddresses(itemId, accountId) ?? Array.Empty<TalleRex.EnterpriseServer.Base.ExchangeServer.ExchangeEmailAddress>())
            .Select(a => a.EmailAddress).ToHashSet(StringComparer.OrdinalIgnoreCase);
        var aliases = SplitDeletedList(deleted.EmailAliases).Where(present.Add).ToList();
        foreach (var alias in aliases)
            _dataProvider.AddExchangeAccountEmailAddress(accountId, alias);
        if (aliases.Count > 0)
            messages.Add("E-mail aliases restored: " + string.Join(", ", aliases) + ".");
        return messages;
    }

    /// <summary>The directory login: enabled where it still stands, else created again (same name and principal name) with a new policy password.</summary>
    public List<string> RestoreAdLogin(int itemId, int accountId, int restoredBy)
    {
        var deleted = DeletedUserOrThrow(itemId, accountId);
        var org = GetOrganization(itemId) ?? throw new ItemNotFoundException("Organization not found");
        var account = deleted.User;
        var proxy = GetOrganizationProxy(org.ServiceId);
        OrganizationUser directoryUser;
        try
        {
            directoryUser = proxy.GetUserGeneralSettings(account.AccountName, org.OrganizationId);
        }
        catch (Exception)
        {
            directoryUser = null;
        }

        if (directoryUser != null)
        {
            EnableUser(itemId, account.AccountName);
            return new List<string> { "The directory login " + account.AccountName + " is enabled." };
        }

        int created = proxy.CreateUser(org.OrganizationId, account.AccountName, account.DisplayName, account.UserPrincipalName,
            NewPolicyPassword(GetOrganizationPasswordSettings(itemId)), true);
        if (created < 0)
            throw new InvalidOperationException("The directory login " + account.AccountName + " was not created again: " + created);
        return new List<string> { "The directory login " + account.AccountName + " is created again with a new password: set the user's password." };
    }

    /// <summary>
    /// Back into the groups and distribution lists and the RDS collections it was in, and its own access to the cloud
    /// folders it had (folder:access, as the deletion recorded it). Roles are not recorded.
    /// </summary>
    public List<string> RestoreGroupsRolesRdsAndFolderAccess(int itemId, int accountId, int restoredBy)
    {
        var deleted = DeletedUserOrThrow(itemId, accountId);
        var messages = new List<string>();
        var groupIds = SplitDeletedList(deleted.GroupsAndDistributionLists).Select(int.Parse).ToList();
        if (groupIds.Count > 0)
        {
            var org = GetOrganization(itemId) ?? throw new ItemNotFoundException("Organization not found");
            var proxy = GetOrganizationProxy(org.ServiceId);
            foreach (var group in groupIds.Select(id => GetAccount(itemId, id)))
            {
                if (group == null)
                    continue;
                proxy.AddObjectToSecurityGroup(org.OrganizationId, deleted.User.AccountName, group.AccountName);
                messages.Add("Member of " + (group.DisplayName ?? group.AccountName) + " again.");
            }
        }

        foreach (var collectionId in SplitDeletedList(deleted.RDSCollectionIds).Select(int.Parse))
        {
            var collection = _remoteDesktopServicesController.Value.GetRdsCollection(collectionId);
            if (collection == null)
                continue;
            var result = _remoteDesktopServicesController.Value.GetRdsCollectionUsers(collectionId).Any(u => u.AccountId == accountId)
                ? _remoteDesktopServicesController.Value.SetUsersToRdsCollection(collection.ItemId, collectionId)
                : _remoteDesktopServicesController.Value.AddNewRdsCollectionUsers(GetOrganization(itemId)?.PackageId ?? 0, collectionId, new List<OrganizationUser> { deleted.User });
            messages.Add((result?.IsSuccess == false ? "Not back in" : "Back in") + " the RDS collection " + (collection.DisplayName ?? collection.Name) + ".");
        }

        foreach (var access in SplitDeletedList(deleted.AccessToCloudFolder))
        {
            var folder = access.Substring(0, Math.Max(access.LastIndexOf(':'), 0));
            var permissions = _cynedexCloudFoldersController.Value.GetFolderPermissions(itemId, folder);
            var result = permissions == null ? null : _cynedexCloudFoldersController.Value.SetFolderPermission(itemId, folder, permissions.Permissions.Append(new ESPermission
                { Account = deleted.User.AccountName, Access = access.Substring(folder.Length + 1), UserAccointId = accountId }).ToArray());
            messages.Add((result?.IsSuccess == true ? "Access to the cloud folder " : "Access not restored to the cloud folder ") + folder + ".");
        }
        return messages;
    }

    /// <summary>The service level and e-mail signature it had, and its OneDrive back from the owner the deletion handed it to.</summary>
    public List<string> RestoreSettingsFlagsAndOneDriveOwnership(int itemId, int accountId, int restoredBy)
    {
        var deleted = DeletedUserOrThrow(itemId, accountId);
        var messages = new List<string>();
        if (deleted.ServiceLevelId > 0 && SetUserServiceLevel(itemId, accountId, deleted.ServiceLevelId.Value) >= 0)
            messages.Add("Service level " + deleted.ServiceLevelId + " restored.");
        if (deleted.EmailSignatureId > 0)
        {
            SetExchangeAccountEmailSignature(accountId, deleted.EmailSignatureId);
            messages.Add("E-mail signature " + deleted.EmailSignatureId + " restored.");
        }
        if (deleted.IsOneDriveExists == true && !string.IsNullOrEmpty(deleted.OneDriveNewOwner) && !string.IsNullOrEmpty(deleted.User.UserPrincipalName))
        {
            _microsoftOnlineServicesController.Value.SetOneDriveNewOwner(itemId, deleted.User.UserPrincipalName, deleted.User.UserPrincipalName);
            _microsoftOnlineServicesController.Value.RemoveOneDriveOwner(itemId, deleted.User.UserPrincipalName, deleted.OneDriveNewOwner);
            messages.Add("The OneDrive is owned by " + deleted.User.UserPrincipalName + " again (not " + deleted.OneDriveNewOwner + ").");
        }
        return messages;
    }

    /// <summary>The licence offers the user held, each with the seats its organization has left (its quota: allocated less used, -1 unlimited).</summary>
    public List<LicenseRestoreMatch> MatchLicensesForRestore(int itemId, int accountId)
    {
        var deleted = DeletedUserOrThrow(itemId, accountId);
        return SplitDeletedList(deleted.KindOfLicenses).Distinct(StringComparer.OrdinalIgnoreCase).Select(offerId =>
        {
            var quota = _microsoftOnlineServicesController.Value.GetOfferQuota(itemId, offerId);
            return new LicenseRestoreMatch
            {
                OfferId = offerId,
                DisplayName = _microsoftOnlineServicesController.Value.GetO365Offer(offerId)?.DisplayName ?? offerId,
                FreeSeats = quota == null ? 0 : quota.QuotaAllocatedValue == -1 ? -1 : quota.QuotaAllocatedValue - quota.QuotaUsedValue
            };
        }).ToList();
    }

    /// <summary>
    /// Assigns the chosen offers among those the user held; one with no seat left is assigned only when the billable
    /// seats are confirmed.
    /// </summary>
    public List<string> RestoreLicenses(int itemId, int accountId, int restoredBy, string[] selectedOfferIds, bool confirmBillableSeats)
    {
        var selected = (selectedOfferIds ?? Array.Empty<string>()).ToHashSet(StringComparer.OrdinalIgnoreCase);
        var messages = new List<string>();
        var offers = new List<LicenseRestoreMatch>();
        foreach (var match in MatchLicensesForRestore(itemId, accountId).Where(m => selected.Contains(m.OfferId)))
        {
            if (match.RequiresBillableSeat && !confirmBillableSeats)
                messages.Add(match.DisplayName + " is not restored: it needs a new billable seat, which was not confirmed.");
            else
                offers.Add(match);
        }
        if (offers.Count == 0)
            return messages;

        var licenses = _microsoftOnlineServicesController.Value.GetUserO365Licenses(itemId, accountId, false) ?? new List<Providers.Base.MicrosoftOnlineServices.Office365.O365UserLicense>();
        var held = licenses.Select(l => l.OfferId).ToHashSet(StringComparer.OrdinalIgnoreCase);
        licenses.AddRange(offers.Where(o => held.Add(o.OfferId))
            .Select(o => new Providers.Base.MicrosoftOnlineServices.Office365.O365UserLicense { ItemId = itemId, AccountId = accountId, OfferId = o.OfferId, Name = o.DisplayName }));
        var result = _microsoftOnlineServicesController.Value.UpdateUserO365Licenses(itemId, accountId, licenses);
        messages.Add(result?.IsSuccess == false
            ? "Licences not restored: " + string.Join("; ", result.ErrorCodes ?? new List<string>())
            : "Licences restored: " + string.Join(", ", offers.Select(o => o.DisplayName)) + ".");
        return messages;
    }

    private OrganizationDeletedUser DeletedUserOrThrow(int itemId, int accountId)
        => GetOrganizationDeletedUser(itemId, accountId) ?? throw new ItemNotFoundException("Deleted user not found");

    private static IEnumerable<string> SplitDeletedList(string value)
        => (value ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

    /// <summary>
    /// Schedules the account's restore: a one-time RestoreUserTask schedule in the organization's space whose
    /// parameters are the ones RestoreUserTask reads back (offer ids comma-joined, as it splits them). Returns the
    /// schedule id, -1 when the organization or the deleted-user record is not found. RestoredBy defaults to the
    /// signed-in user, as SetDeletedUser's DeletedBy does.
    /// </summary>
    public int SetRestoredUser(RestoreUserTaskExecuteDataModel data)
    {
        var org = GetOrganization(data.ItemId);
        if (org == null)
            return -1;

        var deletedUser = GetOrganizationDeletedUser(data.ItemId, data.AccountId);
        if (deletedUser == null)
            return -1;

        var restoredBy = data.RestoredBy != 0 ? data.RestoredBy : _securityContext.User.UserId;
        var parameters = new[]
        {
            ScheduleParameter(RestoreUserTask.ItemIdParam, data.ItemId),
            ScheduleParameter(RestoreUserTask.AccountIdParam, data.AccountId),
            ScheduleParameter(RestoreUserTask.RestoredByIdParam, restoredBy),
            ScheduleParameter(RestoreUserTask.SelectedLicenseOfferIdsParam, string.Join(",", data.SelectedLicenseOfferIds ?? Array.Empty<string>())),
            ScheduleParameter(RestoreUserTask.ConfirmBillableSeatsParam, data.ConfirmBillableSeats),
            ScheduleParameter(RestoreUserTask.RestoredAccountLinkParam, data.RestoredAccountLink)
        };

        var user = deletedUser.User;
        var name = $"Restore user {user?.DisplayName ?? user?.AccountName ?? data.AccountId.ToString(global::System.Globalization.CultureInfo.InvariantCulture)}";
        return _schedulerController.Value.CreateOneTimeTask(org.PackageId, RestoreUserTask.TaskId, name, parameters);
    }

    /// <summary>
    /// The running RestoreUserTask of the account (task id SCHEDULE_TASK_RESTORE_USER, the account in its ACCOUNT_ID
    /// parameter); null when none runs. The twin of GetDeletedOrArchivedUserTask.
    /// </summary>
    public BackgroundTask GetRestoreUserTask(int accountId)
    {
        return RunningOrganizationUserTask(RestoreUserTask.TaskId, accountId);
    }

    /// <summary>
    /// Sets only the user's country in the directory: the agent's SetUserGeneralSettings (no country-only call exists) is
    /// called with the directory's current values and the new country; the empty password leaves the password unchanged (as
    /// RemoteAdController's directory sync relies on). The address-book flag is not modelled on OrganizationUser, so false is
    /// passed, as the panel's own syncs (MicrosoftOnlineServicesController, RemoteAdController) do. Microsoft 365 is not
    /// updated. Returns -1 when the organization or the account is not found.
    /// </summary>
    public int SetUserCountry(int itemId, int accountId, string country)
    {
        var org = GetOrganization(itemId);
        var account = org == null ? null : GetAccount(itemId, accountId);
        if (account == null)
            return -1;

        var user = GetOrganizationProxy(org.ServiceId).GetUserGeneralSettings(account.AccountName, org.OrganizationId);
        if (user == null)
            return -1;

        user.Country = country;
        WriteDirectoryUser(org, account.AccountName, user);
        return 0;
    }

    /// <summary>
    /// Stores the account's panel fields (name, addresses, plans, status, flags) from the given model: the same write
    /// as IExchangeServerController.UpdateAccount (IDataProvider.UpdateExchangeAccount), whose caller
    /// CreateOrganizationUserTask passes the account it read with GetAccount after setting its status.
    /// </summary>
    public void UpdateAccount(ExchangeAccount account)
    {
        _exchangeServerController.Value.UpdateAccount(account);
    }

    /// <summary>
    /// The user's general settings as GetUserGeneralSettings reads them, but a missing organization or account is an
    /// error (ItemNotFoundException "Account not found", as GetUserGeneralSettingsWithExtraDataOrThrow) instead of null.
    /// </summary>
    public OrganizationUser GetUserGeneralSettingsWithErrors(int itemId, int accountId)
    {
        return GetUserGeneralSettings(itemId, accountId) ?? throw new ItemNotFoundException("Account not found");
    }
    /// <summary>
    /// Sets the manager of each account in the directory (the attribute the agent's SetUserGeneralSettings takes as
    /// managerAccountName), keeping the directory's other values as SetUserCountry does. Returns -1 when the
    /// organization or the manager is not found, or when any of the accounts could not be found/read (the others are
    /// still set); 0 otherwise (the batch's one result gives no per-account codes).
    /// </summary>
    public Task<int> SetUsersManager(int itemId, int[] accountIds, int managerAccountId)
    {
        var org = GetOrganization(itemId);
        var manager = org == null ? null : GetAccount(itemId, managerAccountId);
        if (manager == null)
            return Task.FromResult(-1);

        var proxy = GetOrganizationProxy(org.ServiceId);
        var result = 0;
        foreach (var accountId in accountIds ?? Array.Empty<int>())
        {
            var account = GetAccount(itemId, accountId);
            var user = account == null ? null : proxy.GetUserGeneralSettings(account.AccountName, org.OrganizationId);
            if (user == null)
            {
                result = -1;
                continue;
            }

            user.Manager = new OrganizationUser { AccountName = manager.AccountName };
            WriteDirectoryUser(org, account.AccountName, user);
        }

        return Task.FromResult(result);
    }

    /// <summary>
    /// Writes a directory user's attributes back through the agent's SetUserGeneralSettings; the empty password leaves
    /// the password unchanged (as RemoteAdController's directory sync relies on) and the address-book flag, which
    /// OrganizationUser does not model, is passed false as the panel's own syncs pass it.
    /// </summary>
    private void WriteDirectoryUser(Organization org, string accountName, OrganizationUser user)
    {
        GetOrganizationProxy(org.ServiceId).SetUserGeneralSettings(org.OrganizationId, accountName, user.DisplayName,
            string.Empty, false, user.Disabled, user.Locked, user.FirstName, user.Initials, user.LastName, user.Address,
            user.City, user.State, user.Zip, user.Country, user.JobTitle, user.Company, user.Department, user.Office,
            user.Manager?.AccountName ?? string.Empty, user.BusinessPhone, user.Fax, user.HomePhone, user.MobilePhone,
            user.Pager, user.WebPage, user.Notes, user.ExternalEmail, user.UserMustChangePassword,
            user.PasswordNeverExpires);
    }
    /// <summary>
    /// Stores whether the customer disabled the account (ExchangeAccounts.DisabledByCustomer, procedure
    /// UpdateExchangeAccountDisabledByCustomer) from the account's Disabled flag.
    /// </summary>
    public void UpdateAccountDisabledByCustomer(ExchangeAccount account)
    {
        _dataProvider.UpdateExchangeAccountDisabledByCustomer(account.AccountId, account.Disabled);
    }
    /// <summary>
    /// The general settings with the Azure Key Vault parameters included or not: the three-argument overload without
    /// licence overrides.
    /// </summary>
    public OrganizationGeneralSettings GetOrganizationGeneralSettings(int itemId, bool includeAzureKeyVaultParameters)
    {
        return GetOrganizationGeneralSettings(itemId, includeAzureKeyVaultParameters, false);
    }

    /// <summary>
    /// The organization's stored general settings (the one-argument read). The one settings XML holds every field (the
    /// secrets GoogleController/ManageEngineSdpController read with includeAzureKeyVaultParameters = true included), so
    /// there is no separate Key Vault part to add or leave out; OrganizationGeneralSettings has no licence-override field
    /// and no store holds overrides, so withLicensesOverride applies none.
    /// </summary>
    public OrganizationGeneralSettings GetOrganizationGeneralSettings(int itemId, bool includeAzureKeyVaultParameters = false, bool withLicensesOverride = false)
    {
        return GetOrganizationGeneralSettings(itemId);
    }
}
