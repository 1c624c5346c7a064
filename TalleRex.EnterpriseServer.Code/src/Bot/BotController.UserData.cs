/*
 * Answers bot lookups of a user by email, UPN or Azure object id, and checks
 * LacksAccessToOrganization on every path before any data is returned. GetUserDetailedDataByEmail
 * and GetUserByEmail both get their data from GetUserReportBundleAsync. That method keeps one
 * built report bundle per lowercased email in the memory cache and lets only one build per email
 * run at a time. BuildUserReportBundleAsync assembles the parallel HeaderData/UserData arrays from
 * organization, package, Exchange and device data. The two callers then project those arrays
 * differently: into a typed UserReportModel by reflection, or into description/value pairs. The
 * lite lookups query account and settings directly, and GetUserByEmailLite caches its result
 * together with the organization item id so that access is rechecked on every hit.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Bot;
using TalleRex.EnterpriseServer.Base.HostedSolution.ExchangeUsersReport;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.EmailSecurity;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using Microsoft.Extensions.Caching.Memory;

namespace TalleRex.EnterpriseServer.Code.Bot
{
    // For BOT exposure
    public partial class BotController : IBotController
    {
        /// <summary>
        /// Returns the full UserReportModel (the GenerateUserReport column set) for the supplied
        /// email address. Used by the Microsoft 365 Agents Toolkit "get_user_detailed_data_by_email"
        /// function — keep the shape and semantics in sync with that tool's description.
        /// </summary>
        public async Task<UserReportModel> GetUserDetailedDataByEmail(string email)
        {
            // The task scope lives until the method returns, so the catch below still writes the
            // error into it.
            using var task = _taskManager.StartTask("BOT", "GetUserDetailedDataByEmail", email);
            try
            {
                // Null means no account, no accessible organization or no organization was found;
                // that case is returned to the caller as null rather than thrown.
                var bundle = await GetUserReportBundleAsync(email);
                if (bundle == null)
                {
                    return null;
                }

                UserReportModel result = new UserReportModel();
                // HeaderData and UserData are parallel arrays, so index i pairs a column name with
                // its value; UserData must be at least as long as HeaderData.
                for (int i = 0; i < bundle.HeaderData.Length; i++)
                {
                    string columnName = bundle.HeaderData[i];
                    // Columns with no entry in _fieldMappingAll are dropped, so they never reach
                    // the model even though the report produced them.
                    if (!_fieldMappingAll.TryGetValue(columnName, out string propertyName))
                    {
                        continue;
                    }

                    // The property is resolved by name for each column. Missing or read-only
                    // properties are skipped silently, and a non-string property type makes
                    // SetValue throw, which the catch logs and rethrows.
                    var property = typeof(UserReportModel).GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance);
                    if (property != null && property.CanWrite)
                    {
                        property.SetValue(result, bundle.UserData[i]);
                    }
                }

                // When the report didn't supply the AzureObjectID, fill it in directly off the
                // matched organization user.
                if (string.IsNullOrWhiteSpace(result.AzureObjectID) && bundle.User != null)
                {
                    // bundle.User is null when the organization has no O365 settings or when
                    // GetUserGeneralSettings failed during the build.
                    result.AzureObjectID = bundle.User.AzureObjectId;
                }

                // Pass-through "can't find account" -> "" mapping, matching the email output.
                if (result.DisplayName != null && result.DisplayName.Contains("can't find account"))
                {
                    // This is a case-sensitive substring test, so any display name containing that
                    // phrase is blanked entirely.
                    result.DisplayName = string.Empty;
                }

                return result;
            }
            catch (Exception ex)
            {
                // The error is logged on the task, and the bare throw then rethrows it with its
                // stack trace intact.
                _taskManager.WriteError(ex);
                throw;
            }
        }

        // Returns the (HeaderData, UserData, ItemId, User) bundle for <paramref name="email" />, sharing a
        // single 30-minute memory-cached, per-email-deduplicated warm slot so both
        // get_user_detailed_data_by_email and get_user_by_email reuse the same in-flight or completed
        // compute. Concurrent cold lookups for the same email funnel through a SemaphoreSlim; the waiters
        // re-check the cache after the gate opens.
        private async Task<UserReportBundle> GetUserReportBundleAsync(string email)
        {
            // A blank email skips both the cache and the per-email gate, so the build runs on
            // every call and its result is never stored.
            if (string.IsNullOrWhiteSpace(email))
            {
                return await BuildUserReportBundleAsync(email);
            }

            // Lowercasing the key lets differently cased spellings of one address share a cached
            // bundle.
            string cacheKey = "BotUserReportBundle:" + email.ToLowerInvariant();
            if (_memoryCache.TryGetValue(cacheKey, out UserReportBundle cached))
            {
                _taskManager.Write($"GetUserReportBundle: cache hit for {email}.");
                // A cached bundle is shared by every caller, so access is checked per request
                // against the stored ItemId. A caller without access gets null, and the entry
                // stays in the cache for others.
                return LacksAccessToOrganization(cached.ItemId) ? null : cached;
            }

            // There is one gate per email, created on first use and kept in the dictionary; this
            // method never removes entries.
            var sem = UserReportSemaphores.GetOrAdd(email, _ => new SemaphoreSlim(1, 1));
            _taskManager.Write($"GetUserReportBundle: waiting for slot for {email}.");
            // The wait has no timeout or cancellation, so a slow build holds up every waiter for
            // the same email.
            await sem.WaitAsync();
            try
            {
                // A waiter rechecks the cache because the holder it queued behind may already have
                // stored the bundle. For example, three simultaneous cold calls produce one build
                // and two cache hits.
                if (_memoryCache.TryGetValue(cacheKey, out cached))
                {
                    _taskManager.Write($"GetUserReportBundle: cache hit (after wait) for {email}.");
                    return LacksAccessToOrganization(cached.ItemId) ? null : cached;
                }

                _taskManager.Write($"GetUserReportBundle: computing for {email}.");
                // The build runs while the gate is held. If it throws, the exception propagates
                // after the finally block has released the gate.
                var bundle = await BuildUserReportBundleAsync(email);
                // Cache whenever a bundle was built; caller access is checked per request on cache hits.
                // Lookups that find no accessible account or organization return null and aren't cached.
                if (bundle != null)
                {
                    // A null result is not stored, so the next call for that email builds again.
                    _memoryCache.Set(cacheKey, bundle, UserReportCacheTtl);
                }
                return bundle;
            }
            finally
            {
                // Releasing in finally keeps a failed build from leaving the gate held, which
                // would block every later caller for this email.
                sem.Release();
            }
        }

        private async Task<UserReportBundle> BuildUserReportBundleAsync(string email)
        {
            // Find the user account in the database
            _taskManager.Write("Fetching dbAccount");
            // The UPN lookup is tried first, and the email lookup is only a fallback when no
            // account matches the UPN.
            OrganizationUser dbAccount = _organizationController.GetAccountByUserPrincipalName(email) ?? _organizationController.GetAccountByEmail(email);
            // Access is checked before any organization or report query runs, so inaccessible
            // accounts cost only this lookup.
            if (dbAccount == null || LacksAccessToOrganization(dbAccount.ItemId))
            {
                _taskManager.WriteWarning($"No Active User found for upn/email: {email}");
                return null;
            }

            _taskManager.Write($"Fetching organization for account id {dbAccount.AccountId}");
            var org = _organizationController.GetOrganization(dbAccount.ItemId);
            if (org == null)
            {
                _taskManager.Write($"No organization found for account with ItemId: {dbAccount.ItemId}");
                return null;
            }

            // Missing O365 settings are only logged here; they decide whether general settings are
            // fetched and leave user null.
            var o365 = _organizationController.GetOrganizationO365Settings(dbAccount.ItemId);
            if (o365 == null)
            {
                _taskManager.Write($"No O365 settings found for ItemId: {dbAccount.ItemId}");
            }

            // General settings are optional: if GetUserGeneralSettings fails, log it and still return
            // the report and device data.
            OrganizationUser user = null;
            if (o365 != null)
            {
                try
                {
                    user = _organizationController.GetUserGeneralSettings(dbAccount.ItemId, dbAccount.AccountId);
                }
                catch (Exception gsEx)
                {
                    _taskManager.WriteWarning($"GetUserGeneralSettings failed for AccountId {dbAccount.AccountId} (AccountType={dbAccount.AccountType}); continuing without user general settings: {gsEx.Message}");
                }
            }
            // This flag is passed to GetUsersListReportData below to switch off the folder-stat
            // phase.
            bool isGroupLikeAccount = IsGroupLikeAccount(dbAccount.AccountType);

            if (isGroupLikeAccount)
            {
                _taskManager.Write($"AccountType={dbAccount.AccountType} is group-like; skipping folder-stat phase for this lookup.");
            }

            //prepare initialData
            int organizationServiceId = _packageController.GetPackageServiceId(org.PackageId, "Hosted Organizations");
            int exchangeServiceId = _packageController.GetPackageServiceId(org.PackageId, "Exchange");

            // A single-entry list limits the organization users query and the report to this one
            // account.
            var initialData = new List<InitialUserData>()
            {
                new InitialUserData
                {
                    ExchangeServiceId = exchangeServiceId,
                    Organization = org,
                    OrganizationId = org.OrganizationId,
                    OrganizationItemId = org.Id,
                    OrganizationServiceId = organizationServiceId,
                    PackageId = org.PackageId,
                    User = dbAccount
                }
            };

            // The dictionary is keyed by organization item id and holds only this organization,
            // starting with no statistics and no reseller.
            var initialOrganizationData = new ConcurrentDictionary<int, InitialOrganizationData>();
            int orgItemId = org.Id;
            initialOrganizationData[orgItemId] = new InitialOrganizationData
            {
                OrganizationItemId = org.Id,
                ExchangeItemStatistics = null,
                TopReseller = null
            };

            //get report data
            _taskManager.Write("Fetching organization users");
            // orgUsersExtra is reused below for the report, both license lookups and row
            // generation, so all of them describe the same user set.
            OrganizationUserExtra[] orgUsersExtra = _organizationController.GetOrganizationUsersExtraOptimized(exchangeServiceId, organizationServiceId, initialData, initialOrganizationData, new LockingOperations(), true);
            // The first row is treated as the matched user's row for GenerateUserReportData; it is
            // null if the query returned nothing.
            OrganizationUserExtra orgUserExtra = orgUsersExtra.FirstOrDefault();
            // UPN of the single matched user, used for logging.
            string initialUserNameHere = orgUsersExtra.Length == 1 ? orgUsersExtra.Select(x => x.UserPrincipalName).FirstOrDefault() : null;

            // initialUserNameHere is null unless exactly one user came back, so the log line may
            // end without a name.
            _taskManager.Write("Generating report data for " + initialUserNameHere);
            // For group-like accounts (shared/distribution/security/dynamic-distribution), skip the
            // expensive per-user folder-stat phase.
            OrganizationUsersReportData report = await _organizationController.GetUsersListReportData(org.Id, initialData, initialOrganizationData, orgUsersExtra, isGroupLikeAccount, false);

            //devices
            _taskManager.Write("Fetching account devices");
            // Devices are fetched by account id, independently of the report.
            DeviceInfo[] devices = _windowsAgentController.GetDevicesByAccountId(dbAccount.AccountId);

            // Every collection on the report is made non-null before it is handed to the header
            // and data generators.
            report.UsersWithLastLoginTimeAD ??= [];
            report.UsersWithLastPassworChangeDateAad ??= [];
            report.OnlineMailboxStatistics ??= new();
            report.OnlineMailboxUsages ??= new();
            report.OneDrivesInfo ??= new();
            report.EmailSecurityData ??= [];
            report.M365AppUsage ??= new();
            // Each device becomes a pair of its name and an array holding only this account id,
            // replacing whatever DevicesUsers the report held.
            report.DevicesUsers = devices.Select(d => new KeyValuePair<string, int[]>(d.Name, [dbAccount.AccountId])).ToArray();

            _taskManager.Write("Fetching O365 licenses");
            // License lookups use the same user rows as the report, so they key onto the same
            // users.
            Dictionary<int, string> o365Licenses = _exchangeServerController.GetOffice365LicensesForUsers(orgUsersExtra);

            _taskManager.Write("Fetching integration licenses");
            var integrationLicenses = _exchangeServerController.GetConnectorLicensesForUsers(orgUsersExtra);

            _taskManager.Write("Fetching package context");
            PackageContext context = _packageController.GetPackageContext(org.PackageId, false);
            // Exchange is detected only from the package's group list.
            bool isExchangeOrg = context.Groups.ContainsKey("Exchange");

            // O365 needs both the MicrosoftOnlineServices group and a resource group named Core.
            // Because of the && short-circuit, the resource groups are queried only when the group
            // exists.
            bool isO365Org = context.Groups.ContainsKey("MicrosoftOnlineServices")
                && _microsoftOnlineServicesController.GetOrgUsersO365ResourceGroups(org.Id).ToList()
                .Exists(r => r.Name.EqualsCI("Core"));

            _taskManager.Write("Generating report header");
            // The header and the data are generated with the same flags, so the column list lines
            // up index by index with the values.
            var columns = _exchangeServerController.GenerateUserReportHeaderData(org.Id, false, isExchangeOrg, isO365Org, report.ExtraOnlinePropertiesExists);

            _taskManager.Write("Generating report data");
            // No base statistics are supplied for this single-user row.
            var data = _exchangeServerController.GenerateUserReportData(orgUserExtra, report, o365Licenses, baseReportStatistics: null, isExchangeOrg, isO365Org, report.ExtraOnlinePropertiesExists, integrationLicenses);

            // ItemId is stored so cache hits can recheck access without repeating the account
            // lookup.
            return new UserReportBundle { ItemId = dbAccount.ItemId, User = user, HeaderData = columns, UserData = data };
        }

        // Returns true for AccountTypes where the folder-stat phase is either wasted work or expensive
        // per-mailbox opens on a mailbox that holds no user messages (shared, distribution, security,
        // dynamic-distribution, etc.).
        private static bool IsGroupLikeAccount(TalleRex.Providers.Base.HostedSolution.ExchangeAccountType accountType)
        {
            // The listed account types return true; every other type, including ordinary user
            // mailboxes, returns false.
            switch (accountType)
            {
                case TalleRex.Providers.Base.HostedSolution.ExchangeAccountType.DistributionList:
                case TalleRex.Providers.Base.HostedSolution.ExchangeAccountType.Group:
                case TalleRex.Providers.Base.HostedSolution.ExchangeAccountType.SecurityGroup:
                case TalleRex.Providers.Base.HostedSolution.ExchangeAccountType.SharedMailbox:
                case TalleRex.Providers.Base.HostedSolution.ExchangeAccountType.Contact:
                case TalleRex.Providers.Base.HostedSolution.ExchangeAccountType.OnlineDynamicDistributionList:
                case TalleRex.Providers.Base.HostedSolution.ExchangeAccountType.PublicFolder:
                    return true;
                default:
                    return false;
            }
        }


        /// <summary>
        /// This lookup uses email only, with no UPN lookup first. It throws on each missing piece
        /// instead of returning null, and since there is no catch, errors are not written through
        /// WriteError.
        /// </summary>
        public BotUserLite GetUserDataLiteByEmail(string email)
        {
            var result = new BotUserLite();
            using var task = _taskManager.StartTask("BOT", "GetUserByEmail", email);
            // Find the user account in the database
            var dbAccount = _organizationController.GetAccountByEmail(email);
            if (dbAccount == null || LacksAccessToOrganization(dbAccount.ItemId))
            {
                throw new Exception($"No account found for email: {email}");
            }

            var org = _organizationController.GetOrganization(dbAccount.ItemId);
            if (org == null)
            {
                throw new Exception($"No organization found for account with ItemId: {dbAccount.ItemId}");
            }

            var o365 = _organizationController.GetOrganizationO365Settings(dbAccount.ItemId);
            if (o365 == null)
            {
                throw new Exception($"No O365 settings found for ItemId: {dbAccount.ItemId}");
            }

            // TenantId is nullable, so the result stays null when absent; otherwise the "D" format
            // gives the hyphenated form.
            result.TenantId = o365.TenantId?.ToString("D");

            // Unlike the bundle build, a failure in GetUserGeneralSettings is not caught here and
            // ends the call.
            var user = _organizationController.GetUserGeneralSettings(dbAccount.ItemId, dbAccount.AccountId);
            if (user == null)
            {
                throw new Exception($"No user general settings found for AccountId: {dbAccount.AccountId}");
            }

            result.AadUserId = user.AzureObjectId;
            if (user.Manager != null)
            {
                // The manager's UPN is preferred, and the primary email is used only when the UPN
                // is null.
                result.ManagerEmail = user.Manager.UserPrincipalName ?? user.Manager.PrimaryEmailAddress;
                result.ManagerAzureObjectId = user.Manager.AzureObjectId;
            }


            // The UPN is returned when present, so a match made by alias still reports the
            // account's UPN.
            result.Email = dbAccount.UserPrincipalName ?? dbAccount.PrimaryEmailAddress;
            return result;
        }

        /// <summary>
        /// Returns a lightweight profile (identity, contact, manager and on-premise password state)
        /// for the supplied email, cached for 15 minutes.
        /// </summary>
        public BotUserByEmailLite GetUserByEmailLite(string email)
        {
            // A null email throws on ToLowerInvariant below, before the try, so that failure is
            // not logged through WriteError.
            using var task = _taskManager.StartTask("BOT", "GetUserByEmailLite", email);

            string cacheKey = "BotUserByEmailLite2:" + email.ToLowerInvariant();
            // The cached value is a tuple of item id and profile, so access can be rechecked on
            // each hit without a new account query.
            if (_memoryCache.TryGetValue(cacheKey, out (int ItemId, BotUserByEmailLite Data) cached))
            {
                _taskManager.Write("Cache hit — returning cached lite profile.");
                // A caller without access gets null even though the entry stays cached for others.
                return LacksAccessToOrganization(cached.ItemId) ? null : cached.Data;
            }

            try
            {
                _taskManager.Write("Fetching dbAccount");
                OrganizationUser dbAccount = _organizationController.GetAccountByUserPrincipalName(email) ?? _organizationController.GetAccountByEmail(email);
                if (dbAccount == null || LacksAccessToOrganization(dbAccount.ItemId))
                {
                    _taskManager.WriteWarning($"No Active User found for upn/email: {email}");
                    return null;
                }

                OrganizationUser user = null;
                // A settings failure is tolerated, and every field derived from user then becomes
                // null.
                try
                {
                    user = _organizationController.GetUserGeneralSettings(dbAccount.ItemId, dbAccount.AccountId);
                }
                catch (Exception gsEx)
                {
                    _taskManager.WriteWarning($"GetUserGeneralSettings failed for AccountId {dbAccount.AccountId}: {gsEx.Message}");
                }
                // With user null, only AccountID and Email are filled. Booleans are rendered by
                // ToString as "True" or "False", and a default DateTime expiration counts as no
                // date; otherwise it is formatted as "yyyy-MM-dd HH:mm:ss".
                var result = new BotUserByEmailLite
                {
                    AccountID = dbAccount.AccountId.ToString(),
                    Email = dbAccount.UserPrincipalName ?? dbAccount.PrimaryEmailAddress,
                    AzureObjectID = user?.AzureObjectId,
                    DisplayName = user?.DisplayName,
                    FirstName = user?.FirstName,
                    LastName = user?.LastName,
                    JobTitle = user?.JobTitle,
                    Department = user?.Department,
                    Company = user?.Company,
                    Office = user?.Office,
                    PhoneNumber = user?.BusinessPhone,
                    MobilePhone = user?.MobilePhone,
                    Manager = user?.Manager?.DisplayName,
                    ManagerEmail = user?.Manager is not null ? user.Manager.UserPrincipalName ?? user.Manager.PrimaryEmailAddress : null,
                    DisableUser = user?.Disabled.ToString(),
                    AccountIsLockedOutOnPremise = user?.Locked.ToString(),
                    PasswordNeverExpiresOnPremise = user?.RealPasswordNeverExpires.ToString(),
                    PasswordExpirationDate = user == null || user.RealPasswordExpirationDateTime == default(DateTime)
                        ? null
                        : user.RealPasswordExpirationDateTime.ToString("yyyy-MM-dd HH:mm:ss"),
                };

                // The profile is cached even when general settings failed, so that partial result
                // is served until the 15 minutes run out.
                _memoryCache.Set(cacheKey, (dbAccount.ItemId, result), TimeSpan.FromMinutes(15));
                _taskManager.Write($"Lite profile built and cached for {result.Email}.");
                return result;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
                throw;
            }
        }

        /// <summary>
        /// The account is resolved by Azure object id through the Exchange controller. No match, no
        /// access or a non-O365 account returns null, while missing settings throw, are logged and
        /// are rethrown.
        /// </summary>
        public BotUserLite GetUserDataLiteByAadId(string aadId)
        {
            var result = new BotUserLite();
            using var task = _taskManager.StartTask("BOT", "LookupEmailFromAadId", aadId);
            try
            {
                _taskManager.Write($"Fetching dbAccount by Azure AD Object ID {aadId}");
                ExchangeAccount dbAccount = _exchangeServerController.GetAccountByAzureObjectId(aadId);
                if (dbAccount == null || LacksAccessToOrganization(dbAccount.ItemId))
                {
                    _taskManager.WriteWarning($"No Active User found for Azure AD Object ID: {aadId}");
                    return null;
                }
                else if (!dbAccount.IsO365Account)
                {
                    // Non-O365 accounts get null rather than an exception, so callers cannot tell
                    // this apart from not found.
                    _taskManager.Write($"Account {dbAccount.AccountId} ({dbAccount.UserPrincipalName}) for Azure AD ID {aadId} is not O365 Account");
                    return null;
                }
                // O365 settings are required here; their absence throws rather than yielding a
                // partial result.
                var o365 = _organizationController.GetOrganizationO365Settings(dbAccount.ItemId);
                if (o365 == null)
                {
                    throw new Exception($"No O365 settings found for ItemId: {dbAccount.ItemId}");
                }

                result.TenantId = o365.TenantId?.ToString("D");

                // Here general settings must exist; a null result throws instead of leaving fields
                // empty.
                var user = _organizationController.GetUserGeneralSettings(dbAccount.ItemId, dbAccount.AccountId);
                if (user == null)
                {
                    throw new Exception($"No user general settings found for AccountId: {dbAccount.AccountId}");
                }

                result.AadUserId = user.AzureObjectId;
                if (user.Manager != null)
                {
                    result.ManagerEmail = user.Manager.UserPrincipalName ?? user.Manager.PrimaryEmailAddress;
                    result.ManagerAzureObjectId = user.Manager.AzureObjectId;
                }

                // As in the email variant, the UPN is preferred over the primary email address.
                result.Email = dbAccount.UserPrincipalName ?? dbAccount.PrimaryEmailAddress;
                return result;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
                throw;
            }
        }

        /// <summary>
        /// No match or no access returns an empty array rather than null or an exception.
        /// </summary>
        public TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceInfo[] GetUserDevices(string email)
        {
            try
            {
                // The task scope is declared inside the try, so it is disposed when the try block
                // exits, before the catch's WriteError runs.
                using var task = _taskManager.StartTask("BOT", "GetUserDevices", email);
                // Find the user account in the database
                var dbAccount = _organizationController.GetAccountByUserPrincipalName(email) ?? _organizationController.GetAccountByEmail(email);
                if (dbAccount == null || LacksAccessToOrganization(dbAccount.ItemId))
                {
                    return [];
                }

                _taskManager.Write($"Fetching account {dbAccount.AccountId} devices");
                // The device array may be null; the log line guards against that, but the null is
                // returned as is.
                var devices = _windowsAgentController.GetDevicesByAccountId(dbAccount.AccountId);
                _taskManager.Write($"Found {devices?.Length ?? 0} devices: " + string.Join(", ", (devices ?? []).Select(d => $"{d.ID} ({d.Name})")));

                return devices;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
                throw;
            }
        }

        /// <summary>
        /// Returns one dictionary per header column, in header order, each with the keys
        /// field_description and value.
        /// </summary>
        public async Task<List<Dictionary<string, string>>> GetUserByEmail(string email)
        {
            using var task = _taskManager.StartTask("BOT", "GetUserByEmail", email);
            try
            {
                // Reuses the same 30-minute memory-cached, per-email-deduplicated warm slot as
                // get_user_detailed_data_by_email, so an agent calling both tools in a row only pays
                // for the heavy GetUsersListReportData once.
                var bundle = await GetUserReportBundleAsync(email);
                if (bundle == null)
                {
                    return null;
                }

                _taskManager.Write("Transforming final data");
                // Use the human-readable field mapping here (vs. the UserReportModel property-name
                // mapping the other BOT tool uses).
                List<Dictionary<string, string>> result = new List<Dictionary<string, string>>(bundle.HeaderData.Length);
                for (int i = 0; i < bundle.HeaderData.Length; i++)
                {
                    string columnName = bundle.HeaderData[i];
                    // A column missing from _userReportFieldMapping keeps its raw header name, so
                    // no column is dropped, unlike the typed variant.
                    string readableFieldName = _userReportFieldMapping.TryGetValue(columnName, out string mapped) ? mapped : columnName;
                    result.Add(new Dictionary<string, string>
                    {
                        { "field_description", readableFieldName },
                        { "value", bundle.UserData[i] }
                    });
                }

                return result;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
                throw;
            }
        }
    }
}
