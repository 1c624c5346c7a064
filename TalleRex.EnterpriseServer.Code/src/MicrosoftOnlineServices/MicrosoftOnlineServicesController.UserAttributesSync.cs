/*
 * Reconciles user attributes between on-premises Active Directory and Azure AD (read through
 * Microsoft Graph) for one organization item. PrepareUsersListsForSyncing reads AAD users, using a
 * stored delta link when present, and reads the AD users changed since the last sync time. It
 * splits them into AAD-only, AD-only and concurrent users, then assigns the concurrent users to
 * one direction by a priority flag and returns Graph's new delta link, which SaveSyncResult stores
 * with the sync time. UpdateAadUserAttributes pushes AD values to Graph, and
 * UpdateAdUserAttributes writes AAD values and the enabled state back to AD. The static helpers
 * turn read and Graph failures into BusinessErrorException messages shortened for the panel.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using TalleRex.Base.Common;
using TalleRex.Base.Extensions;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.Exceptions;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.ResultObjects;
using Newtonsoft.Json;
using Utils = TalleRex.Base.Common.Utils;
using UsersResponse = TalleRex.Providers.MicrosoftOnlineServices.AzureAD.UsersResponse;
using User = TalleRex.Providers.MicrosoftOnlineServices.AzureAD.User;
using OrganizationUserWhenChanged = TalleRex.Providers.HostedSolution.OrganizationUserWhenChanged;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
    {
        /// <summary>
        /// Stores the delta link and this run's time for the item, either on the passed row or on a
        /// new row. On an existing row, DeltaIsFailed is cleared so the next run starts from the
        /// link again. The final SaveChanges persists the changes made to an existing row.
        /// </summary>
        private static void SaveSyncResult(int itemId, AzureUsersSyncResultEntity usersSyncResult, string deltaLink, EnterpriseServerContext db, DateTime currentSyncTime)
        {
            if (usersSyncResult != null)
            {
                usersSyncResult.DeltaUrl = deltaLink;
                usersSyncResult.TimeOfLastSync = currentSyncTime;
                usersSyncResult.DeltaIsFailed = false;
            }
            else
            {
                usersSyncResult = new AzureUsersSyncResultEntity
                {
                    OrganizationItemId = itemId,
                    DeltaUrl = deltaLink,
                    TimeOfLastSync = currentSyncTime
                };
                // Any exception from the insert, not only a conflict, leads to the Update attempt;
                // a failure there propagates to the caller.
                try
                {
                    db.AzureUsersSyncResult.Add(usersSyncResult);
                    db.SaveChanges();
                }
                catch (Exception)
                {
                    // Remove concurrency error
                    db.AzureUsersSyncResult.Update(usersSyncResult);
                    db.SaveChanges();
                }
                
            }

            db.SaveChanges();
        }


        /// <summary>
        /// Returns Graph's new delta link and fills both out lists. Without a stored result,
        /// deltaUrl is null and the time is DateTime.MinValue, so the run reads all AAD users and
        /// takes every AD user that has a WhenChanged value.
        /// </summary>
        private string PrepareUsersListsForSyncing(
            int itemId,
            bool aadUsersPriority,
            AzureUsersSyncResultEntity usersSyncResult,
            MicrosoftOnlineServicesProxy mos,
            OrganizationO365Settings settings,
            out List<User> aadUsersForSync,
            out List<OrganizationUserWhenChanged> adUsersForSync,
            EnterpriseServerContext db) 
        {
            var deltaUrl = usersSyncResult?.DeltaUrl;
            var timeOfLastSync = usersSyncResult?.TimeOfLastSync ?? DateTime.MinValue;

            UsersResponse response;
            try
            {
                // settings.TenantId must hold a value; reading .Value on an empty nullable throws.
                response = mos.GetAADUsers(settings.TenantId!.Value, deltaUrl);
            }
            catch (BusinessErrorException ex) when (!string.IsNullOrEmpty(deltaUrl) && GraphDeltaLink.IsUnusable(ex.Message))
            {
                // A stored delta link that Graph no longer accepts would otherwise fail on every run;
                // mark it as failed and read all users instead.
                _taskManager.WriteWarning(ex,
                    "Microsoft Graph rejected the stored delta link; reading all users instead");
                // Only a rejected stored link is handled here; any other Graph error, or a failure
                // with no link, propagates to the caller.
                if (usersSyncResult != null)
                {
                    usersSyncResult.DeltaIsFailed = true;
                    db.SaveChanges();
                }

                // Clearing deltaUrl makes the log line below report a full sync and lets the
                // closing warning treat this run as full.
                deltaUrl = null;
                response = mos.GetAADUsers(settings.TenantId!.Value, null);
            }

            // Logs the retrieved user principal names, sorted, as an indented JSON array.
            var usersJson = JsonConvert.SerializeObject(response.Users.Select(u => u.UserPrincipalName).OrderBy(upn => upn).ToArray(), Formatting.Indented);

            _taskManager.Write($"{usersJson} users retrieved from AAD");
            _taskManager.Write("Delta URL was " + (string.IsNullOrEmpty(deltaUrl) ? "NULL (full sync)" : "present (delta sync)"));
            _taskManager.Write($"AAD users priority: {aadUsersPriority}");

            var deltaLink = response.DeltaLink;

            // Removed users are dropped here, so they never enter either sync list or the
            // concurrent set.
            var notTempoUsers = response.Users.Where(user => !user.Removed).ToList();

            var newAdUsers = GetNewChangedAdUsers(itemId, timeOfLastSync);
            // Names are compared case-insensitively. Example: AAD {a@x, b@x} and changed AD {B@X,
            // c@x} give the AAD list [a@x], the AD list [c@x] and the concurrent set [B@X].
            aadUsersForSync = notTempoUsers.Where(aadUser => newAdUsers.TrueForAll(adUser => !aadUser.UserPrincipalName.EqualsCI(adUser.UserPrincipalName))).ToList();
            adUsersForSync = newAdUsers.Where(adUser => notTempoUsers.TrueForAll(aadUser => !aadUser.UserPrincipalName.EqualsCI(adUser.UserPrincipalName))).ToList();

            // Concurrent names are kept upper-cased; the priority step matches them with a
            // case-insensitive Contains, so the original casing on either side still matches.
            var concurrentUsers = notTempoUsers.Select(u => u.UserPrincipalName.ToUpperInvariant())
                .Intersect(newAdUsers.Select(u => u.UserPrincipalName.ToUpperInvariant()))
                .Distinct().ToList();

            _taskManager.Write($"User classification — AAD-only: {aadUsersForSync.Count}, AD-only: {adUsersForSync.Count}, Concurrent: {concurrentUsers.Count}");
            if (concurrentUsers.Any())
                _taskManager.Write("Concurrent users: " + string.Join(", ", concurrentUsers));

            // Concurrent users join only one list, so within a run no user is synced in both
            // directions.
            if (aadUsersPriority)
            {
                aadUsersForSync = aadUsersForSync
                    .Union(notTempoUsers.Where(user => concurrentUsers.Contains(user.UserPrincipalName, StringComparer.InvariantCultureIgnoreCase)))
                    .ToList();
            }
            else
            {
                adUsersForSync = adUsersForSync
                    .Union(newAdUsers.Where(user => concurrentUsers.Contains(user.UserPrincipalName, StringComparer.InvariantCultureIgnoreCase)))
                    .ToList();
            }

            _taskManager.Write($"After priority resolution — AAD->AD sync list: {aadUsersForSync.Count}, AD->AAD sync list: {adUsersForSync.Count}");

            // On a full read every AAD user is in the response, so every AD user changed since the
            // last sync becomes concurrent and, with AAD priority, is written from AAD over AD.
            if (string.IsNullOrEmpty(deltaUrl) && concurrentUsers.Any() & aadUsersPriority)
                _taskManager.WriteWarning(
                    $"Full sync with AAD priority: {concurrentUsers.Count} concurrent user(s) will sync AAD->AD. " +
                    "AD-only changes (e.g. UKG) may be overwritten.");

            return deltaLink;
        }

        /// <summary>
        /// Returns true when the AD to AAD path may run for the account: a missing or non-O365
        /// account, Graph reporting on-premises sync as off, or Graph answering with the not-found
        /// code. The user is looked up by AzureObjectId, falling back to the user principal name;
        /// other Graph errors propagate.
        /// </summary>
        public bool IsO365AccountWithOnPremiseSyncDisabled(int itemId, int accountId)
        {
            var account = _exchangeServerController.Value.GetAccount(itemId, accountId, false);
            if (account == null || !account.IsO365Account)
            {
                // Not a cloud account: treat it as compliant so the AD -> AAD path is not skipped.
                return true;
            }

            var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings settings, itemId);
            try
            {
                return !mos.IsUserOnPremiseSyncEnabled(settings, account.AzureObjectId ?? account.UserPrincipalName);
            }
            catch (BusinessErrorException ex) when (ex.Errors.Any(m => m.Code == GraphResourceNotFoundCode))
            {
                return true;
            }
        }

        /// <summary>
        /// Reads the organization's AD users whose WhenChanged is at or after timeOfLastSync. The
        /// query runs through Utils.RepeatingRunAttempts with the arguments 3 and 30 * 1000; an
        /// exception that escapes is logged and rethrown as BasePanelException.
        /// </summary>
        private List<OrganizationUserWhenChanged> GetNewChangedAdUsers(int itemId, DateTime timeOfLastSync)
        {
            List<OrganizationUserWhenChanged> newAdUsers = null;
            try
            {
                Utils.RepeatingRunAttempts(3, 30 * 1000, () =>
                {
                    newAdUsers = _organizationController.Value.GetOrganizationUsersWhenChanged(itemId)
                        .Where(user => user.WhenChanged.HasValue && user.WhenChanged.Value >= timeOfLastSync)
                        .ToList();
                });
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"OrgItemId = {itemId}, GetOrganizationUsersWhenChanged error");
                throw new BasePanelException("Error when getting AD organization users", ex);
            }

            // Users without a principal name are dropped, and entries sharing a name in any casing
            // collapse to the latest change. Example: "A@x" changed at 10:00 and "a@X" changed at
            // 11:00 leave only the 11:00 entry.
            return newAdUsers
                .Where(user => !string.IsNullOrWhiteSpace(user.UserPrincipalName))
                .GroupBy(user => user.UserPrincipalName, StringComparer.OrdinalIgnoreCase)
                .Select(group => group.OrderByDescending(user => user.WhenChanged).First())
                .ToList();
        }

        /// <summary>
        /// Sends one user's AD attributes to Graph and returns messages describing how they differ
        /// from the AAD record. It returns no messages when the user is missing from aadUsers, has
        /// no active account or has on-premises sync on. In test mode nothing is sent, but the
        /// messages are still built.
        /// </summary>
        private IEnumerable<string> UpdateAadUserAttributes(
            OrganizationUser orgUser,
            MicrosoftOnlineServicesProxy mos,
            OrganizationO365Settings settings,
            IEnumerable<OrganizationUser> aadUsers,
            int itemId,
            bool isTestMode)
        {
            var aadUser = aadUsers.FirstOrDefault(u => u.UserPrincipalName.EqualsCI(orgUser.UserPrincipalName));
            // Account types counted as active; the Find below takes the first listed account of
            // one of these types.
            bool IsActiveUser(ExchangeAccount a) => a.AccountType
                is ExchangeAccountType.Mailbox or ExchangeAccountType.User or ExchangeAccountType.OnlineMailbox
                or ExchangeAccountType.RoomMailbox or ExchangeAccountType.EquipmentMailbox or ExchangeAccountType.SharedMailbox;

            if (aadUser == null)
            {
                _taskManager.Write("AD->AAD skip '" + orgUser.UserPrincipalName + "': not found in aadUsers list");
                return Array.Empty<string>();
            }

            // Accounts are looked up by the AAD user's principal name, which matched orgUser's
            // name case-insensitively.
            var adUser = _exchangeServerController.Value.GetAccountsByAccountName(aadUser.UserPrincipalName).Find(IsActiveUser);
            if (adUser == null)
            {
                _taskManager.Write("AD->AAD skip '" + orgUser.UserPrincipalName + "': account not found in DB");
                return Array.Empty<string>();
            }

            if (!IsO365AccountWithOnPremiseSyncDisabled(itemId, adUser.AccountId))
            {
                _taskManager.Write("AD->AAD skip '" + orgUser.UserPrincipalName + "': OnPremiseSyncEnabled=true");
                return Array.Empty<string>();
            }

            // Throws a BusinessErrorException when AD cannot be read, so no partial data reaches
            // Graph.
            var orgSourceUser = ReadAdUserForAadSync(itemId, adUser.AccountId, orgUser.UserPrincipalName);

            // A copy holding only the listed fields; it is sent with the full source user and is
            // also the side compared against AAD below.
            var generalSettings = new OrganizationUser
            {
                UserPrincipalName = orgSourceUser.UserPrincipalName,
                DisplayName = orgSourceUser.DisplayName,
                FirstName = orgSourceUser.FirstName,
                LastName = orgSourceUser.LastName,
                Address = orgSourceUser.Address,
                City = orgSourceUser.City,
                State = orgSourceUser.State,
                Zip = orgSourceUser.Zip,
                Country = orgSourceUser.Country,
                JobTitle = orgSourceUser.JobTitle,
                Department = orgSourceUser.Department,
                Office = orgSourceUser.Office,
                BusinessPhone = orgSourceUser.BusinessPhone,
                Extension1 = orgSourceUser.Extension1,
                Fax = orgSourceUser.Fax,
                MobilePhone = orgSourceUser.MobilePhone,
                Manager = orgSourceUser.Manager,
                Disabled = orgSourceUser.Disabled
            };

            if (!isTestMode)
            {
                try
                {
                    mos.SyncUserAttributesFromOrgUser(
                        generalSettings,
                        orgSourceUser,
                        orgUser.UserPrincipalName,
                        adUser.AzureObjectId,
                        orgUser.Manager?.UserPrincipalName,
                        null,
                        settings,
                        false);
                }
                catch (Exception ex) when (IsInvalidUsageLocationException(ex))
                {
                    // Graph's usage-location rejection is rewrapped into a business error that
                    // names the AD country value, or says it is empty.
                    throw new BusinessErrorException(new BusinessError
                    {
                        Code = "Invalid_AD_Country_Attribute",
                        Message = BuildInvalidCountryMessage(generalSettings.Country)
                    });
                }
            }

            // Runs in test mode too, so the messages describe what would change.
            return GetAttributesChangeMessages(generalSettings, aadUser);
        }

        /// <summary>
        /// Reads the user's general settings from AD and maps a failure to one of three business
        /// errors by searching the messages along the exception chain. The duplicate check runs
        /// first, so a chain that matches both texts reports the duplicate; anything else becomes
        /// the generic read failure with a shortened reason.
        /// </summary>
        private OrganizationUser ReadAdUserForAadSync(int itemId, int accountId, string userPrincipalName)
        {
            try
            {
                return _organizationController.Value.GetUserGeneralSettingsWithExtraDataOrThrow(itemId, accountId);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "AD -> AAD: could not read '" + userPrincipalName + "' from on-premises Active Directory");

                if (ContainsMessage(ex, "AMBIGUOUS_AD_USER"))
                {
                    throw new BusinessErrorException(new BusinessError
                    {
                        Code = "AD_User_Ambiguous",
                        Message = "The userPrincipalName of this user is shared by more than one object in on-premises Active "
                            + "Directory (a duplicate user), so nothing was sent to Microsoft 365. Remove or fix the duplicate "
                            + "in Active Directory and in the control panel; the user is retried on every sync until then."
                    });
                }

                if (ContainsMessage(ex, "was not found in Active Directory organization"))
                {
                    throw new BusinessErrorException(new BusinessError
                    {
                        Code = "AD_User_Not_Found",
                        Message = "This user was not found in on-premises Active Directory, so nothing was sent to Microsoft "
                            + "365. Check that the AD object exists in the organization's OU; the user is retried on every "
                            + "sync until then."
                    });
                }

                throw new BusinessErrorException(new BusinessError
                {
                    Code = "AD_User_Read_Failed",
                    Message = "Could not read this user from on-premises Active Directory, so nothing was sent to Microsoft "
                        + "365. Reason: " + GetShortErrorReason(ex) + ". This is usually a temporary connection problem with "
                        + "the domain controller; the user will be retried automatically on the next sync."
                });
            }
        }

        /// <summary>
        /// Walks the exception and each inner exception, matching text case-insensitively; a null
        /// exception gives false.
        /// </summary>
        private static bool ContainsMessage(Exception ex, string text)
        {
            while (ex != null)
            {
                if (ex.Message.Contains(text, StringComparison.OrdinalIgnoreCase))
                    return true;

                ex = ex.InnerException;
            }

            return false;
        }

        /// <summary>
        /// The one-line reason for a failure, for a panel banner. Proxy/runtime message preambles are cut
        /// and the stack trace dropped.
        /// </summary>
        internal static string GetShortErrorReason(Exception ex)
        {
            // Falls back to the exception's type name when nothing readable is left after
            // shortening, and to "unknown error" when ex is null.
            return ShortenErrorText(ex != null ? ex.Message : null)
                   ?? ex?.GetType().Name
                   ?? "unknown error";
        }

        /// <summary>
        /// Cuts a raw error message back to its human-readable head: drops response preambles and stack
        /// traces, collapses whitespace, and caps the length at <see cref="TenantSignInMaxPageSize"/> characters.
        /// </summary>
        internal static string ShortenErrorText(string text)
        {
            // A null input is treated as empty, so the method then returns null.
            if (text == null)
            {
                text = string.Empty;
            }

            // Each marker cuts the text at its first occurrence; markers are applied in order, so
            // later ones only search what is left.
            foreach (var marker in ProxyErrorSectionMarkers)
            {
                var index = text.IndexOf(marker, StringComparison.OrdinalIgnoreCase);
                if (index >= 0)
                {
                    text = text.Substring(0, index);
                }
            }

            var stackTraceStart = ProxyErrorTypeLine.Match(text);
            if (stackTraceStart.Success)
            {
                text = text.Substring(0, stackTraceStart.Index);
            }

            // Whitespace runs, newlines included, become single spaces before the period rule
            // below. That rule leaves a three-period ellipsis unchanged, because its lookbehind
            // rejects a period before the pair. Example: "Error:  Timeout..  next" becomes "Error:
            // Timeout. next" and, after the prefix strip, "Timeout. next".
            text = Regex.Replace(text, @"\s+", " ").Trim();

            // Collapses a doubled period that stands before whitespace.
            text = Regex.Replace(text, @"(?<!\.)\.\.(?=\s)", ".");

            // Only one leading "Error:" is removed, in any casing.
            if (text.StartsWith("Error:", StringComparison.OrdinalIgnoreCase))
            {
                text = text.Substring("Error:".Length).Trim();
            }

            text = text.TrimEnd('.', ' ');
            // Null tells GetShortErrorReason that nothing readable remained.
            if (text.Length == 0)
            {
                return null;
            }

            // A cut text gets "..." appended, so the result can be three characters longer than
            // TenantSignInMaxPageSize.
            return text.Length <= TenantSignInMaxPageSize
                ? text
                : text.Substring(0, TenantSignInMaxPageSize) + "...";
        }

        /// <summary>True when an error message (or embedded .NET exception) carries proxy error details.</summary>
        internal static bool HasProxyErrorDetails(string text)
        {
            // Checks the same markers and type-line pattern that ShortenErrorText cuts at; null or
            // empty text gives false.
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }

            return ProxyErrorSectionMarkers.Any(m => text.Contains(m, StringComparison.OrdinalIgnoreCase))
                   || ProxyErrorTypeLine.IsMatch(text);
        }

        /// <summary>
        /// Empty or whitespace-only countries get the empty-field wording; any other value is
        /// quoted as given.
        /// </summary>
        internal static string BuildInvalidCountryMessage(string country)
        {
            var problem = string.IsNullOrWhiteSpace(country)
                ? "On-premises Active Directory attribute 'c' (Country code) is empty."
                : "Invalid on-premises Active Directory attribute 'c' (Country code): '" + country + "'.";

            return problem + " Microsoft 365 requires a valid 2-letter country code (e.g. 'US') in this field. "
                + "Fix the 'c' attribute for this user in Active Directory (not 'co') - it will sync automatically "
                + "the next time this user's AD record changes.";
        }

        /// <summary>
        /// Writes the AAD user's attributes into the AD account, then aligns the enabled state.
        /// Returns the result from SetUserAzureSettings with an info message added when the state
        /// differs; in test mode that message is added although nothing is changed.
        /// </summary>
        private ResultObject UpdateAdUserAttributes(int itemId, User aadUser, ExchangeAccount adUser, bool isTestMode)
        {
            // Only the first business phone is used. It is formatted using the AD account's
            // country and the default country code, falls back to the raw value when formatting
            // yields empty, and is then split into number and extension.
            var tenantPhoneNumber = aadUser.BusinessPhones?.FirstOrDefault();
            var formattedTenantPhone = PhoneNumberFormatsHelper.FormatForStoring(tenantPhoneNumber, adUser.Country, _defaultCountryCode);
            formattedTenantPhone = string.IsNullOrEmpty(formattedTenantPhone) ? tenantPhoneNumber : formattedTenantPhone;

            var businessPhone = ADPhoneFormatUtils.GetPhoneNumberWithoutExtension(formattedTenantPhone);
            var extension = ADPhoneFormatUtils.GetExtensionFromPhoneNumber(formattedTenantPhone);

            // The mobile number gets the same formatting and the same fallback to the raw value.
            var formattedMobilePhone = PhoneNumberFormatsHelper.FormatForStoring(aadUser.MobilePhone, adUser.Country, _defaultCountryCode);
            formattedMobilePhone = string.IsNullOrEmpty(formattedMobilePhone) ? aadUser.MobilePhone : formattedMobilePhone;

            var manager = _exchangeServerController.Value.GetAccountByAccountName(aadUser.ManagerUpn);
            // "@@removed" is passed when Graph reports the manager removed; an unknown manager
            // name gives null.
            var managerAccountName = aadUser.ManagerRemoved ? "@@removed" : manager?.AccountName;

            _organizationController.Value.SetUserAzureSettings(
                itemId,
                adUser.AccountId,
                aadUser.DisplayName,
                aadUser.GivenName,
                aadUser.Surname,
                aadUser.StreetAddress,
                aadUser.City,
                aadUser.State,
                aadUser.PostalCode,
                aadUser.Country,
                aadUser.JobTitle,
                aadUser.Department,
                aadUser.OfficeLocation,
                managerAccountName,
                businessPhone,
                extension,
                aadUser.FaxNumber,
                formattedMobilePhone,
                isTestMode,
                out var ro);

            // The settings are read after SetUserAzureSettings, so the comparison uses the
            // account's state after that call.
            var adUserGeneralSettings =
                            _organizationController.Value.GetUserGeneralSettings(itemId, adUser.AccountId);

            // Disabled is the opposite of AccountEnabled, so equality means they disagree.
            // Example: AccountEnabled false and Disabled false differ, so DisableUser runs.
            if (aadUser.AccountEnabled == !adUserGeneralSettings.Disabled)
                return ro;

            if (!isTestMode)
            {

                if (aadUser.AccountEnabled)
                    _organizationController.Value.EnableUser(itemId, adUser.AccountName);
                else
                    _organizationController.Value.DisableUser(itemId, adUser.AccountName);
            }

            ro.InfoMessages.Add($"AD User '{adUser.UserPrincipalName}'/'{adUser.AccountName}' Disabled changed from '{adUserGeneralSettings.Disabled}' to '{!aadUser.AccountEnabled}'");

            return ro;
        }
    }

}
