/*
 * Resolves chat-bot callers to Office 365 accounts and gathers their recent sign-in, audit and
 * mailbox-rule data for tickets. Each lookup follows one pattern: fetch the account, drop it if it
 * is missing or sits in an organization the security context cannot reach, then require an O365
 * account with a UserPrincipalName, returning null otherwise. UploadUserLogsInBackground caches a
 * UserLogs entry under a new task id and returns that id at once. A detached task then fills the
 * entry, and GetUserLogsStatus reads it back from the memory cache. Fetched sign-in and audit data
 * is cached per lower-cased UPN behind a per-key semaphore, so concurrent requests for one user
 * fetch only once. The file also maps board routing rules onto board objects and reads check-in
 * policy settings with defaults.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.AgentModel;
using TalleRex.EnterpriseServer.Base.Bot;
using TalleRex.EnterpriseServer.Base.Bot.Policy;
using TalleRex.EnterpriseServer.Base.Common.Extensions;
using TalleRex.EnterpriseServer.Base.TicketBoardRouting;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.ConnectWise;
using TalleRex.EnterpriseServer.Code.ExchangeOnline;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.TicketBoardRouting;
using TalleRex.EnterpriseServer.Code.UnifiedAuditLogReport;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using Microsoft.Extensions.Caching.Memory;
using TalleRex.Core.Server.Client;
using Microsoft.Extensions.Logging;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.SchedulerTasks;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.Bot
{
    public partial class BotController : IBotController
    {
        /// <summary>
        /// Returns the model id stored under settingKey when it parses as an integer and matches
        /// one of agentModels; otherwise it falls back to the model flagged IsDefault. For example,
        /// a stored "7" with models 3 and 7 gives 7, while "9" or "abc" gives the default's id.
        /// First throws if no model is marked default, which includes an empty list.
        /// </summary>
        private static int GetValidAgentModelId(UserSettings policy, string settingKey, List<AgentModelSettingsExt> agentModels)
        {
            if (!int.TryParse(policy[settingKey], out int modelId) || !agentModels.Any(m => m.Id == modelId))
            {
                return agentModels.First(a => a.IsDefault).Id;
            }

            return modelId;
        }

        public async Task<List<RoutingRuleExt>> GetBoardRoutingSettings(int userId)
        {
            // Boards are fetched once and matched in memory for every rule. A rule whose board
            // identifier is absent from this list gets a null DestinationBoard, and such ids
            // simply drop out of SourceBoards without an error.
            var boards = _connectWiseController.GetBoards();
            var boardRoutingSettings = await _connectWiseTicketBoardRoutingController.GetBoardRoutingSettings(userId);
            
            // Each stored rule is copied field by field; only the board ids are replaced by the
            // board objects they identify.
            return boardRoutingSettings.RoutingRules.Select(rule => new RoutingRuleExt()
            {
                Id = rule.Id,
                Request = rule.Request,
                Validation = rule.Validation,
                CompanyIdentifier = rule.CompanyIdentifier,
                DestinationBoard = boards.FirstOrDefault(b => b.Identifier == rule.DestinationBoardId),
                SourceBoards = boards.Where(b => rule.SourceBoardIds.Contains(b.Identifier)).ToList(),
                SendToSocProcessor = rule.SendToSocProcessor
            }).ToList();
        }

        /// <summary>
        /// Gets check-in Telrivan settings for a user.
        /// </summary>
        /// <param name="userId">User ID</param>
        /// <returns>CheckInTelriVanSettings with default values for any unset properties</returns>
        public CheckInTelriVanSettings GetCheckInTelriVanSettings(int userId)
        {
            // A null policy means nothing is stored for this user, and the fixed defaults below
            // apply.
            UserSettings policy = _userController.GetUserSettings(userId, UserSettings.CHECK_IN_POLICY);

            if (policy == null)
            {
                return new CheckInTelriVanSettings
                {
                    EnableCheckOutReminder = false,
                    AllowEmojiReactionAsResponse = true, // Default to true
                    // Set defaults for new notification properties
                    EnableMissedCheckInNotification = false,
                    CheckInReminderResponseWaitTimeMinutes = 30,
                    EscalationDelayMinutes = TimeSpan.FromMinutes(15),
                    TelriVanEscalationAuthorizers = Array.Empty<int>()
                };
            }

            // Each value falls back to the same default as the null-policy branch when its key is
            // unset: false for the reminder and missed-check-in flags, true for emoji responses, a
            // 30-minute wait, and the text "00:15:00" parsed as a 15-minute escalation delay.
            return new CheckInTelriVanSettings
            {
                // Use helper method to parse boolean with default
                EnableCheckOutReminder = policy.GetBoolOrDefault(UserSettings.CHECK_IN_POLICY_ENABLE_CHECKOUT_REMINDER, false),
                AllowEmojiReactionAsResponse = policy.GetBoolOrDefault(UserSettings.CHECK_IN_POLICY_ALLOW_EMOJI_REACTION_AS_RESPONSE, true),
                
                // Populate new notification properties with defaults
                EnableMissedCheckInNotification = policy.GetBoolOrDefault(UserSettings.CHECK_IN_POLICY_ENABLE_MISSED_CHECK_IN_NOTIFICATION, false),
                CheckInReminderResponseWaitTimeMinutes = policy.GetInt(UserSettings.CHECK_IN_POLICY_CHECK_IN_REMINDER_RESPONSE_WAIT_TIME_MINUTES, 30),
                EscalationDelayMinutes = TimeSpan.Parse(policy[UserSettings.CHECK_IN_POLICY_ESCALATION_DELAY_MINUTES] ?? "00:15:00"),
                TelriVanEscalationAuthorizers = policy.GetIntArray(UserSettings.CHECK_IN_POLICY_TELRIVAN_ESCALATION_AUTHORIZERS)
            };
        }

        /// <summary>
        /// Inverts the security context's organization check so each lookup can reject an account
        /// in one condition. It is applied to every account a lookup returns and to cached task
        /// results.
        /// </summary>
        private bool LacksAccessToOrganization(int itemId)
        {
            return !_securityContext.HasAccessToOrganization(itemId);
        }

        /// <summary>
        /// Looks up user email from Azure AD Object ID.
        /// </summary>
        /// <param name="aadId">Azure AD Object ID</param>
        /// <returns>User's UserPrincipalName (email) or null if not found</returns>
        public string LookupEmailFromAadId(string aadId)
        {
            // The task scope groups all log lines below under one BOT task tagged with the
            // looked-up id, and it is disposed on every return or throw.
            using (_taskManager.StartTask("BOT", "LookupEmailFromAadId", aadId))
            {
                try
                {
                    _taskManager.Write("Fetching dbAccount by Azure AD Object ID " + aadId);
                    // Lookup user by Azure AD Object ID
                    ExchangeAccount dbAccount = _exchangeServerController.GetAccountByAzureObjectId(aadId);
                    // A missing account and an account in an inaccessible organization get the
                    // same warning and the same null result, so the caller cannot tell them apart.
                    if (dbAccount == null || LacksAccessToOrganization(dbAccount.ItemId))
                    {
                        _taskManager.WriteWarning("No Active User found for Azure AD Object ID: " + aadId);
                        return null;
                    }

                    // Only O365 accounts yield an address; other account types return null with an
                    // informational line rather than a warning.
                    if (!dbAccount.IsO365Account)
                    {
                        _taskManager.Write($"Account {dbAccount.AccountId} ({dbAccount.UserPrincipalName}) for Azure AD ID {aadId} is not O365 Account");
                        return null;
                    }

                    var email = dbAccount.UserPrincipalName;
                    if (email.IsNullOrEmpty()) 
                    {
                        _taskManager.WriteWarning("Account " + dbAccount.AccountId + " has no UserPrincipalName");
                        return null;
                    }
                    
                    _taskManager.Write("Found email: " + email + " for Azure AD Object ID: " + aadId);
                    return email;
                }
                catch (Exception exc)
                {
                    // Errors are logged to the task and rethrown, so callers see the original
                    // exception, while expected misses return null instead of throwing.
                    _taskManager.WriteError(exc);
                    throw;
                }
            }
        }

        /// <summary>
        /// Looks up user email from Account Name (sAMAccountName or UserPrincipalName).
        /// </summary>
        /// <param name="accountName">Account name (sAMAccountName or UserPrincipalName)</param>
        /// <returns>User's UserPrincipalName (email) or null if not found</returns>
        public string LookupEmailFromAccountName(string accountName)
        {
            using (_taskManager.StartTask("BOT", "LookupEmailFromAccountName", accountName))
            {
                try
                {
                    // An input of the form DOMAIN\name is reduced to the part after the backslash
                    // before the database lookup.
                    string samAccountName = SamAccountNameOf(accountName);

                    _taskManager.Write("Fetching dbAccount by Account Name " + samAccountName);
                    // Lookup user by Account Name
                    ExchangeAccount dbAccount = _exchangeServerController.GetAccountByAccountNameWoId(samAccountName);
                    if (dbAccount == null)
                    {
                        _taskManager.WriteWarning("No Active User found for Account Name: " + samAccountName);
                        return null;
                    }

                    // The no-access case logs the raw input name rather than the reduced one, but
                    // like the missing case it returns null.
                    if (LacksAccessToOrganization(dbAccount.ItemId))
                    {
                        _taskManager.WriteWarning("No Active User found for account name: " + accountName);
                        return null;
                    }

                    // The O365 and UPN checks are shared with the organization-scoped lookup
                    // through O365EmailOf.
                    return O365EmailOf(dbAccount, samAccountName);
                }
                catch (Exception exc)
                {
                    _taskManager.WriteError(exc);
                    throw;
                }
            }
        }

        /// <summary>
        /// Looks up user email from Account Name scoped to a specific organization by ID.
        /// </summary>
        public string LookupEmailFromAccountNameByOrg(int orgItemId, string accountName)
        {
            using (_taskManager.StartTask("BOT", "LookupEmailFromAccountNameByOrg", accountName, orgItemId))
            {
                try
                {
                    // Access is checked before any lookup, and non-positive ids are rejected
                    // outright, so an organization outside the caller's scope never reaches the
                    // database query.
                    if (orgItemId <= 0 || LacksAccessToOrganization(orgItemId))
                    {
                        _taskManager.WriteWarning($"No access to organization {orgItemId}; not looking up account name {accountName}");
                        return null;
                    }

                    string samAccountName = SamAccountNameOf(accountName);
                    // A null or empty name returns null without logging.
                    if (samAccountName.IsNullOrEmpty())
                    {
                        return null;
                    }

                    _taskManager.Write($"Fetching dbAccount by Account Name {samAccountName} in organization {orgItemId}");
                    // The result needs no separate access check because the search is confined to
                    // an organization already checked above.
                    ExchangeAccount dbAccount = _exchangeServerController.GetAccountByAccountNameInOrg(orgItemId, samAccountName);
                    if (dbAccount == null)
                    {
                        _taskManager.WriteWarning($"No Active User found for Account Name: {samAccountName} in organization {orgItemId}");
                        return null;
                    }

                    return O365EmailOf(dbAccount, samAccountName);
                }
                catch (Exception exc)
                {
                    _taskManager.WriteError(exc);
                    throw;
                }
            }
        }

        private string SamAccountNameOf(string accountName)
        {
            if (accountName?.Contains("\\") == true)
            {
                var parts = accountName.Split('\\');
                if (parts.Length == 2)
                {
                    _taskManager.Write("Extracted SAM account name: " + parts[1] + " from " + accountName);
                    return parts[1];
                }
            }

            return accountName;
        }

        /// <summary>
        /// Returns the account's UserPrincipalName only when the account is O365 and the UPN is
        /// non-empty, otherwise null; samAccountName appears only in log lines.
        /// </summary>
        private string O365EmailOf(ExchangeAccount dbAccount, string samAccountName)
        {
            if (!dbAccount.IsO365Account)
            {
                _taskManager.Write($"Account {dbAccount.AccountId} ({dbAccount.UserPrincipalName}) for Account Name {samAccountName} is not O365 Account");
                return null;
            }

            var email = dbAccount.UserPrincipalName;
            if (email.IsNullOrEmpty())
            {
                _taskManager.WriteWarning("Account " + dbAccount.AccountId + " has no UserPrincipalName");
                return null;
            }

            _taskManager.Write("Found email: " + email + " for Account Name: " + samAccountName);
            return email;
        }

        /// <summary>
        /// Will check the user status in Azure AD directory and update the status in CYNEDEX.
        /// </summary>
        public async Task<SyncAadUserToCynedexModel> SyncAadUserToCynedex(string email)
        {
            // The declaration-form using keeps the task open until the method returns, including
            // across the awaits below.
            using var task = _taskManager.StartTask("BOT", "SyncAzureUserToCynedex", email);
            try
            {
                // The early exits below return this object exactly as constructed, without setting
                // any of its flags.
                var result = new SyncAadUserToCynedexModel();
                
                _taskManager.Write("Fetching dbAccount by email " + email);
                // The UPN match is tried first and the email address only as a fallback. An input
                // that matches one user's UPN and another user's email therefore resolves to the
                // UPN owner.
                var dbAccount = _organizationController.GetAccountByUserPrincipalName(email)
                    ?? _organizationController.GetAccountByEmail(email);

                if (dbAccount == null || LacksAccessToOrganization(dbAccount.ItemId))
                {
                    _taskManager.WriteWarning("No Active User found for upn/email: " + email);
                    return result;
                }
                if (!dbAccount.IsO365Account)
                {
                    _taskManager.Write($"Account {dbAccount.AccountId} ({dbAccount.UserPrincipalName}) for {email} is not 0365 Account");
                    return result;
                }

                _taskManager.Write($"Fetching AAD User for account id {dbAccount.AccountId} ({dbAccount.UserPrincipalName}) from org {dbAccount.ItemId}");
                result.UserFoundInAad = true; // At this point the user exists in AAD which confirms the flag.
                var mos = _microsoftOnlineServiceUtils.GetMicrosoftOnlineService(out var settings, dbAccount.ItemId);
                // The Azure object id is preferred for the directory query; the UPN is used only
                // when no object id is stored.
                var userIdentifier = (dbAccount.AzureObjectId.IsNullOrEmpty()) ? dbAccount.UserPrincipalName : dbAccount.AzureObjectId;
                var azureAdUser = await mos.GetAADUserAsync(settings, userIdentifier);
                // A directory miss throws instead of returning the partly filled result; the catch
                // below logs the exception and rethrows it.
                if (azureAdUser == null)
                {
                    throw new InvalidOperationException($"Can't find AAD User by identifier " + userIdentifier);
                }

                _taskManager.Write($"AAD User Id {azureAdUser.Id} has AccountEnabled = {azureAdUser.AccountEnabled}.");
                result.DisabledInAad = !azureAdUser.AccountEnabled;
                var cynedexUser = _organizationController.GetUserGeneralSettings(dbAccount.ItemId, dbAccount.AccountId);
                _taskManager.Write($"Cynedex user Disabled = {cynedexUser.Disabled}.");
                result.DisabledInCynedex = cynedexUser.Disabled;
                // The sync only goes one way. A user disabled in the directory but enabled locally
                // is disabled by account name and flagged ForceDisabledInCynedex, while a user
                // enabled in the directory is never re-enabled here. DisabledInCynedex keeps the
                // state read before this change.
                if (!azureAdUser.AccountEnabled && !cynedexUser.Disabled)
                {
                    _taskManager.Write($"Disabling user {dbAccount.AccountId}.");
                    _organizationController.DisableUser(dbAccount.ItemId, dbAccount.AccountName);
                    result.ForceDisabledInCynedex = true;
                }

                return result;
            }
            catch (Exception exc)
            {
                _taskManager.WriteError(exc);
                throw;
            }
        }

        /// <summary>
        /// Starts uploading user logs in the background and returns the task ID (which is used to query the status).
        /// </summary>
        public string UploadUserLogsInBackground(int ticketId, string email)
        {
            using (_taskManager.StartTask("BOT", "UploadUserLogs", email))
            {
                // The task id is a fresh GUID string. It forms the cache key and is what the
                // caller later passes to GetUserLogsStatus.
                var userLogs = new UserLogs { TaskId = Guid.NewGuid().ToString() };
                _taskManager.Write("Background task " + userLogs.TaskId + " will be started for " + email);
                _taskManager.Write("Fetching dbAccount by email " + email);
                var dbAccount = _organizationController.GetAccountByUserPrincipalName(email)
                    ?? _organizationController.GetAccountByEmail(email);

                // When the account cannot be used, null is returned instead of a task id, so no
                // background work starts and nothing is cached.
                if (dbAccount == null || LacksAccessToOrganization(dbAccount.ItemId))
                {
                    _taskManager.WriteWarning("No Active User found for upn/email: " + email);
                    return null;
                }
                if (!dbAccount.IsO365Account)
                {
                    _taskManager.Write($"Account {dbAccount.AccountId} ({dbAccount.UserPrincipalName}) for {email} is not 0365 Account");
                    return null;
                }

                // ItemId is stored so GetUserLogsStatus can repeat the organization access check
                // when the entry is read back.
                userLogs.ItemId = dbAccount.ItemId;
                TimeSpan cacheLife = TimeSpan.FromHours(24);
                var cacheKey = "UserLogs_" + userLogs.TaskId;
                // The entry is cached before the background task starts, so a status query right
                // after this method returns finds it with IsCompleted not yet set by this code.
                // Each later Set renews the 24-hour lifetime.
                _memoryCache.Set(cacheKey, userLogs, cacheLife);

                // The online-service proxy, its settings and the ticket API client are obtained
                // here on the calling thread and captured by the background closure.
                var mos = _microsoftOnlineServiceUtils.GetMicrosoftOnlineService(out var settings, dbAccount.ItemId);
                var client = _connectWiseController.GetConnectWiseApiClient();
                // The task is started without being awaited and its Task is discarded. Progress
                // and outcome reach the caller only through the cached UserLogs object.
                _ = Task.Run(async () =>
                {
                    try
                    {
                        using var task = _taskManager.StartTask("BOT", "UploadUserLogsBackground", email);
                        _taskManager.Write("Background task " + userLogs.TaskId + " started for email " + email);

                        // Sign-in and audit data come from the shared per-user cache, so repeated
                        // uploads for one user within that cache's lifetime reuse one fetch.
                        // Mailbox rules are fetched fresh on every run.
                        var emailData = await GetOrFetchUserLogsEmailDataAsync(dbAccount, mos, settings);
                        userLogs.SignInLogs = emailData.SignInLogs;

                        userLogs.AuditLogRecords = emailData.AuditLogRecords;
                        userLogs.MailboxRules = GetExchangeOnlineMailboxAssociatedRules(dbAccount);
                        _taskManager.Write($"Using {userLogs.SignInLogs?.Length ?? 0} sign-in logs and {userLogs.AuditLogRecords?.Count ?? 0} audit log records for ticketId {ticketId}.");
                        _taskManager.Write($"Fetched {userLogs.MailboxRules?.Count ?? 0} mailbox rules");
                        
                        _taskManager.Write($"Generating 3 excel reports for ticketId: {ticketId}");
                        // All audit records go into a single report section, which is passed with
                        // false and the Graph API log version to the report generator.
                        var auditData = new List<UnifiedAuditLogReportData> { new UnifiedAuditLogReportData { AuditLogRecords = userLogs.AuditLogRecords.ToArray() } };
                        var versionType = LogVersion.GraphApi;
                        var file = _auditLogReportTaskLogic.GenerateReport(auditData, false, versionType);
                        var fileName = $"UnifiedAuditLogs-{email}-{ticketId}.xlsx";
                        _taskManager.Write($"Uploading {fileName} ({file.Length} bytes) to ticketId: {ticketId}");
                        // The three uploads run one after another to the same ticket, each an xlsx
                        // named with the email and ticket id. A failure in any of them skips the
                        // rest and lands in the catch below.
                        await _connectWiseController.UploadDocument(ticketId, file, fileName,
                            "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", client);
                            
                        byte[] signInLogsExcel = GetSignInReport(userLogs.SignInLogs);
                        var signInLogsExcelName = $"SignInLogs-{email}-{ticketId}.xlsx";
                        _taskManager.Write($"Uploading {signInLogsExcelName} ({signInLogsExcel.Length} bytes) to ticketId: {ticketId}");
                        await _connectWiseController.UploadDocument(ticketId, signInLogsExcel, signInLogsExcelName,
                            "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", client);
                            
                        var mailboxRulesExcel = GetMailboxRulesReport(userLogs.MailboxRules);
                        var mailboxRulesName = $"MailboxRules-{email}-{ticketId}.xlsx";
                        _taskManager.Write($"Uploading {mailboxRulesName} ({mailboxRulesExcel.Length} bytes) to ticketId: {ticketId}");
                        await _connectWiseController.UploadDocument(ticketId, mailboxRulesExcel, mailboxRulesName,
                            "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", client);
                            
                        _taskManager.Write($"Successfully uploaded 3 documents for ticketId: {ticketId}");

                        _taskManager.Write("Chunking log data for AI analysis (max 800000 chars per chunk)");
                        // Chunking runs only after all three uploads have succeeded.
                        ChunkResult(userLogs);

                        userLogs.IsCompleted = true;
                        // Stores the same object again with the completion flag set, renewing its
                        // lifetime.
                        _memoryCache.Set(cacheKey, userLogs, cacheLife);
                        _taskManager.Write($"Background task {userLogs.TaskId} completed successfully. Cached with key {cacheKey} (TTL: {cacheLife})");
                    }
                    catch (Exception exc)
                    {
                        // On failure the entry is still marked completed and the exception is
                        // stored in Error. A poller can then stop waiting and read the error.
                        _taskManager.WriteError(exc, $"UploadUserLogs error for task {userLogs.TaskId}, email {email}, ticketId {ticketId}");
                        userLogs.IsCompleted = true;
                        userLogs.Error = exc;
                        _memoryCache.Set(cacheKey, userLogs, cacheLife);
                        _taskManager.Write("Background task " + userLogs.TaskId + " failed. Error cached with key " + cacheKey);
                    }
                });
                // The id is returned while the background work may still be running.
                return userLogs.TaskId;
            }
        }

        /// <summary>
        /// Uploads ThreadHunting Query Excel Data to the ticket.
        /// </summary>
        public async Task UploadThreadHuntingQueryData(int ticketId, ThreadHuntingQueryExcelData data)
        {
            // The try wraps the task scope, so the error is logged after the scope has been
            // disposed and is then rethrown.
            try
            {
                using (_taskManager.StartTask("BOT", "UploadThreadHuntingQueryData", ticketId))
                {
                    _taskManager.Write("Generating excel report");
                    byte[] file = GetHuntingQueryReport(data);
                    _taskManager.Write("Generated excel report");

                    // Query names longer than 50 characters are cut to their first 50 to bound the
                    // file name. A null name leaves an empty segment, giving for example
                    // "HuntingQuery--42.xlsx".
                    var trimmedQueryName = data.QueryName?.Length > 50
                        ? data.QueryName.Substring(0, 50)
                        : data.QueryName;
                        
                    await _connectWiseController.UploadDocument(ticketId, file, $"HuntingQuery-{trimmedQueryName}-{ticketId}.xlsx",
                        "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", null);

                    _taskManager.Write($"Successfully uploaded Hunting Query Results to document for ticketId: {ticketId}");
                }
            }
            catch (Exception e)
            {
                _taskManager.WriteError(e, "UploadThreadHuntingQueryData error");
                throw;
            }
        }

        /// <summary>
        /// Gets status for a user logs task.
        /// </summary>
        public UserLogs GetUserLogsStatus(string taskId)
        {
            // Returns the cached entry only if it exists and the caller can access its
            // organization; an unknown, expired or out-of-scope task id all give null.
            UserLogs userLogs = _memoryCache.Get<UserLogs>("UserLogs_" + taskId);
            if (userLogs != null && !LacksAccessToOrganization(userLogs.ItemId))
            {
                return userLogs;
            }

            return null;
        }

        /// <summary>
        /// Returns sign-in and audit data for one account, fetching at most once per key while the
        /// cached entry lives. It uses double-checked caching: a lock-free cache read, then a
        /// per-key semaphore, then a second read before fetching.
        /// </summary>
        private async Task<UserLogsEmailData> GetOrFetchUserLogsEmailDataAsync(
            OrganizationUser dbAccount,
            MicrosoftOnlineServicesProxy mos,
            OrganizationO365Settings settings)
        {
            // Lower-casing makes UPNs that differ only in case share one cache entry and one
            // semaphore. An account without a UPN is keyed by its own ids instead.
            var emailKey = dbAccount.UserPrincipalName.IsNullOrEmpty()
                ? $"account:{dbAccount.ItemId}:{dbAccount.AccountId}"
                : dbAccount.UserPrincipalName.ToLowerInvariant();
            var cacheKey = $"UserLogsEmailData:{emailKey}";

            if (_memoryCache.TryGetValue(cacheKey, out UserLogsEmailData cached))
            {
                _taskManager.Write($"UserLogsEmailData: cache hit for {emailKey}, reusing fetched data.");
                return cached;
            }

            // One SemaphoreSlim per key, created on first use, lets a single fetch run at a time
            // for that user, while requests for different users do not block each other.
            var semaphore = UserLogsDataSemaphores.GetOrAdd(emailKey, _ => new SemaphoreSlim(1, 1));

            _taskManager.Write($"UserLogsEmailData: waiting for slot for {emailKey}.");
            await semaphore.WaitAsync();
            try
            {
                // Re-check cache after acquiring the lock; another request may have fetched while we waited.
                if (_memoryCache.TryGetValue(cacheKey, out UserLogsEmailData cachedAfterWait))
                {
                    _taskManager.Write($"UserLogsEmailData: cache hit (after wait) for {emailKey}, reusing fetched data.");
                    return cachedAfterWait;
                }

                var emailData = new UserLogsEmailData();

                _taskManager.Write($"Fetching SignInLogs for account id {dbAccount.AccountId} ({dbAccount.UserPrincipalName}) from org {dbAccount.ItemId}");
                emailData.SignInLogs = await GetSignInLogsAsync(mos, dbAccount, settings);
                _taskManager.Write($"Fetched {emailData.SignInLogs?.Length ?? 0} sign-in logs");

                _taskManager.Write($"Fetching AuditLogRecords for account id {dbAccount.AccountId} ({dbAccount.UserPrincipalName}) from org {dbAccount.ItemId}");
                // Audit records are fetched after the sign-in logs finish, still while the
                // semaphore is held.
                emailData.AuditLogRecords = GetAuditLogRecords(mos, dbAccount, settings);
                _taskManager.Write($"Fetched {emailData.AuditLogRecords?.Count ?? 0} audit log records");

                // Only a finished fetch is cached; if it throws, nothing is stored and the next
                // waiter repeats the fetch. An empty sign-in array from a caught error is cached
                // like any other result.
                _memoryCache.Set(cacheKey, emailData, UserLogsDataCacheTtl);
                return emailData;
            }
            finally
            {
                // Releasing in finally frees the slot on every path, including the cache-hit
                // return and exceptions.
                semaphore.Release();
            }
        }

        /// <summary>
        /// Fetches the last seven days of sign-ins for the account's UPN, newest first; entries
        /// without a timestamp count as MinValue and sort last. Any error is logged and yields an
        /// empty array rather than failing the caller.
        /// </summary>
        private async Task<SignInLogModel[]> GetSignInLogsAsync(MicrosoftOnlineServicesProxy mos, OrganizationUser dbAccount, OrganizationO365Settings settings)
        {
            try
            {
                // Timeouts happen here, so use a longer timeout than the default one.
                mos.Timeout = TimeSpan.FromMinutes(30);

                // TenantId is nullable, and .Value throws when it is unset, which the catch turns
                // into an empty result. The "D" format writes the GUID as hex digit groups joined
                // by hyphens.
                var tenantId = settings.TenantId.Value.ToString("D");

                var signInLogs = await mos.GetSignInLogsBetaAsync(tenantId, dbAccount.UserPrincipalName, DateTimeOffset.UtcNow.AddDays(-7), DateTimeOffset.UtcNow);
                return signInLogs.OrderByDescending(l => l.CreatedDateTime ?? DateTimeOffset.MinValue).ToArray();
            }
            catch (Exception exc)
            {
                _taskManager.WriteError(exc, "GetSignInLogsAsync error");
                return Array.Empty<SignInLogModel>();
            }
        }

        /// <summary>
        /// Requests audit logs from seven days ago to today, both dates on the local clock and
        /// passed through the day-boundary extensions, matching either the object id or the UPN.
        /// The results are ordered newest first, and errors are logged and return an empty list.
        /// </summary>
        private List<ExchangeOnlineUnifiedAuditLog> GetUnifiedAuditLogs(OrganizationUser dbAccount)
        {
            try
            {
                GetUnifiedAuditLogsRequest req = new()
                {
                    StartDate = DateTime.Now.AddDays(-7).ResetTimeToStartOfDay(),
                    EndDate = DateTime.Now.ResetTimeToEndOfDay(),
                    UserIds = new List<string> { dbAccount.AzureObjectId, dbAccount.UserPrincipalName }
                };

                return _exchangeOnlineController.GetUnifiedAuditLogs(dbAccount.ItemId, req).OrderByDescending(l => l.CreationDate).ToList();
            }
            catch (Exception exc)
            {
                _taskManager.WriteError(exc, "GetUnifiedAuditLogs error");
                return new List<ExchangeOnlineUnifiedAuditLog>();
            }
        }
    }
}
