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

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

// IOrganizationController (session 15): creating, deleting, moving and writing back organization users.
public partial class OrganizationController
{
    /// <summary>
    /// Creates the user in the organization's directory and as a panel account (name@domain as e-mail address and
    /// user principal name); returns the account id or the negative code of a failed check.
    /// </summary>
    // Rests on: the agent's CreateUser(organizationId, loginName, displayName, upn, password, enabled), BuildAccountNameEx,
    // IDataProvider.AddExchangeAccount / UpdateExchangeAccountUserPrincipalName / UpdateMosExchangeAccountSettings, and
    // SendSummaryLetter for sendNotification (the portal's welcome-letter address is "to"). importInfo is not read (no
    // caller shows its use).
    public int CreateUser(int itemId, string displayName, string name, string domain, string password, string subscriberNumber, bool enabled, bool sendNotification, string to, ref string accountName, bool isO365Account, string twoFactorProvider, int? deviceProfileOverride, string alternateEmailAddress = null, ImportInfo importInfo = null, bool withLog = true, bool skipEmailExistsCheck = false)
    {
        int check = CheckOrganizationDomainChange(itemId, out var org);
        if (check < 0)
            return check;
        string upn = name + "@" + domain;
        if (!skipEmailExistsCheck && _dataProvider.ExchangeAccountEmailAddressExists(upn))
            return BusinessErrorCodes.ERROR_USER_ALREADY_EXISTS;

        using (withLog ? _taskManager.StartTask(OrganizationTaskSource, "CREATE_USER", displayName, itemId) : null)
        {
            try
            {
                accountName = BuildAccountNameEx(org, name);
                int created = GetOrganizationProxy(org.ServiceId).CreateUser(org.OrganizationId, accountName, displayName, upn, password, enabled);
                if (created < 0)
                    return created;

                int accountId = _dataProvider.AddExchangeAccount(itemId, (int)ExchangeAccountType.User, accountName, displayName, upn,
                    alternateEmailAddress, false, string.Empty, accountName, 0, subscriberNumber, twoFactorProvider, null, deviceProfileOverride);
                _dataProvider.UpdateExchangeAccountUserPrincipalName(accountId, upn);
                if (isO365Account)
                    _dataProvider.UpdateMosExchangeAccountSettings(itemId, accountId, true);
                if (sendNotification && !string.IsNullOrEmpty(to))
                    SendSummaryLetter(itemId, accountId, false, to, null);
                return accountId;
            }
            catch (Exception ex)
            {
                if (withLog)
                    throw _taskManager.WriteError(ex);
                throw;
            }
        }
    }

    // Rests on: no caller, no web-service setting name and no agent call for a site's directory user exist.
    public string CreateUserForWebsite(WebSite site, StringDictionary webSettings)
        => throw new NotSupportedException("A directory user for a web site cannot be created: no setting or agent call names it.");

    // Rests on: as CreateUserForWebsite, for an FTP account.
    public void CreateUserForFtp(FtpAccount ftpAccount, StringDictionary ftpSettings)
        => throw new NotSupportedException("A directory user for an FTP account cannot be created: no setting or agent call names it.");

    /// <summary>
    /// Deletes the user from the organization's directory and its panel account (the mailbox first, where it has one).
    /// </summary>
    // Rests on: IExchangeServerController.DeleteMailbox, the agent's DeleteUser, IDataProvider.DeleteExchangeAccount.
    // The Microsoft 365 user is left in place whatever leaveUserInO365 says (no Microsoft Online call deletes one), and
    // deleteFromRemoteAd has no remote-AD delete call to reach.
    public int DeleteUser(int itemId, int accountId, bool leaveUserInO365, bool deleteFromRemoteAd)
    {
        int check = CheckOrganizationDomainChange(itemId, out var org);
        if (check < 0)
            return check;
        var account = GetAccount(itemId, accountId);
        if (account == null)
            return BusinessErrorCodes.ERROR_USER_NOT_FOUND;

        using (_taskManager.StartTask(OrganizationTaskSource, "DELETE_USER", account.DisplayName, itemId))
        {
            try
            {
                if (account.AccountType != ExchangeAccountType.User && PackageHasGroup(org.PackageId, ResourceGroups.Exchange))
                {
                    int mailboxResult = _exchangeServerController.Value.DeleteMailbox(itemId, accountId);
                    if (mailboxResult < 0)
                        return mailboxResult;
                }
                GetOrganizationProxy(org.ServiceId).DeleteUser(account.AccountName, org.OrganizationId);
                _dataProvider.DeleteExchangeAccount(itemId, accountId);
                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>Records the deleted user (AddOrganizationDeletedUser); with archivingRequired the record is marked so.</summary>
    // Rests on: the two procedures; no caller hands the archive's storage path, folder, file or expiry, so they stay empty
    // and the expiry open (DateTime.MaxValue) until the archive is written.
    public int AddDeletedUser(OrganizationDeletedUser deletedUser, bool archivingRequired, int? deletedById = null)
    {
        var deletedOn = deletedUser.DeletedOn == default ? DateTime.Now : deletedUser.DeletedOn;
        int id = _dataProvider.AddOrganizationDeletedUser(deletedUser.AccountId, (int)deletedUser.OriginAT, deletedOn, deletedById ?? _securityContext.User.UserId);
        if (archivingRequired)
            _dataProvider.UpdateOrganizationDeletedUser(deletedUser.AccountId, (int)deletedUser.OriginAT, string.Empty, string.Empty, string.Empty, DateTime.MaxValue, true);
        return id;
    }

    /// <summary>
    /// Moves the account to another organization: a new directory user there (name@domain), the old one deleted, and the
    /// stored account moved (MoveExchangeAccountAnotherOrganization) with its new name and user principal name.
    /// </summary>
    // Rests on: the agent's CreateUser/DeleteUser, IDataProvider.MoveExchangeAccountAnotherOrganization and
    // UpdateExchangeAccountUserPrincipalName; the new account name is the one given (BuildAccountNameEx when taken).
    public int MoveUserAnotherOrganization(int oldItemId, int destinationItemID, int accountId, string displayName, string accountName, string domainName, string password)
    {
        int check = CheckOrganizationDomainChange(oldItemId, out var oldOrg);
        if (check < 0)
            return check;
        check = CheckOrganizationDomainChange(destinationItemID, out var newOrg);
        if (check < 0)
            return check;
        var account = GetAccount(oldItemId, accountId);
        if (account == null)
            return BusinessErrorCodes.ERROR_USER_NOT_FOUND;

        using (_taskManager.StartTask(OrganizationTaskSource, "MOVE_USER", displayName, destinationItemID))
        {
            try
            {
                string upn = accountName + "@" + domainName;
                string newAccountName = BuildAccountNameEx(newOrg, accountName, account.AccountName);
                int created = GetOrganizationProxy(newOrg.ServiceId).CreateUser(newOrg.OrganizationId, newAccountName, displayName, upn, password, !account.Disabled);
                if (created < 0)
                    return created;
                GetOrganizationProxy(oldOrg.ServiceId).DeleteUser(account.AccountName, oldOrg.OrganizationId);
                _dataProvider.MoveExchangeAccountAnotherOrganization(destinationItemID, accountId);
                _dataProvider.UpdateExchangeAccountUserPrincipalName(accountId, upn);
                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>The auto-renewed password of the account with that user principal name, set as SetUserPassword does.</summary>
    public void SetUserPasswordAutorenewed(int itemId, string upn, string password)
    {
        int accountId = GetAccountIdByUserPrincipalName(itemId, upn);
        if (accountId <= 0)
            throw new ItemNotFoundException("Account not found");
        SetUserPassword(itemId, accountId, password);
    }

    /// <summary>
    /// Writes the user's directory attributes through the agent and the panel's own fields (name, level, VIP, flags,
    /// location, sign-in options) to the stored account.
    /// </summary>
    // Rests on: the agent's SetUserGeneralSettings (the fields it takes), IExchangeServerController.GetAccount/UpdateAccount
    // for the ExchangeAccount fields of the same names. extension1/directPhone/extension2 and the MFA compliance,
    // enforcement, legacy-authentication and oversized-mailbox flags have no directory attribute or column to reach.
    public int SetUserGeneralSettings(int itemId, int accountId, string displayName, string alternateEmailAddress, string password, bool hideAddressBook, bool disabled, bool locked, bool excludedFromIUReport, string firstName, string initials, string lastName, string address, string city, string state, string zip, string country, string jobTitle, string company, string department, string office, string managerAccountName, string businessPhone, string fax, string homePhone, string mobilePhone, string extension1, string directPhone, string extension2, string pager, string webPage, string notes, string externalEmail, string subscriberNumber, int levelId, bool isVIP, bool userMustChangePassword, bool passwordNeverExpires, int? locationId, string twoFactorProvider, bool excludeFromMailchimpSync, int? deviceProfileOverride, bool autoRenewPassword, bool savePasswordToVault, bool excludeFromUsersWithoutManagerReport, bool excludeFromMFACompliance, string exclusionReasonMFACompliance, int? exclusionReasonMFAComplianceUpdatedBy, bool excludeFromMFAEnforcement, bool excludeFromBlockLegacyAuthentication, bool ignoreOversizedMailboxCondition)
    {
        int check = CheckOrganizationDomainChange(itemId, out var org);
        if (check < 0)
            return check;
        var account = _exchangeServerController.Value.GetAccount(itemId, accountId);
        if (account == null)
            return BusinessErrorCodes.ERROR_USER_NOT_FOUND;

        using (_taskManager.StartTask(OrganizationTaskSource, "UPDATE_USER_GENERAL", account.DisplayName, itemId))
        {
            try
            {
                GetOrganizationProxy(org.ServiceId).SetUserGeneralSettings(org.OrganizationId, account.AccountName, displayName,
                    password ?? string.Empty, hideAddressBook, disabled, locked, firstName, initials, lastName, address, city, state,
                    zip, country, jobTitle, company, department, office, managerAccountName ?? string.Empty, businessPhone, fax,
                    homePhone, mobilePhone, pager, webPage, notes, externalEmail, userMustChangePassword, passwordNeverExpires);

                account.DisplayName = displayName;
                account.AlternateEmailAddress = alternateEmailAddress;
                account.Disabled = disabled;
                account.Locked = locked;
                account.ExcludedFromIUReport = excludedFromIUReport;
                account.FirstName = firstName;
                account.LastName = lastName;
                account.Country = country;
                account.Notes = notes;
                account.SubscriberNumber = subscriberNumber;
                account.LevelId = levelId;
                account.IsVIP = isVIP;
                if (locationId.HasValue)
                    account.OrganizationLocationId = locationId.Value;
                account.TwoFactorProvider = twoFactorProvider;
                account.ExcludeFromMailchimpSync = excludeFromMailchimpSync;
                account.DeviceProfileOverride = deviceProfileOverride;
                account.AutoRenewPassword = autoRenewPassword;
                account.SavePasswordToVault = savePasswordToVault;
                account.ExcludeFromUsersWithoutManagerReport = excludeFromUsersWithoutManagerReport;
                _exchangeServerController.Value.UpdateAccount(account);
                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>SetUserGeneralSettings with the account's stored location, sign-in options and exclusions kept.</summary>
    public int SetUserGeneralSettingsSimple(int itemId, int accountId, string displayName, string alternateEmailAddress, string password, bool hideAddressBook, bool disabled, bool locked, bool excludedFromIuReport, string firstName, string initials, string lastName, string address, string city, string state, string zip, string country, string jobTitle, string company, string department, string office, string managerAccountName, string businessPhone, string fax, string homePhone, string mobilePhone, string extension1, string directPhone, string extension2, string pager, string webPage, string notes, string externalEmail, string subscriberNumber, int levelId, bool isVip, bool userMustChangePassword, bool passwordNeverExpires)
    {
        var stored = _exchangeServerController.Value.GetAccount(itemId, accountId);
        if (stored == null)
            return BusinessErrorCodes.ERROR_USER_NOT_FOUND;
        return SetUserGeneralSettings(itemId, accountId, displayName, alternateEmailAddress, password, hideAddressBook, disabled, locked,
            excludedFromIuReport, firstName, initials, lastName, address, city, state, zip, country, jobTitle, company, department, office,
            managerAccountName, businessPhone, fax, homePhone, mobilePhone, extension1, directPhone, extension2, pager, webPage, notes,
            externalEmail, subscriberNumber, levelId, isVip, userMustChangePassword, passwordNeverExpires, null, stored.TwoFactorProvider,
            stored.ExcludeFromMailchimpSync, stored.DeviceProfileOverride, stored.AutoRenewPassword,
            stored.SavePasswordToVault ?? false, stored.ExcludeFromUsersWithoutManagerReport, false, null, null, false, false, false);
    }

    /// <summary>
    /// Writes the user's Entra ID (Azure) attributes through the agent; in test mode nothing is written and the result
    /// says what would be.
    /// </summary>
    // Rests on: the agent's SetUserAzureAttributesSettings (its fields; extension has no attribute there).
    public int SetUserAzureSettings(int itemId, int accountId, string displayName, string firstName, string lastName, string address, string city, string state, string zip, string country, string jobTitle, string department, string office, string managerAccountName, string businessPhone, string extension, string fax, string mobilePhone, bool isTestMode, out ResultObject result)
    {
        result = new ResultObject { IsSuccess = true };
        var account = LoadOrgAndAccount(itemId, accountId, out var org);
        if (account == null)
        {
            result.AddError("Account not found");
            result.IsSuccess = false;
            return BusinessErrorCodes.ERROR_USER_NOT_FOUND;
        }
        if (isTestMode)
        {
            result.InfoMessages.Add("Test mode: the Azure attributes of " + account.AccountName + " are not written.");
            return 0;
        }
        var written = GetOrganizationProxy(org.ServiceId).SetUserAzureAttributesSettings(org.OrganizationId, account.AccountName, displayName,
            firstName, lastName, address, city, state, zip, country, jobTitle, department, office, managerAccountName, businessPhone,
            fax, mobilePhone);
        if (written != null)
        {
            result.IsSuccess = written.IsSuccess;
            result.ErrorCodes.AddRange(written.ErrorCodes ?? new List<string>());
            result.InfoMessages.AddRange(written.InfoMessages ?? new List<string>());
        }
        return result.IsSuccess ? 0 : -1;
    }

    /// <summary>The user's external e-mail attribute, written as SetUserCountry writes the country.</summary>
    public int SetUserExternalEmail(int itemId, int accountId, string externalEmail)
    {
        var account = LoadOrgAndAccount(itemId, accountId, out var org);
        if (account == null)
            return -1;
        var user = GetOrganizationProxy(org.ServiceId).GetUserGeneralSettings(account.AccountName, org.OrganizationId);
        if (user == null)
            return -1;
        user.ExternalEmail = externalEmail;
        WriteDirectoryUser(org, account.AccountName, user);
        return 0;
    }

    /// <summary>Every user of the organization whose office is oldOffice gets office (a renamed office).</summary>
    // Rests on: SetUserCountry's directory write, per user.
    public void SetUsersOffice(int itemId, string office, string oldOffice)
    {
        var org = GetOrganization(itemId);
        if (org == null)
            return;
        var proxy = GetOrganizationProxy(org.ServiceId);
        var names = ReadOrganizationUsers<OrganizationUser>(itemId, null, -1).Select(u => u.AccountName).Where(n => !string.IsNullOrEmpty(n)).ToArray();
        foreach (var user in proxy.GetUsersGeneralSettings(names, org.OrganizationId) ?? Array.Empty<OrganizationUser>())
        {
            if (user == null || !string.Equals(user.Office ?? string.Empty, oldOffice ?? string.Empty, StringComparison.OrdinalIgnoreCase))
                continue;
            user.Office = office;
            WriteDirectoryUser(org, user.AccountName, user);
        }
    }

    /// <summary>
    /// When the location asks for it (UpdateAddressOfAllAssociatedLocationUsers), its users get the location's name as
    /// their office (where it was the old location's name or empty) and its manager where the location names one.
    /// </summary>
    // Rests on: the fields OrganizationLocation carries (no address fields) and SetUserCountry's directory write.
    public void UpdateActiveUsersOrgLocationInfo(int itemId, OrganizationLocation location, OrganizationLocation oldLocation, string taskName = null)
    {
        if (location == null || !location.UpdateAddressOfAllAssociatedLocationUsers)
            return;
        var org = GetOrganization(itemId);
        if (org == null)
            return;
        var manager = location.ManagerAccountId > 0 && !location.ExcludeFromManagerRequirement ? GetAccount(itemId, location.ManagerAccountId) : null;
        var proxy = GetOrganizationProxy(org.ServiceId);
        var users = ReadOrganizationUsers<OrganizationUser>(itemId, null, location.Id).Where(u => !u.Disabled && !string.IsNullOrEmpty(u.AccountName)).ToArray();
        using (taskName == null ? null : _taskManager.StartTask(OrganizationTaskSource, taskName, location.LocationName, itemId))
        {
            foreach (var user in proxy.GetUsersGeneralSettings(users.Select(u => u.AccountName).ToArray(), org.OrganizationId) ?? Array.Empty<OrganizationUser>())
            {
                if (user == null)
                    continue;
                if (string.IsNullOrEmpty(user.Office) || string.Equals(user.Office, oldLocation?.LocationName, StringComparison.OrdinalIgnoreCase))
                    user.Office = location.LocationName;
                if (manager != null && manager.AccountName != user.AccountName)
                    user.Manager = new OrganizationUser { AccountName = manager.AccountName };
                WriteDirectoryUser(org, user.AccountName, user);
            }
        }
    }

    /// <summary>Disables the account with that user principal name with the options' default (disable only).</summary>
    public void DisableOrganizationUserAccount(int orgItemId, string userPrincipalName)
    {
        int accountId = GetAccountIdByUserPrincipalName(orgItemId, userPrincipalName);
        if (accountId <= 0)
            throw new ItemNotFoundException("Account not found");
        DisableOrganizationUserAccountExt(orgItemId, accountId, new DisableUserOptions { DisableUser = true }).GetAwaiter().GetResult();
    }

    public Task DisableOrganizationUserAccountForCaller(int orgItemId, int accountId, DisableUserOptions options)
    {
        return DisableOrganizationUserAccountExt(orgItemId, accountId, options);
    }

    /// <summary>
    /// Carries out the disable options for the account (ImplementAllDisableUserOptions); the errors collected are thrown
    /// together at the end.
    /// </summary>
    // Rests on: ImplementAllDisableUserOptions; fireActivationNotifications has no notification member to reach.
    public async Task DisableOrganizationUserAccountExt(int orgItemId, int accountId, DisableUserOptions options, bool fireActivationNotifications = true)
    {
        var account = GetAccount(orgItemId, accountId) ?? throw new ItemNotFoundException("Account not found");
        var errors = new List<BusinessError>();
        await ImplementAllDisableUserOptions(orgItemId, accountId, options ?? new DisableUserOptions { DisableUser = true }, errors, account);
        if (errors.Count > 0)
            throw new InvalidOperationException(string.Join("; ", errors.Select(e => e.Code + ": " + e.Message)));
    }

    /// <summary>
    /// The disable options one by one, each failure added to errors: disable (directory and stored flag), new password,
    /// removal from all groups, sign-in sessions; the options no agent or Microsoft Online call serves are reported.
    /// </summary>
    // Rests on: the agent's DisableUser, SetUserPassword, RemoveFromAllGroups and RevokeAllUserSessions (which refuses);
    // mobile devices, mailbox rules, the address-list flag, OneDrive sharing and licences have no call to reach.
    public Task ImplementAllDisableUserOptions(int orgItemId, int accountId, DisableUserOptions options, List<BusinessError> errors, OrganizationUser account)
    {
        var org = GetOrganization(orgItemId);
        if (org == null || account == null)
        {
            errors.Add(new BusinessError { Code = "NotFound", Message = "Organization or account not found" });
            return Task.CompletedTask;
        }
        void Run(string code, Action action)
        {
            try { action(); }
            catch (Exception ex) { errors.Add(new BusinessError { Code = code, Message = ex.Message }); }
        }
        if (options.DisableUser)
        {
            Run("DisableUser", () =>
            {
                GetOrganizationProxy(org.ServiceId).DisableUser(account.AccountName, org.OrganizationId);
                var stored = _exchangeServerController.Value.GetAccount(orgItemId, accountId);
                if (stored != null)
                {
                    stored.Disabled = true;
                    _exchangeServerController.Value.UpdateAccount(stored);
                }
            });
        }
        if (options.ResetPassword == true)
            Run("ResetPassword", () => SetUserPassword(orgItemId, accountId, string.IsNullOrEmpty(options.Password) ? NewPolicyPassword(GetOrganizationPasswordSettings(orgItemId)) : options.Password));
        if (options.RemoveFromAllGroups == true)
            Run("RemoveFromAllGroups", () => RemoveFromAllGroups(orgItemId, accountId));
        if (options.RevokeAllSessions == true)
            Run("RevokeAllSessions", () => RevokeAllUserSessions(orgItemId, accountId));
        foreach (var (requested, code) in new[]
        {
            (options.RemoveAllMobileDevices, "RemoveAllMobileDevices"), (options.RemoveAllRules, "RemoveAllRules"),
            (options.HideFromGlobalAddressList, "HideFromGlobalAddressList"), (options.DisableOneDriveSharing, "DisableOneDriveSharing"),
            (options.RemoveLicenses, "RemoveLicenses"), (options.SuspendThirdPartyLicenses, "SuspendThirdPartyLicenses"),
        })
        {
            if (requested == true)
                errors.Add(new BusinessError { Code = code, Message = "No server-agent or Microsoft Online call carries this option out." });
        }
        return Task.CompletedTask;
    }
}
