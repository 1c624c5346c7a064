/*
 * Serves an organization's identity-risk data: risk detections, risky sign-ins and risky users are
 * fetched through the Microsoft Online services utility, and the query methods run inside a task
 * wrapper. A user counts as risky while a ConnectWiseRiskDetectionTickets row with their
 * AzureObjectId has UserIsRisky set. The risky checks read that flag, and closing a user's risk
 * tickets clears it. Ticket creation and closing turn any failure into a BusinessErrorException
 * that carries the task code. Incident marking only writes its errors to the task log. The
 * remaining methods pass sensitivity-label and Azure user-sync work to the tenant proxy and manage
 * the stored delta-sync state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Graph;
using TalleRex.Base.Defer;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Azure.AzureSecurity;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.ObjectAuditLog;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.ObjectAuditLog;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.SensitivityLabels;
using TalleRex.Providers.Base.ResultObjects;
using NodaTime;
using MicrosoftAzureAD = TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;

public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
{
    /// <summary>
    /// Passes the optional day window and the error-log suppression flag straight to the task
    /// wrapper and the utility. A null window is forwarded unchanged, so the utility decides what
    /// range it means.
    /// </summary>
    public List<RiskDetection> GetRiskDetections(int itemId, int? startWithinLastXDays, bool suppressErrorLog = false)
    {
        // Starts as an empty list, so callers get an empty list rather than null if the delegate
        // never assigns a value.
        var result = new List<RiskDetection>();

        _taskManager.RunActionInsideTask(MicrosoftOnlineServices, "GET_RISK_DETECTIONS", () =>
        {
            result = _microsoftOnlineServiceUtils.Value.GetAzureADRiskDetections(itemId, startWithinLastXDays);
        }, suppressErrorLog);

        return result;
    }

    public List<RiskDetection> GetRiskDetectionsForUser(int itemId, int accountId)
    {
        var account = _exchangeServerController.Value.GetAccount(itemId, accountId);
        // Detections are looked up by Azure object id. A missing account or an account with no
        // object id returns an empty list before any task is started.
        if (string.IsNullOrEmpty(account?.AzureObjectId))
        {
            return new List<RiskDetection>();
        }

        var result = new List<RiskDetection>();

        _taskManager.RunActionInsideTask(MicrosoftOnlineServices, "GET_RISK_DETECTIONS_FOR_USER", () =>
        {
            // The per-user lookup always asks for the last 180 days, whatever window the
            // organization-wide call uses.
            result = _microsoftOnlineServiceUtils.Value.GetAzureADRiskDetections(itemId, 180, account.AzureObjectId);
        });

        return result;
    }

    public List<RiskDetection> GetRiskDetectionsFiltered(int itemId)
    {
        // Collects the package owner's policy together with the organization's security settings
        // and override flag. No day window is sent (null), and the override flag is passed as
        // usePolicy.
        var riskDetectionPolicy = GetRiskDetectionPolicy(itemId, out var securitySettings, out var policyOverriden);

        var result =  new List<RiskDetection>();
        _taskManager.RunActionInsideTask(MicrosoftOnlineServices, "GET_RISK_DETECTIONS_FILTERED", () =>
        {
            result = _microsoftOnlineServiceUtils.Value.GetAzureADRiskDetections(itemId, null, riskDetectionPolicy: riskDetectionPolicy, securitySettings: securitySettings, usePolicy: policyOverriden);
        });
        return result;
    }

    /// <summary>
    /// Always returns the policy from the package owner's user settings, even when the organization
    /// overrides it. Callers use the out values to decide which one applies.
    /// </summary>
    public RiskDetectionPolicy GetRiskDetectionPolicy(int itemId, out OrganizationAzureSecuritySettings securitySettings, out bool policyOverriden)
    {
        // Step 1: Get global policy settings
        var organization = _organizationController.Value.GetOrganization(itemId);
        var package = _packageController.Value.GetPackage(organization.PackageId);
        var riskDetectionPolicy = new RiskDetectionPolicy(_userController.Value.GetUserSettings(package.UserId, UserSettings.RISK_DETECTION_POLICY));

        // Step 2: Check if organization has policy override
        securitySettings = _organizationController.Value.GetOrganizationAzureSecuritySettings(itemId);
        // securitySettings can be null. Comparing with true makes a null settings object or a null
        // flag count as not overridden.
        policyOverriden = securitySettings?.OverrideRiskDetectionPolicy == true;
        return riskDetectionPolicy;
    }

    /// <summary>
    /// Same lookup as step 1 of the overload above, without reading the organization's security
    /// settings.
    /// </summary>
    public RiskDetectionPolicy GetRiskDetectionPolicy(int itemId)
    {
        var organization = _organizationController.Value.GetOrganization(itemId);
        var package = _packageController.Value.GetPackage(organization.PackageId);
        return new RiskDetectionPolicy(_userController.Value.GetUserSettings(package.UserId, UserSettings.RISK_DETECTION_POLICY));
    }

    /// <summary>
    /// The requested risk states and the day window are forwarded unchanged to the utility.
    /// </summary>
    public List<RiskySignIn> GetRiskySignIns(int itemId, int? startWithinLastXDays, RiskySignInRiskState[] riskStates, bool suppressErrorLog = false)
    {
        var result = new List<RiskySignIn>();

        _taskManager.RunActionInsideTask(MicrosoftOnlineServices, "GET_RISKY_SIGN_INS", () =>
        {
            result = _microsoftOnlineServiceUtils.Value.GetAzureADRiskySignIns(itemId, startWithinLastXDays, riskStates);
        }, suppressErrorLog);

        return result;
    }

    /// <summary>
    /// The asynchronous lookups below follow one pattern: they return null unless the awaited
    /// delegate assigns a result.
    /// </summary>
    public async Task<RiskySignIn> GetRiskySignIn(int itemId, string id)
    {
        RiskySignIn result = null;

        await _taskManager.RunActionInsideTaskAsync(MicrosoftOnlineServices, "GET_RISKY_SIGN_IN", async () =>
        {
            result = await _microsoftOnlineServiceUtils.Value.GetAzureADRiskySignInById(itemId, id);
        });

        return result;
    }

    public async Task<RiskyUserModel> GetRiskyUser(int itemId, string id)
    {
        RiskyUserModel result = null;

        await _taskManager.RunActionInsideTaskAsync(MicrosoftOnlineServices, "GET_RISKY_USER", async () =>
        {
            result = await _microsoftOnlineServiceUtils.Value.GetRiskyUser(itemId, id);
        });

        return result;
    }

    public async Task<RiskDetection> GetRiskyDetection(int itemId, string id)
    {
        RiskDetection result = null;

        await _taskManager.RunActionInsideTaskAsync(MicrosoftOnlineServices, "GET_RISKY_DETECTION", async () =>
        {
            result = await _microsoftOnlineServiceUtils.Value.GetRiskyDetection(itemId, id);
        });

        return result;
    }

    /// <summary>
    /// Gathers the organization, its security settings, the package, the package owner, the user's
    /// account and the ticketing settings. It then builds a Manual risk ticket and lets the sync
    /// service create or update it inside its own transaction. Every step shares the try block, so
    /// any failure ends the method.
    /// </summary>
    public void CreateRiskTicketForOrganizationUser(int itemId, int accountId, string riskDescription)
    {
        using (_taskManager.StartTask(MicrosoftOnlineServices, "CREATE_RISKY_TICKET"))
        {
            try
            {
                // Get organization
                var organization = _organizationController.Value.GetOrganization(itemId, true);

                // Get organization security settings
                var settings = _organizationController.Value.GetOrganizationAzureSecuritySettings(itemId);

                // Get package
                var package = _packageController.Value.GetPackage(organization.PackageId);

                // Get package owner
                var user = _userController.Value.GetUser(package.UserId);

                // get exchange account
                var account = _exchangeServerController.Value.GetAccount(itemId, accountId);

                // The organization's ticketing settings are resolved from the global policy
                // settings, and they supply board, type, subtype, priority and budget values for
                // the ticket.
                var cwSettings = _connectWiseSyncService.GetConnectWiseSettingsForOrganization(itemId, _connectWisePolicy.GetSettings());

                // create ticket
                ConnectWiseApiCreateTicketModel ticket = new()
                {
                    Summary = "Risky User - " + account.UserPrincipalName,
                    InitialDescription = BuildRiskInitialDescription(account, riskDescription),
                    CompanyIdentifier = user.ConnectWiseCompanyId,
                    BoardName = cwSettings.TicketRiskDetectionBoardName,
                    TypeName = cwSettings.TicketRiskDetectionTypeName,
                    SubTypeName = cwSettings.TicketRiskDetectionSubTypeName,
                    PriorityName = cwSettings.TicketIncidentPriorityMedium,
                    BudgetHours = cwSettings.TicketRiskDetectionBudgetHours,
                    ContactEmailAddress = settings?.ConnectWiseTicketContactEmailAddress
                };

                // The account's Azure object id is what the sync service receives as the user
                // logon name. Risk rows are keyed by this id elsewhere in the class.
                var userLogonName = account.AzureObjectId;
                var connectWiseApiClient = _connectWiseController.GetConnectWiseApiClient();

                // The context is created for this call and disposed when the try block ends. The
                // sync service receives it to run its transaction.
                using var dbContext = _dbContextFactory.Create();
                _connectWiseSyncService.CreateOrUpdateRiskyTicketWithTransaction(
                    itemId,
                    connectWiseApiClient,
                    dbContext,
                    userLogonName,
                    ticket,
                    RiskDetectionType.Manual,
                    string.Empty,
                    new ConnectWiseSyncTicketsInfoReportDataItem(),
                    cwSettings,
                    new ConnectWiseSyncTaskInputDataModel { NotEscalateAfterHours = false, TopTask = _taskManager.TopTask });

                // The audit entry is written only after the ticket call returns without throwing.
                _objectAuditLogController.Value.Log(ObjectAuditLogObjectType.OrganizationUser, accountId.ToString(CultureInfo.InvariantCulture), ObjectAuditLogActionType.Update, "Set Risky Users", new { riskDescription });
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);

                // The original exception is written to the task log first. Only its message
                // reaches the caller, wrapped with the CREATE_RISKY_TICKET code.
                throw new BusinessErrorException(new[]
                {
                    new BusinessError
                    {
                        Code = "CREATE_RISKY_TICKET",
                        Message = ex.Message
                    }
                });
            }
        }
    }

    /// <summary>
    /// Clears the risky flag on every flagged ticket row for the account's object id. Where a
    /// ticket's description carries the user marker, it also dismisses the user in the tenant. When
    /// auto-close is enabled, it moves the remote ticket to the configured close status.
    /// </summary>
    public void CloseRiskTicketForOrganizationUser(int itemId, int accountId)
    {
        using (_taskManager.StartTask(MicrosoftOnlineServices, "CLOSE_RISKY_TICKET"))
        {
            try
            {
                // get account
                var account = _exchangeServerController.Value.GetAccount(itemId, accountId);

                var cwSettings = _connectWiseSyncService.GetConnectWiseSettingsForOrganization(itemId, _connectWisePolicy.GetSettings());
                var status = cwSettings.TicketRiskDetectionCloseStatusName;

                // update entity
                using var dbContext = _dbContextFactory.Create();
                // The rows are matched by Azure object id and the risky flag only, and they are
                // loaded before the loop modifies them.
                var tickets = dbContext.ConnectWiseRiskDetectionTickets
                    .Where(t => t.UserIsRisky == true && t.AzureObjectId == account.AzureObjectId).ToArray();

                // get remote microsoft online services
                var microsoftOnlineServicesProxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var organizationO365Settings, itemId);
                var connectWiseApiClient = _connectWiseController.GetConnectWiseApiClient();
                foreach (var ticket in tickets)
                {
                    // Each ticket gets its own transaction. The row change is saved first and
                    // committed only after the remote calls succeed. If a remote call throws, the
                    // rollback undoes that ticket's change and the rethrow stops the loop, while
                    // tickets committed earlier stay changed.
                    using (var transaction = dbContext.Database.BeginTransaction())
                    {
                        try
                        {
                            // Closed mirrors the auto-close setting, so with auto-close off the
                            // row is unflagged but left open.
                            ticket.Closed = cwSettings.TicketRiskDetectionAutoCloseEnabled;
                            ticket.UserIsRisky = false;
                            dbContext.SaveChanges();
                            
                            var description = connectWiseApiClient.GetTicketInitialDescription(ticket.TicketId);
                            // Dismissal in the tenant happens only when the remote ticket's
                            // initial description contains "RiskyUser:" followed by this object
                            // id, compared case-insensitively. Other tickets are just unflagged.
                            if (description.Contains("RiskyUser:" + account.AzureObjectId, StringComparison.InvariantCultureIgnoreCase))
                            {
                                microsoftOnlineServicesProxy.DismissRiskyUsers(organizationO365Settings
                                    // dismiss based on id
                                    , new string[] { account.AzureObjectId });
                            }

                            // The remote status change uses the close status name read from the
                            // settings before the loop.
                            if (cwSettings.TicketRiskDetectionAutoCloseEnabled)
                            {
                                connectWiseApiClient.UpdateTicketStatus(ticket.TicketId, status);
                            }

                            transaction.Commit();
                        }
                        catch (Exception)
                        {
                            transaction.Rollback();
                            throw;
                        }
                    }
                }
                
                // Logged once after all tickets have been processed, not per ticket.
                _objectAuditLogController.Value.Log(ObjectAuditLogObjectType.OrganizationUser, accountId.ToString(CultureInfo.InvariantCulture), ObjectAuditLogActionType.Update, "Unset Risky Users", new { account.AzureObjectId });
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
                throw new BusinessErrorException(new[]
                {
                    new BusinessError
                    {
                        Code = "CLOSE_RISKY_TICKET",
                        Message = ex.Message
                    }
                });
            }
        }
    }

    /// <summary>
    /// The organization id check and the access check run before the task starts, so their
    /// exceptions reach the caller. Inside the task, errors for each email and for the whole run
    /// are written to the log and not rethrown.
    /// </summary>
    public void MarkUsersRiskyFromIncident(int orgItemId, string[] userEmails, int cwTicketId, string priorityName)
    {
        if (orgItemId <= 0)
            throw new ArgumentOutOfRangeException(nameof(orgItemId), "An organization is required.");
        _securityContext.CheckAccess(orgItemId);

        using (_taskManager.StartTask(MicrosoftOnlineServices, "MARK_USERS_RISKY_FROM_INCIDENT"))
        {
            try
            {
                // A null or empty list ends the task with a log message and changes nothing.
                if (userEmails == null || userEmails.Length == 0)
                {
                    _taskManager.Write("No user emails provided for risky user marking.");
                    return;
                }

                var addedCount = 0;
                var skippedCount = 0;

                foreach (var email in userEmails)
                {
                    try
                    {
                        var account = _exchangeServerController.Value.GetExchangeAccountByUpn(orgItemId, email);
                        // Emails are resolved by UPN within the organization. An unknown account
                        // or one without an Azure object id is logged and skipped without being
                        // counted.
                        if (account == null || string.IsNullOrEmpty(account.AzureObjectId))
                        {
                            _taskManager.Write($"Could not resolve email '{email}' to AzureObjectId for org {orgItemId}. Skipping.");
                            continue;
                        }

                        // A true result counts as added. A false result counts as skipped and is
                        // logged as an already active risk entry for the same ticket and priority
                        // inputs.
                        var result = _connectWiseSyncService.AddRiskyUserForExistingTicket(orgItemId, account.AzureObjectId, cwTicketId, priorityName);
                        if (result)
                        {
                            addedCount++;
                            _taskManager.Write($"Marked user '{email}' as risky from incident. TicketId: {cwTicketId}, Priority: {priorityName}.");
                        }
                        else
                        {
                            skippedCount++;
                            _taskManager.Write($"User '{email}' already has an active risk entry. Skipping.");
                        }
                    }
                    catch (Exception ex)
                    {
                        _taskManager.WriteError(ex, $"Error marking user '{email}' as risky from incident.");
                    }
                }

                // Unresolved and failed emails appear in neither count. For example, three emails
                // with one added, one already risky and one unresolved report Added: 1, Skipped:
                // 1.
                _taskManager.Write($"MarkUsersRiskyFromIncident complete. Added: {addedCount}, Skipped (already risky): {skippedCount}.");
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Error in MarkUsersRiskyFromIncident.");
            }
        }
    }

    /// <summary>
    /// Builds the ticket's initial description as four lines. Null display and principal names
    /// become empty strings.
    /// </summary>
    private string BuildRiskInitialDescription(ExchangeAccount account, string? riskDescription)
    {
        var stringBuilder = new StringBuilder();
        stringBuilder.AppendLine($"Risk Detail: {riskDescription}");
        stringBuilder.AppendLine($"User Display Name: {account.DisplayName ?? string.Empty}");
        stringBuilder.AppendLine($"User Principal Name: {account.UserPrincipalName ?? string.Empty}");
        // The clock's current instant is converted to server local time and formatted with the
        // general "G" pattern of the current culture.
        stringBuilder.AppendLine($"Risk Last Updated: {_clock.GetCurrentInstant().ToDateTimeOffset().LocalDateTime:G}");
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Reports true when any stored ticket row for the account's object id still has the risky flag
    /// set. An account without an object id is never risky.
    /// </summary>
    public bool OrganizationUserIsRisky(int itemId, int accountId)
    {
        var account = _exchangeServerController.Value.GetAccount(itemId, accountId);
        if (string.IsNullOrEmpty(account.AzureObjectId))
        {
            return false;
        }

        using var dbContext = _dbContextFactory.Create();
        return dbContext.ConnectWiseRiskDetectionTickets
            .Any(t => t.AzureObjectId == account.AzureObjectId && t.UserIsRisky == true);
    }

    /// <summary>
    /// Returns the ticket id of a flagged row for the account, and 0 when the account has no object
    /// id or no flagged row exists. So 0 means no risk ticket.
    /// </summary>
    public int GetOrganizationUserRiskyTicketId(int itemId, int accountId)
    {
        var account = _exchangeServerController.Value.GetAccount(itemId, accountId);
        if (string.IsNullOrEmpty(account.AzureObjectId))
        {
            return 0;
        }
        using var dbContext = _dbContextFactory.Create();
        var cwTicket = dbContext.ConnectWiseRiskDetectionTickets
            .FirstOrDefault(t => t.AzureObjectId == account.AzureObjectId && t.UserIsRisky == true);
            
        return cwTicket != null ? cwTicket.TicketId : 0;
    }

    /// <summary>
    /// Batch form of the single lookup. For example, ids [5, 7, 9], where 5 and 7 share object id X
    /// with flagged ticket 42 and 9 cannot be resolved, give {5: 42, 7: 42, 9: 0}. A repeated id in
    /// accountIds makes ToDictionary throw.
    /// </summary>
    public Dictionary<int, int> GetOrganizationUserRiskyTicketIds(int itemId, int[] accountIds)
    {
        // Build result dictionary initialized to 0 for all requested IDs.
        var result = accountIds.ToDictionary(id => id, _ => 0);

        // Resolve Account_ID → AzureObjectId.
        var accountIdsByAzureObjectId = new Dictionary<string, List<int>>();
        foreach (var accountId in accountIds)
        {
            ExchangeAccount account;
            try
            {
                account = _exchangeServerController.Value.GetAccount(itemId, accountId);
            }
            catch (Exception ex)
            {
                // A failed lookup is logged and leaves that id at 0 instead of failing the whole
                // batch.
                _taskManager.WriteError(ex, $"GetOrganizationUserRiskyTicketIds: failed to resolve account {accountId}");
                continue;
            }

            if (string.IsNullOrEmpty(account?.AzureObjectId))
            {
                continue;
            }

            // Several account ids can map to the same object id, so each key holds a list and
            // every mapped id receives the ticket.
            if (!accountIdsByAzureObjectId.TryGetValue(account.AzureObjectId, out var accountIdList))
            {
                accountIdList = new List<int>();
                accountIdsByAzureObjectId[account.AzureObjectId] = accountIdList;
            }
            accountIdList.Add(accountId);
        }

        // When no account has an object id, the database query is skipped and every entry stays 0.
        if (accountIdsByAzureObjectId.Count == 0)
        {
            return result;
        }

        // Query ConnectWiseRiskDetectionTickets for accounts that have an active risk ticket.
        using var dbContext = _dbContextFactory.Create();
        // One query loads the flagged rows for all collected object ids at once.
        var riskyTickets = dbContext.ConnectWiseRiskDetectionTickets
            .Where(t => accountIdsByAzureObjectId.Keys.Contains(t.AzureObjectId) && t.UserIsRisky == true)
            .ToList();

        foreach (var ticket in riskyTickets)
        {
            if (accountIdsByAzureObjectId.TryGetValue(ticket.AzureObjectId, out var mappedAccountIds))
            {
                foreach (var accountId in mappedAccountIds)
                {
                    // If one object id has several flagged rows, the row read last decides the
                    // ticket id stored for its accounts.
                    result[accountId] = ticket.TicketId;
                }
            }
        }

        return result;
    }

    public TenantSensitivityLabel[] GetTenantSensitivityLabels(int itemId)
    {
        // The proxy and the organization's Office 365 settings come from one call, and the
        // settings are passed back into the proxy call.
        MicrosoftOnlineServicesProxy microsoftOnlineServicesProxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var organizationO365Settings, itemId);
        return microsoftOnlineServicesProxy.GetTenantSensitivityLabels(organizationO365Settings);
    }

    public SensitivityLabelDeploymentResult DeployDefaultSensitivityLabels(int itemId,
        SensitivityLabelDefinition[] labels, string policyName)
    {
        MicrosoftOnlineServicesProxy microsoftOnlineServicesProxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var organizationO365Settings, itemId);
        // A missing tenant default domain is sent as an empty string rather than null.
        string tenantDefaultDomain = organizationO365Settings.TenantDefaultDomain ?? string.Empty;
        return microsoftOnlineServicesProxy.DeployDefaultSensitivityLabels(organizationO365Settings, tenantDefaultDomain, labels, policyName);
    }

    public SensitivityLabelComplianceStatus CheckSensitivityLabelCompliance(int itemId, string[] expectedLabelNames)
    {
        MicrosoftOnlineServicesProxy microsoftOnlineServicesProxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var organizationO365Settings, itemId);
        return microsoftOnlineServicesProxy.CheckSensitivityLabelCompliance(organizationO365Settings,
            expectedLabelNames);
    }

    /// <summary>
    /// The task wrapper provides the result object that SyncOrganizationUsers fills and returns it
    /// to the caller.
    /// </summary>
    public ResultObject SynchronizeAzureUsersAttributes(int itemId, bool aadUsersPriority = true, bool isTestMode = false)
    {
        return _taskManager.RunActionInsideTask(MicrosoftOnlineServices, "SYNCHRONIZE_AZURE_USERS_ATTRIBUTES",
            result => SyncOrganizationUsers(itemId, aadUsersPriority, isTestMode, result));
    }

    /// <summary>
    /// A missing sync-result row counts as failed as well, so an organization that has never
    /// synced, or whose row was removed, reports true.
    /// </summary>
    public async Task<bool> CheckDeltaLinkFailedAsync(int orgItemId)
    {
        await using var dbContext = _dbContextFactory.Create();
        var syncResult = await dbContext.AzureUsersSyncResult
            .FirstOrDefaultAsync(r => r.OrganizationItemId == orgItemId);

        return syncResult == null || syncResult.DeltaIsFailed;
    }

    /// <summary>
    /// Deleting the organization's sync-result row makes CheckDeltaLinkFailedAsync return true
    /// afterwards. When no row exists, nothing is saved.
    /// </summary>
    public async Task ResetDeltaLink(int orgItemId)
    {
        await using var dbContext = _dbContextFactory.Create();
        var syncResult = await dbContext.AzureUsersSyncResult
                .FirstOrDefaultAsync(r => r.OrganizationItemId == orgItemId);

        if (syncResult != null)
        {
            dbContext.AzureUsersSyncResult.Remove(syncResult);
            await dbContext.SaveChangesAsync();
        }
    }
}
