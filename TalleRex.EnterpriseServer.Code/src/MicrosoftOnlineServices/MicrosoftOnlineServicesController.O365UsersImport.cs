/*
 * Imports Microsoft 365 cloud users into a hosted organization and reads their
 * strong-authentication data. GetO365OrgUsersForImport lists the tenant's users that no local
 * account matches yet. ImportO365Users filters the requested accounts by domain and creates a
 * local user for each. It then copies cloud attributes, turns on O365 and license synchronization,
 * aligns the Exchange Online mailbox type and primary address, and can send a password-reset
 * email. If the attribute, location, synchronization or license steps fail after creation, the new
 * local user is deleted again. All progress and warnings go through the shared task manager, which
 * ImportO365Users opens and polls for interruption before each account.
 */
using System.Net;
using TalleRex.Base;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.ExchangeOnline;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.Providers.Base.Common;
using TalleRex.Core.Server.Client;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
    {
        /// <summary>
        /// Reads strong-authentication data for all users of the organization's cloud tenant inside
        /// a task-manager action, retrying when the API throttles. The suppressErrorLog flag is
        /// passed straight to RunActionInsideTask.
        /// </summary>
        public UserStrongAuthentication[] GetAADUsersStrongAuthenticationData(int itemId, bool suppressErrorLog = false)
        {
            // Starts as an empty array, so callers get an empty array, not null, when no service
            // is found or the action fails before a response arrives.
            var result = Array.Empty<UserStrongAuthentication>();

            _taskManager.RunActionInsideTask(
                MicrosoftOnlineServices,
                nameof(GetAADUsersStrongAuthenticationData),
                () =>
                {
                    OrganizationO365Settings oO365Settings;
                    // Resolves the online service proxy for the item and fills oO365Settings
                    // through the out parameter. Both are needed for the API call below.
                    var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out oO365Settings, itemId);
                    if (mos is null)
                    {
                        // A null service ends the action quietly, and the method returns the empty
                        // array.
                        return;
                    }

                    // The lambda receives the current attempt number. Returning false asks
                    // RepeatingRunAttempts for another attempt, and returning true ends the loop.
                    global::TalleRex.Providers.Base.Common.Utils.RepeatingRunAttempts(5, 30000,
                    attemptNumber =>
                    {
                        var response = mos.GetAADUsersStrongAuthenticationData(oO365Settings);

                        // An error response is formatted once, and the same message is used for
                        // the retry warning and for the final warning.
                        if (response.HasErrors)
                        {
                            const string logTemplate = "Error on execute api call: '{0}' for Organization Id:'{1}'. " +
                                                       "Status Code: '{2}'. Error Content: '{3}'.";
                            var errorMessage = string.Format(logTemplate, response.ApiUrl, itemId, (int)response.ErrorStatusCode,
                                response.ErrorResponseContent);

                            // Only HTTP 429 (TooManyRequests) is retried. Every other error status
                            // is written as a warning and falls through to the success path below.
                            if (response.ErrorStatusCode is HttpStatusCode.TooManyRequests && attemptNumber <= 5)
                            {
                                _taskManager.WriteWarning($"FailAttempt {attemptNumber}. {errorMessage}.");
                                return false;
                            }
                            
                            _taskManager.WriteWarning(errorMessage);
                        }

                        // Reached both on success and on non-throttling errors. In either case the
                        // array carried by the response becomes the result.
                        result = response.UsersStrongAuthentication;
                        return true;
                    });
                },
                suppressErrorLog);

            return result;
        }

        /// <summary>
        /// Returns the cloud users of the organization that match no existing local user. Each
        /// cloud user's UPN and Azure object id are wrapped in a temporary ExchangeAccount so
        /// IsLocalAndRemoteUsersEqual can compare it with every local user.
        /// </summary>
        public List<OrganizationUser> GetO365OrgUsersForImport(int itemId, bool withLog = true)
        {
            var org = _organizationController.Value.GetOrganization(itemId, withLog);
            if (org is null)
            {
                // A missing organization throws instead of returning an empty list. Callers
                // therefore cannot tell "no users" apart from "no organization" unless they catch
                // this.
                throw new NullReferenceException("Organization not found");
            }

            var syncedUsers = _organizationController.Value.GetOrganizationUsers(itemId);
            var o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);

            // Keeps a cloud user only when All finds no local user equal to it. Example: cloud
            // users a, b, c and local user a give b and c. If there are no local users, All is
            // true for every cloud user, so the whole tenant list is returned. The cost grows as
            // cloud users times local users.
            return GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId), itemId)
                .GetAllO365OrgUsers(o365Settings)
                .ToList()
                .Where(aadUser => syncedUsers
                    .All(organizationUser =>
                        !IsLocalAndRemoteUsersEqual(organizationUser,
                            new ExchangeAccount
                            {
                                UserPrincipalName = aadUser.UserPrincipalName,
                                AzureObjectId = aadUser.AzureObjectId
                            })))
                .ToList();
        }

        /// <summary>
        /// Tells whether a user holds an in-use service plan whose name starts with EXCHANGE,
        /// case-insensitively, excluding EXCHANGE_S_FOUNDATION. For example, a license whose only
        /// Exchange plan is EXCHANGE_S_FOUNDATION gives false. A null license list or null
        /// ServicePlans counts as no license.
        /// </summary>
        private bool UserHasMailboxLicense(MicrosoftOnlineServicesProxy mos, string userPrincipalName,
            string azureObjectId, OrganizationO365Settings o365Settings)
        {
            try
            {
                var licenses = mos.GetUserO365LicensesSimple(userPrincipalName, azureObjectId, o365Settings);
                return licenses is not null && licenses.Any(l => l.ServicePlans is not null
                                                                 && l.ServicePlans.Any(sp =>
                                                                     sp.IsInUse
                                                                     && !string.IsNullOrEmpty(sp.ServicePlanName)
                                                                     && sp.ServicePlanName.StartsWith("EXCHANGE",
                                                                         StringComparison.InvariantCultureIgnoreCase)
                                                                     && !sp.ServicePlanName.Equals(
                                                                         "EXCHANGE_S_FOUNDATION",
                                                                         StringComparison.InvariantCultureIgnoreCase)
                                                                 ));
            }
            catch (Exception ex)
            {
                // Any failure while reading licenses is reported as a warning and treated as "has
                // a license". ImportO365Users then passes false for its generated-mailbox-name
                // flag.
                _taskManager.WriteWarning(
                    $"Could not determine mailbox license for '{userPrincipalName}': {ex.Message}." +
                    " Assuming mailbox license exists (safe default).");
                return true;
            }
        }

        /// <summary>
        /// Matches by suffix only, with no dot required, so "contoso.onmicrosoft.com" and any name
        /// ending in "onmicrosoft.com" return true. A null domain throws on ToLower.
        /// </summary>
        public bool IsOnMicrosoftDomain(string domain)
        {
            return domain.ToLower().EndsWith("onmicrosoft.com", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Imports the given cloud accounts into the organization and returns an IntResult. Value
        /// holds the last status code, InfoMessages holds per-user lines in the form "upn|text",
        /// and IsSuccess is cleared by any rejected domain or failed step. Processing continues
        /// past per-account failures, so one bad account does not stop the rest.
        /// </summary>
        public IntResult ImportO365Users(int itemId, List<ExchangeAccount> accounts, int locationId,
            int serviceLevelId, UserInfo selectedUser, bool forceResetPassword)
        {
            var result = new IntResult
            {
                IsSuccess = true
            };
            // Everything runs inside one IMPORT_O365_USERS task. Returning from inside the using
            // block still disposes the task.
            using (_taskManager.StartTask(MicrosoftOnlineServices, "IMPORT_O365_USERS"))
            {
                try
                {
                    var org = _organizationController.Value.GetOrganization(itemId);
                    if (org == null)
                    {
                        result.IsSuccess = false;
                        result.AddError("", new NullReferenceException("Organization not found"));
                        return result;
                    }

                    if (accounts is null)
                    {
                        result.IsSuccess = false;
                        result.AddError("", new ArgumentNullException(nameof(accounts)));
                        return result;
                    }

                    var space = _packageController.Value.GetPackage(org.PackageId);
                    // A missing space (null) also fails this test, because null never equals the
                    // Active status id.
                    if (space?.StatusId != (int)PackageStatus.Active)
                    {
                        var spaceStatus = space is not null ? ((PackageStatus)space.StatusId).ToString() : "not found";
                        _taskManager.WriteWarning($"Hosting space {org.PackageId} is {spaceStatus}. Skipping O365 user import.");
                        result.IsSuccess = false;
                        // The import stops before touching any account when the space is inactive.
                        // The caller sees IsSuccess false with Value -303.
                        result.Value = -303;
                        return result;
                    }

                    // The quota is checked against the full requested count, before domain
                    // filtering removes any accounts.
                    if (!CheckO365UserQuota(itemId, accounts.Count, false))
                    {
                        result.IsSuccess = false;
                        result.Value = -3109;
                        return result;
                    }

                    var organizationDomains = _organizationController.Value.GetOrganizationDomains(itemId, false);

                    var accountsToImport = new List<ExchangeAccount>();

                    // First pass: keep an account only if its UPN domain is an onmicrosoft.com
                    // domain or one of the organization's domains.
                    foreach (var account in accounts)
                    {
                        _taskManager.InterruptionPoint();

                        // The text after the last '@'. For a UPN without '@', this is the whole
                        // string.
                        var userDomain = account.UserPrincipalName.Split('@').LastOrDefault();

                        var domain = organizationDomains.Find(x =>
                            x.DomainName.Equals(userDomain, StringComparison.InvariantCultureIgnoreCase));
                            
                        // An unknown non-onmicrosoft domain marks the whole result as failed, but
                        // the loop moves on to the next account.
                        if (!IsOnMicrosoftDomain(userDomain) && domain is null)
                        {
                            result.Value = -3115;
                            LogBusinessErrorMessages(account, result);
                            result.IsSuccess = false;
                            continue;
                        }

                        if (domain is not null)
                        {
                            // Domains registered in the organization must also pass the O365
                            // domain check. A negative code skips the account and is logged, but
                            // IsSuccess is left as it is. Onmicrosoft domains not registered
                            // locally skip this check.
                            var isVerifiedO365Domain = IsO365Domain(itemId, domain.DomainId);
                            if (isVerifiedO365Domain < 0)
                            {
                                result.Value = isVerifiedO365Domain;
                                LogBusinessErrorMessages(account, result);
                                continue;
                            }
                        }

                        accountsToImport.Add(account);
                    }

                    // Despite its name, this list holds the cloud users not yet matched locally.
                    // It is fetched after filtering and is used to find each account's cloud data
                    // by UPN.
                    var syncedUsers = GetO365OrgUsersForImport(itemId, false);

                    var o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                    var mos = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId), itemId);

                    foreach (var account in accountsToImport)
                    {
                        _taskManager.InterruptionPoint();

                        // Clears error codes at the start of each account, so codes from an
                        // earlier account are not logged with this one. After the loop, ErrorCodes
                        // reflects only the last account processed.
                        result.ErrorCodes = new();

                        var userName = account.UserPrincipalName.Split('@').FirstOrDefault();
                        var domainName = account.UserPrincipalName.Split('@').LastOrDefault();
                        var error = "";

                        var userAadValue = syncedUsers
                            .Find(a =>
                                a.UserPrincipalName.EqualsCI(account.UserPrincipalName));
                        // A fresh password is generated for each user from the organization's
                        // password policy.
                        var generatedPassword =
                            PasswordGenerator.GenerateRandomPassword(
                                _organizationController.Value.GetOrganizationPasswordSettings(itemId));

                        // check if the user has no mailbox license
                        bool userGeneratedMailboxName = !UserHasMailboxLicense(
                            mos, account.UserPrincipalName, account.AzureObjectId, o365Settings);

                        // The account is enabled only when the cloud user is not disabled.
                        // userAadValue comes from GetO365OrgUsersForImport, which leaves out users
                        // that are already synced. A listed account that is missing from that set
                        // gives null here, and it is then created enabled.
                        result.Value = _organizationController.Value.CreateUser(itemId, account.DisplayName, userName,
                            domainName, generatedPassword, userName,
                            userAadValue is null || !userAadValue.Disabled, false,
                            null, ref error, true, null, null,
                            null, null, false, userGeneratedMailboxName);

                        // Check if Exchange service is disabled in the hosting package
                        // If so, manually update the email address since the Exchange controller won't do it
                        if (result.Value > 0 && _packageController.Value.GetPackageServiceId(org.PackageId, "Exchange") == 0)
                        {
                            // A positive Value is the new account id. Without an Exchange service
                            // in the package, the stored primary email is set to the UPN here.
                            _dataProvider.UpdateExchangeAccountPrimaryEmailAddress(result.Value, account.UserPrincipalName);
                        }

                        // -199 means the user already exists. It is turned into an info message
                        // with Value 0, and success is left untouched.
                        if (result.Value == -199)
                        {
                            var skipMsg = $"User '{account.UserPrincipalName}' already exists in the " +
                                          $"organization (AD_OBJECT_ALREADY_EXISTS) — skipping import for this user.";
                            result.InfoMessages.Add(skipMsg);
                            _taskManager.Write(skipMsg);
                            result.Value = 0; // neutral, not an error
                            continue;
                        }

                        // Any other negative creation code is logged, and the account is skipped
                        // without cleanup, since nothing was created.
                        if (result.Value < 0)
                        {
                            LogBusinessErrorMessages(account, result);
                            continue;
                        }

                        // From here on, a created account exists, so later failures delete it with
                        // DeleteUser before continuing.
                        var accountId = result.Value;
                        var userGeneralSettings = _organizationController.Value.GetUserGeneralSettings(itemId, accountId);

                        // Cloud attributes and location are applied only when the cloud user was
                        // found in the unmatched list.
                        if (userAadValue is not null)
                        {
                            result.Value = SetAdUserAttributes(itemId, locationId, serviceLevelId, accountId,
                                userAadValue, userGeneralSettings, account);

                            if (result.Value < 0)
                            {
                                LogBusinessErrorMessages(account, result);
                                _organizationController.Value.DeleteUser(itemId, accountId, true, false);
                                continue;
                            }

                            if (locationId > 0)
                            {
                                result.Value = _organizationController.Value.SetExchangeAccountLocationId(itemId, accountId, locationId);
                                if (result.Value < 0)
                                {
                                    LogBusinessErrorMessages(account, result);
                                    _organizationController.Value.DeleteUser(itemId, accountId, true, false);
                                    continue;
                                }
                            }

                            // When the cloud user has no country and the app may write, location
                            // attributes from the local settings are pushed to Azure AD. A failure
                            // here is only a warning and does not undo the import.
                            if (userAadValue.Country.IsNullOrEmpty() && !o365Settings.AppPermissionsReadOnly)
                            {
                                try
                                {
                                    var userExtraData = _organizationController.Value
                                        .GetUserGeneralSettingsWithExtraData(itemId, accountId, false);

                                    mos.SetAadUserLocationAttributes(
                                        account.UserPrincipalName, account.AzureObjectId, o365Settings, userExtraData);
                                }
                                catch (Exception ex)
                                {
                                    _taskManager.WriteWarning(
                                        $"Could not set AAD location attributes" +
                                        $" for '{account.UserPrincipalName}'" +
                                        $": {ex.Message}");
                                }
                            }
                        }

                        // Enables O365 synchronization for the new account. A negative value or
                        // IsSuccess false both count as failure.
                        var setO365SyncResult = _office365SyncController.Value.SetUserSynchronizationWithO365(
                               itemId, accountId, syncStatus: true);

                        // Check setO365Sync for failure first (before we just suppress a Mailbox synchronization failure as below).
                        if (setO365SyncResult.Value < 0 || !setO365SyncResult.IsSuccess)
                        {
                            result.Value = setO365SyncResult.Value;
                            result.ErrorCodes = setO365SyncResult.ErrorCodes;
                            result.IsSuccess = false;
                            LogBusinessErrorMessages(account, result);
                            _organizationController.Value.DeleteUser(itemId, accountId, true, false);
                            continue;
                        }

                        // Syncs the user's licenses on behalf of selectedUser. A failure copies
                        // the license errors into the result with Value -1 and removes the
                        // account.
                        var setO365UserLicenses = _office365LicensesController.Value.SyncUserO365Licenses(itemId,
                            accountId, true, selectedUser);
                        if (!setO365UserLicenses.IsSuccess)
                        {
                            result.Value = -1;
                            result.ErrorCodes = setO365UserLicenses.ErrorCodes;
                            result.IsSuccess = false;
                            LogBusinessErrorMessages(account, result);
                            _organizationController.Value.DeleteUser(itemId, accountId, true, false);
                            continue;
                        }

                        // Mailbox sync runs when app permissions are writable, or read-only but
                        // with user management allowed. A null settings object matches neither
                        // pattern and goes to the else branch.
                        if (o365Settings is { AppPermissionsReadOnly: false }
                            or { AppPermissionsReadOnly: true, AppPermissionsAllowUserManagement: true })
                        {
                            try
                            {
                                var exchangeOnlineAccount = _exchangeOnlineController.Value.GetExchangeOnlineMailbox(
                                    itemId, userGeneralSettings.UserPrincipalName);

                                if (exchangeOnlineAccount is not null)
                                {
                                    // The recipient type is mapped to a local account type.
                                    // Unmapped types keep the account type set at creation and are
                                    // only written to the log.
                                    var exchangeOnlineRecipientTypeDetails = MailboxAccountTypeReconciler.ToMailboxTypeString(exchangeOnlineAccount.TypeDetails);
                                    var exchangeAccountType = MailboxAccountTypeReconciler.FromRecipientTypeDetails(exchangeOnlineAccount.TypeDetails);

                                    if (exchangeAccountType.HasValue)
                                    {
                                        _dataProvider.UpdateExchangeAccountType(
                                            accountId, (int)exchangeAccountType.Value, true);
                                    }
                                    else
                                    {
                                        _taskManager.Write(
                                            $"Mailbox type '{exchangeOnlineRecipientTypeDetails}' of" +
                                            $" '{account.UserPrincipalName}'" +
                                            $" is not mapped, account type left unchanged");
                                    }

                                    var primaryEmailAccount = _exchangeOnlineController
                                        .Value
                                        .GetMailboxEmailAddress(itemId, account.UserPrincipalName)
                                        .Find(x => x.IsPrimary);

                                    primaryEmailAccount.EmailAddress = primaryEmailAccount.EmailAddress.Replace("smtp:", "", StringComparison.InvariantCultureIgnoreCase);

                                    if (!primaryEmailAccount.EmailAddress.EqualsCI(account.UserPrincipalName))
                                    {
                                        _dataProvider.UpdateExchangeAccountPrimaryEmailAddress(
                                            accountId, primaryEmailAccount.EmailAddress);
                                        _taskManager.Write($"Updated primary email address for '{account.UserPrincipalName}' to '{primaryEmailAccount.EmailAddress}'");
                                    }
                                }
                            }
                            catch (Exception mailboxEx)
                            when (mailboxEx.Message.ContainsCI("couldn't be found"))
                            {
                                _taskManager.Write($"No mailbox found for '{account.UserPrincipalName}' " +
                                                    "- skipping mailbox sync");
                            }
                            catch (Exception sex)
                            {
                                // Other mailbox errors mark the result as failed, but the account
                                // is kept and the steps below still run for it.
                                result.Value = -1;
                                result.ErrorCodes = new List<string> { sex.Message };
                                result.IsSuccess = false;
                                LogBusinessErrorMessages(account, result);
                            }
                        }
                        else
                        {
                            _taskManager.Write($"Skipping Exchange Online mailbox sync for '{account.UserPrincipalName}' because app permissions are read-only.");
                        }

                        // The account is flagged as password-synced, and the success line is
                        // recorded even after a mailbox error above.
                        _dataProvider.UpdateMosExchangeAccountPasswordSyncedStatus(itemId, accountId, true);

                        result.InfoMessages.Add($"{account.UserPrincipalName}|Success imported");
                        _taskManager.Write($"Success imported '{account.UserPrincipalName}'");

                        // Reset emails go out only when requested and the app can write. The
                        // address comes from the Exchange Online account, and lookup failures are
                        // ignored, so the email is skipped.
                        if (forceResetPassword && !o365Settings.AppPermissionsReadOnly)
                        {
                            var user = GetAccount(itemId, accountId);
                            ExchangeOnlineAccount exchangeAccount = null;

                            try
                            {
                                exchangeAccount = _exchangeOnlineController.Value.GetAccount(itemId,
                                    user.PrimaryEmailAddress);
                            }
                            catch
                            {
                                // ignored
                            }

                            if (exchangeAccount != null)
                            {
                                var mailTo = exchangeAccount.PrimaryEmailAddress;

                                // An account without a primary address gets no email and no info
                                // message.
                                if (!mailTo.IsNullOrEmpty())
                                {
                                    _organizationController.Value.SendResetUserPasswordEmail(itemId, accountId,
                                        "Import from AAD",
                                        mailTo);

                                    var message =
                                        $"{account.UserPrincipalName}|Password reset Email was sent to '{mailTo}'";
                                    result.InfoMessages.Add(message);
                                    _taskManager.Write(message);
                                }
                            }
                        }
                        else if (forceResetPassword)
                        {
                            _taskManager.Write($"Skipping password reset for '{account.UserPrincipalName}' because app permissions are read-only.");
                        }

                        // Runs for every account that got this far, using the general settings
                        // read right after creation.
                        SetExternalEmail(itemId, accountId, userGeneralSettings.UserPrincipalName,
                            userGeneralSettings.PrimaryEmailAddress);
                    }

                    return result;
                }
                catch (OperationCanceledException)
                {
                    // Cancellation is rethrown unchanged instead of being recorded as an import
                    // error.
                    throw;
                }
                catch (Exception ex)
                {
                    // Unexpected errors are recorded under a fixed key, together with the current
                    // Value and first error code, and the partial result is returned after the
                    // finally block.
                    result.AddError("MICROSOFT_ONLINE_SERVICES_IMPORT_O365_USERS", ex);
                    result.InfoMessages.Add(
                        $"|Error code = {result.Value}. {result.ErrorCodes?.FirstOrDefault()}");
                    _taskManager.WriteError(ex);
                }
                finally
                {
                    if (!result.IsSuccess)
                    {
                        // Joins the codes with "; " and trims leading semicolons. ["A","B"]
                        // aggregates to "; A; B" and is written as " A; B".
                        _taskManager.WriteError("Import failed. " +
                                                result.ErrorCodes.Aggregate("",
                                                        (s, s1) => s + "; " + s1)
                                                    .TrimStart(';'));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Sets the user's external email to primaryEmailAddress, but only when a license has a
        /// resource group named exactly "ExchangeOnline"; the comparison is case-sensitive. Errors
        /// are logged and never thrown to the caller.
        /// </summary>
        public void SetExternalEmail(int itemId, int accountId, string userPrincipalName, string primaryEmailAddress)
        {
            var userLicenses = GetUserO365Licenses(itemId, accountId, true, false);

            if (userLicenses.Any(l => l.ResourceGroups.Any(r => r.Name == "ExchangeOnline")))
            {
                try
                {
                    var setUserExternalEmailResult = _organizationController.Value.SetUserExternalEmail(
                            itemId, accountId, primaryEmailAddress
                            );

                    if (setUserExternalEmailResult < 0)
                    {
                        // A negative result has no account object, so a minimal ExchangeAccount
                        // and a failed IntResult are built only to carry the UPN and code into
                        // LogBusinessErrorMessages.
                        ExchangeAccount account = new();
                        account.UserPrincipalName = userPrincipalName;

                        IntResult result = new()
                        {
                            IsSuccess = false,
                            Value = setUserExternalEmailResult
                        };

                        LogBusinessErrorMessages(
                            account, result
                            );
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from setting the external email are written as task errors and
                    // swallowed, so the caller's import continues.
                    _taskManager.WriteError(ex, "SetUserExternalEmail");
                }
            }
        }
    }
}
