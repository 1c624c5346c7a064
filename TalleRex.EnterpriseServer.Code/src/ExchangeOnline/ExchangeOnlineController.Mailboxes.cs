/*
 * Runs Exchange Online mailbox operations for one organization item: enabling and disabling
 * mailboxes, out-of-office and mail-flow settings, changing the mailbox type, creating a mailbox,
 * and read-only lookups of mailbox data and delegation. Most methods follow the same chain:
 * resolve the organization from itemId, read its Exchange Online credentials, get a server proxy
 * from the MOS service id of the organization's package, then call that proxy. Changing methods
 * run inside a task started on _taskManager, name the task item after the mailbox, write failures
 * to that task and record an audit event after the proxy call succeeds. Mailbox creation also
 * syncs the user with Office 365 and then attaches mailbox rules that are marked for new
 * mailboxes, retrying each rule.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Management.Automation;
using System.Threading;
using System.Threading.Tasks;
using TalleRex.Base.Access;
using TalleRex.Base.Defer;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.ObjectAuditLog;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Code.Common.Extensions;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.ResultObjects;
using ExchangeAccountType = TalleRex.Providers.Base.HostedSolution.ExchangeAccountType;
using ExchangeOnlineCredentials = TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineCredentials;

namespace TalleRex.EnterpriseServer.Code.ExchangeOnline;

public partial class ExchangeOnlineController : IExchangeOnlineController
{
    public void EnableMailbox(int itemId, string identity)
    {
        // The task carries the identity as a parameter, and the using block ends the task even
        // when the catch below rethrows.
        using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "ENABLE_MAILBOX", itemId, new BackgroundTaskParameter("identity", identity)))
        {
            LogExtension.SetItemName(identity, _taskManager);
            try
            {
                var org = GetOrganizationOrException(itemId);
                var credentials = GetExchangeOnlineCredentials(org);
                var proxy = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
                proxy.EnableMailbox(credentials, identity);
                LogAccountAuditEvent(identity, ObjectAuditLogActionType.Update, "Exchange Online mailbox enabled", new MailBoxIdentity<string>(identity));
            }
            catch (Exception ex)
            {
                // The error is written to the task log and then rethrown unchanged with a bare
                // throw, so callers such as EnableMailboxes still see the failure.
                _taskManager.WriteError(ex); throw;
            }
        }
    }

    public void DisableMailbox(int itemId, string identity)
    {
        using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "DISABLE_MAILBOX", itemId, new BackgroundTaskParameter("identity", identity)))
        {
            LogExtension.SetItemName(identity, _taskManager);
            try
            {
                var org = GetOrganizationOrException(itemId);
                var credentials = GetExchangeOnlineCredentials(org);
                var proxy = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
                proxy.DisableMailbox(credentials, identity);
                LogAccountAuditEvent(identity, ObjectAuditLogActionType.Update, "Exchange Online mailbox disabled", new MailBoxIdentity<string>(identity));
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex); throw;
            }
        }
    }

    /// <summary>
    /// Each identity runs as its own task. The first failure stops the loop: mailboxes handled
    /// earlier stay enabled and later ones are not touched. An empty list does nothing.
    /// </summary>
    public void EnableMailboxes(int itemId, List<string> identities)
    {
        foreach (var identity in identities)
        {
            EnableMailbox(itemId, identity);
        }
    }

    /// <summary>
    /// Works like EnableMailboxes: one task per identity, and the loop stops at the first
    /// exception.
    /// </summary>
    public void DisableMailboxes(int itemId, List<string> identities)
    {
        foreach (var identity in identities)
        {
            DisableMailbox(itemId, identity);
        }
    }

    /// <summary>
    /// Read-only, so no task is started and no audit event is written; exceptions from the lookup
    /// chain reach the caller as thrown.
    /// </summary>
    public ExchangeOnlineOutOfOffice GetMailboxOofSettings(int itemId, string identity)
    {
        var org = GetOrganizationOrException(itemId);
        var credentials = GetExchangeOnlineCredentials(org);
        var proxy = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
        return proxy.GetMailboxOofSettings(credentials, identity);
    }

    public void SetMailboxOofSettings(int itemId, string identity, ExchangeOnlineOutOfOffice settings)
    {
        // The task and audit pattern matches EnableMailbox, but the audit event records the
        // settings object that was sent.
        using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "SET_MAILBOX_OUT_OF_OFFICE_SETTINGS", itemId, new BackgroundTaskParameter("identity", identity)))
        {
            LogExtension.SetItemName(identity, _taskManager);
            try
            {
                var org = GetOrganizationOrException(itemId);
                var credentials = GetExchangeOnlineCredentials(org);
                var proxy = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
                proxy.SetMailboxOofSettings(credentials, identity, settings);
                LogAccountAuditEvent(identity, ObjectAuditLogActionType.Update, "Out-of-office settings changed", settings);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex); throw;
            }
        }
    }

    /// <summary>
    /// Returns a ResultObject instead of throwing for most failures. A missing account or
    /// organization, a failed Office 365 sync and any caught exception all end up as errors on the
    /// result. Only a null generalInfo throws, and that check runs before any task starts.
    /// </summary>
    public ResultObject CreateExchangeOnlineMailbox(int itemId, string mailboxName, string password, ExchangeOnlineMailboxGeneral generalInfo, Action? onMailboxCreated = null)
    {
        ArgumentNullException.ThrowIfNull(generalInfo, nameof(generalInfo));
        var result = new ResultObject { IsSuccess = true };
        using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "CreateExchangeOnlineMailbox", itemId))
        {
            LogExtension.SetItemName(mailboxName, _taskManager);
            try
            {
                _taskManager.WriteParameter("mailboxName", mailboxName);

                // The local account must already exist. A value of zero or less means it was not
                // found, and the method returns before Exchange Online is contacted.
                var accountId = GetAccountIdByEoIdentity(itemId, mailboxName);
                if (accountId <= 0)
                {
                    result.AddError("", new Exception($"Account {mailboxName} was not found"));
                    return result;
                }

                // Unlike the other methods, this path uses a null check instead of
                // GetOrganizationOrException, so a missing organization becomes a result error
                // rather than an exception.
                var org = _organizationController.Value.GetOrganization(itemId);
                if (org is null)
                {
                    result.AddError("", new ItemNotFoundException("Organization not found"));
                    return result;
                }

                var credentials = GetExchangeOnlineCredentials(org);

                // Runs before the proxy call, so the creation call happens after organization
                // customization has been handled.
                EnableOrganizationCustomizationIfNotYet(itemId);
                var proxy = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
                proxy.CreateMailbox(credentials, mailboxName, password, generalInfo);
                LogAccountAuditEventById(accountId, ObjectAuditLogActionType.Create, "Exchange Online mailbox created", generalInfo);
                // The callback runs after the mailbox exists and the audit entry is written, but
                // before the Office 365 sync. If it throws, the general catch records the failure
                // as EO_CREATE_MAILBOX, even though the mailbox was already created.
                onMailboxCreated?.Invoke();

                // If the Office 365 user is not available, the mailbox stays created and only an
                // error is added to the result.
                if (_microsoftOnlineServicesController.Value.CheckO365UserAvailability(itemId, mailboxName))
                {
                    var officeSyncResult = _office365SyncController.Value.SetUserSynchronizationWithO365(itemId, accountId, true, false, false, true, false);
                    if (officeSyncResult.IsSuccess)
                    {
                        // The three data updates and the rule setup run only after a successful
                        // sync. A failed sync copies its error codes instead and leaves the stored
                        // account flags unchanged.
                        _dataProvider.UpdateMosExchangeAccountPasswordSyncedStatus(itemId, accountId, true);
                        _dataProvider.UpdateMosExchangeAccountSettings(itemId, accountId, true);
                        _dataProvider.UpdateExchangeAccountO365Status(accountId, false);
                        SetupAutomaticMailboxRules(itemId, accountId);
                    }
                    else
                    {
                        result.ErrorCodes.AddRange(officeSyncResult.ErrorCodes);
                    }
                }
                else
                {
                    result.AddError("", new Exception("O365 user not found"));
                }
            }
            catch (BusinessErrorException bex)
            {
                // Each business error's message is added to the result as the error key, with no
                // exception attached.
                _taskManager.WriteError(bex, "EO_CREATE_MAILBOX");
                foreach (var error in bex.Errors)
                {
                    result.AddError(error.Message, null);
                }
            }
            catch (Exception ex)
            {
                result.AddError("EO_CREATE_MAILBOX", ex);
                _taskManager.WriteError(ex, "EO_CREATE_MAILBOX");
            }

            // Returning inside the using block still ends the task before the caller gets the
            // result.
            return result;
        }
    }

    /// <summary>
    /// Attaches every rule marked AddToNewMailboxesAutomatically to the account. Each rule gets up
    /// to five attempts, so a failure on one rule does not stop the others. Exceptions are never
    /// rethrown; failures while loading the rules are written by the outer catch, so mailbox
    /// creation is not failed by this step.
    /// </summary>
    public void SetupAutomaticMailboxRules(int itemId, int accountId)
    {
        try
        {
            var rules = _exchangeServerController.Value.GetExchangeMailboxRules(itemId).Where(x => x.AddToNewMailboxesAutomatically);

            foreach (var rule in rules)
            {
                // With five attempts and a 30000 ms sleep after every failed attempt, including
                // the fifth, a rule that always fails blocks the thread for 150 seconds.
                var attempts = 5;
                var interval = 30000;

                for (var i = 0; i < attempts; i++)
                {
                    var succeeded = true;
                    // True only on the last pass: with attempts = 5, i = 4 gives 4 + 1 == 5.
                    // Earlier failures are retried without being logged.
                    var writeError = (i + 1) == attempts;

                    try
                    {
                        AssociateExchangeOnlineMailboxRules(accountId, [
                            new ExchangeOnlineAssociateMailboxRuleModel
                            {
                                MailboxRuleId = rule.MailboxRuleID,
                                IsExchangeGlobalRule = rule.IsGlobal
                            }
                        ], writeError);
                    }
                    catch (Exception ex)
                    {
                        // The message reports the interval in seconds: 30000 / 1000 gives 30.
                        if (writeError)
                        {
                            _taskManager.WriteError(ex, $"Error on setting Exchange Online Mailbox default rules in {attempts} attempts with {interval / 1000} seconds interval.");
                        }

                        succeeded = false;
                        Thread.Sleep(interval);
                    }

                    // succeeded stays true only when the associate call returned without throwing,
                    // which ends the retries for this rule.
                    if (succeeded) break;
                }
            }
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex);
        }
    }

    /// <summary>
    /// Read-only pass-through: organization, credentials and proxy are resolved as in the other
    /// lookups, and the provider's general information is returned unchanged.
    /// </summary>
    public ExchangeOnlineMailboxGeneral GetExchangeOnlineMaiboxGeneralData(int itemId, string mailboxName)
    {
        var org = GetOrganizationOrException(itemId);
        var credentials = GetExchangeOnlineCredentials(org);
        var proxy = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
        return proxy.GetMailboxGeneralInformation(credentials, mailboxName);
    }

    public ExchangeOnlineMailboxContactInformation GetExchangeOnlineMaiboxContactInformation(int itemId, string mailboxName)
    {
        var org = GetOrganizationOrException(itemId);
        var credentials = GetExchangeOnlineCredentials(org);
        var proxy = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
        return proxy.GetMailBoxContactInformation(credentials, mailboxName);
    }

    public ExchangeOnlineMailboxMailTips GetExchangeOnlineMaiboxMailTip(int itemId, string mailboxName)
    {
        var org = GetOrganizationOrException(itemId);
        var credentials = GetExchangeOnlineCredentials(org);
        var proxy = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
        return proxy.GetMailBoxMailTip(credentials, mailboxName);
    }

    public List<ExchangeOnlineEmailAddress> GetMailboxEmailAddress(int itemId, string identity)
    {
        var org = GetOrganizationOrException(itemId);
        var credentials = GetExchangeOnlineCredentials(org);
        var proxy = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
        // The collection expression spreads the proxy's result into a new List, because the method
        // returns a List.
        return [.. proxy.GetMailboxEmailAddress(credentials, identity)];
    }

    /// <summary>
    /// Works like GetMailboxEmailAddress, but passes all identities to the proxy in a single call.
    /// </summary>
    public List<ExchangeOnlineEmailAddress> GetMailboxesEmailAddress(int itemId, string[] identities)
    {
        var org = GetOrganizationOrException(itemId);
        var credentials = GetExchangeOnlineCredentials(org);
        var proxy = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
        return [.. proxy.GetMailboxesEmailAddress(credentials, identities)];
    }

    public ExchangeOnlineMailboxMailFlow GetMailboxMailFlow(int itemId, string identity)
    {
        var org = GetOrganizationOrException(itemId);
        var credentials = GetExchangeOnlineCredentials(org);
        var proxy = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
        return proxy.GetMailboxMailFlow(credentials, identity);
    }

    public void SetMailboxMailFlow(int itemId, string identity, ExchangeOnlineMailboxMailFlow mailFlow)
    {
        // Unlike the enable and disable tasks, no identity parameter is attached to this task; the
        // identity appears only as the item name.
        using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "SET_MAILBOX_MAILFLOW", itemId))
        {
            LogExtension.SetItemName(identity, _taskManager);
            try
            {
                var org = GetOrganizationOrException(itemId);
                var credentials = GetExchangeOnlineCredentials(org);
                var proxy = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
                proxy.SetMailboxMailFlow(credentials, identity, mailFlow);
                LogAccountAuditEvent(identity, ObjectAuditLogActionType.Update, "Mailbox mail flow changed", mailFlow);
            }
            catch (Exception ex)
            { throw _taskManager.WriteError(ex); }
        }
    }

    /// <summary>
    /// Returns 0 on success, -1 when the type cannot be converted or the account is not found, or
    /// the quota error code from IsQuotasOverdue. Unexpected exceptions are logged and thrown.
    /// </summary>
    public int SetMailBoxType(int itemId, string identity, int accountTypeId)
    {
        using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "SET_MAILBOX_TYPE", itemId))
        {
            LogExtension.SetItemName(identity, _taskManager);
            try
            {
                // These statistics are used only for the quota check below.
                var org = _organizationController.Value.GetOrganizationStatisticsByOrganization(itemId, false);

                // The quota is checked before the type is resolved, so a Room, Equipment or Shared
                // request over its quota returns the quota code even before the account lookup.
                if (IsQuotasOverdue(accountTypeId, org, out var quotaError))
                {
                    return quotaError;
                }

                var conversion = ResolveConversion(accountTypeId);
                if (conversion is null)
                {
                    _taskManager.WriteError("Account type is not allowed for conversion");
                    return -1;
                }

                var (typeName, newType) = conversion.Value;
                // Legacy Mailbox and OnlineMailbox resolve to the same conversion, so a note is
                // written only when the legacy type was requested.
                if (accountTypeId == (int)ExchangeAccountType.Mailbox)
                {
                    _taskManager.Write("Legacy User (7) mapped to OnlineMailbox (21)");
                }

                var accountId = GetAccountIdByEoIdentity(itemId, identity);
                if (accountId <= 0)
                {
                    _taskManager.WriteError("Account " + identity + " was not found");
                    return -1;
                }

                var orgOl = GetOrganizationOrException(itemId);
                var credentials = GetExchangeOnlineCredentials(orgOl);
                var proxy = GetExchangeOnlineServer(GetMosServiceId(orgOl.PackageId), itemId);
                // The argument order here is identity, type name, then credentials, which differs
                // from the other proxy calls.
                proxy.SetMailboxType(identity, typeName, credentials);

                var exchangeAccount = _exchangeServerController.Value.GetAccount(itemId, accountId, false);
                // The existing O365 flag is kept. If no account record is returned, the flag
                // defaults to true.
                _dataProvider.UpdateExchangeAccountType(accountId, (int)newType, exchangeAccount?.IsO365Account ?? true);
                LogAccountAuditEventById(accountId, ObjectAuditLogActionType.Update, "Mailbox type changed", new MailBoxTypeIdentity<string>(typeName));

                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>
    /// Maps a requested account type to the type name sent to the provider and the type stored
    /// locally. For example, Room gives ("Room", Room), and both Mailbox and OnlineMailbox give
    /// ("Regular", OnlineMailbox). Any other value gives null, which SetMailBoxType treats as not
    /// convertible.
    /// </summary>
    internal static (string Name, ExchangeAccountType Type)? ResolveConversion(int accountTypeId)
    {
        switch (accountTypeId)
        {
            case (int)ExchangeAccountType.Mailbox:
            case (int)ExchangeAccountType.OnlineMailbox:
                return ("Regular", ExchangeAccountType.OnlineMailbox);

            case (int)ExchangeAccountType.Equipment:
                return ("Equipment", ExchangeAccountType.Equipment);

            case (int)ExchangeAccountType.Room:
                return ("Room", ExchangeAccountType.Room);

            case (int)ExchangeAccountType.SharedMailbox:
                return ("Shared", ExchangeAccountType.SharedMailbox);

            default:
                return null;
        }
    }

    /// <summary>
    /// Returns true when the requested type would exceed its quota, with the error code set in the
    /// out value. Room and Equipment share the resource quota, Shared uses the shared quota, and
    /// all other types are not checked and leave the code at 0.
    /// </summary>
    internal static bool IsQuotasOverdue(int accountTypeId, OrganizationStatistics orgStats, out int errorExchangeMailboxesQuotaLimit)
    {
        errorExchangeMailboxesQuotaLimit = 0;
        switch (accountTypeId)
        {
            //Check O365ResourceMailboxesQuota quota
            case (int)ExchangeAccountType.Room:
            case (int)ExchangeAccountType.Equipment:
                if (!CheckResourceMailboxesQuota(orgStats, ref errorExchangeMailboxesQuotaLimit))
                {
                    return true;
                }

                break;
            //Check SharedMailboxesQuota quota
            case (int)ExchangeAccountType.SharedMailbox:
                if (!CheckSharedMailboxesQuota(orgStats, ref errorExchangeMailboxesQuotaLimit))
                {
                    return true;
                }

                break;
        }

        return false;
    }

    /// <summary>
    /// A limit is enforced only when the allocated value is above -1. For example, with 10
    /// allocated and 10 in use, 10 &gt;= 10 fails and sets -2607; with -1 allocated, any count
    /// passes.
    /// </summary>
    private static bool CheckSharedMailboxesQuota(OrganizationStatistics orgStats, ref int errorExchangeMailboxesQuotaLimit)
    {
        if (orgStats.AllocatedO365SharedMailboxes > -1 && orgStats.O365SharedMailboxes >= orgStats.AllocatedO365SharedMailboxes)
        {
            errorExchangeMailboxesQuotaLimit = -2607;
            return false;
        }

        return true;
    }

    /// <summary>
    /// Same rule as the shared check, applied to the resource mailbox counters.
    /// </summary>
    private static bool CheckResourceMailboxesQuota(OrganizationStatistics orgStats, ref int errorExchangeMailboxesQuotaLimit)
    {
        if (orgStats.AllocatedO365ResourceMailboxes > -1 && orgStats.O365ResourceMailboxes >= orgStats.AllocatedO365ResourceMailboxes)
        {
            errorExchangeMailboxesQuotaLimit = -2607;
            return false;
        }

        return true;
    }

    public ExchangeOnlineMailboxOrganization GetMailboxOrganization(int itemId, string mailboxName)
    {
        var org = GetOrganizationOrException(itemId);
        var credentials = GetExchangeOnlineCredentials(org);
        var proxy = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
        return proxy.GetMailboxOrganization(credentials, mailboxName);
    }

    public ExchangeOnlineMailboxUsage GetMailboxUsage(int itemId, string mailboxName)
    {
        return GetMailboxUsage(itemId, mailboxName, false);
    }

    /// <summary>
    /// The run-space key suffix is set on the credentials before the proxy call, so the call uses
    /// the adjusted credentials.
    /// </summary>
    public ExchangeOnlineMailboxUsage GetMailboxUsage(int itemId, string mailboxName, bool withUsingOwnRunSpace)
    {
        var org = GetOrganizationOrException(itemId);
        var credentials = GetExchangeOnlineCredentials(org);

        SetRunSpaceKeySuffix(mailboxName, withUsingOwnRunSpace, credentials);

        return GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).GetMailboxUsage(credentials, mailboxName);
    }

    /// <summary>
    /// Returns null when the organization has no tenant id, although the organization lookup above
    /// still throws if it is missing. Otherwise the mailbox type is looked up by tenant. Only a
    /// business error with the literal code "5xx" leads to a credential-based fallback, and that
    /// fallback is skipped when app permissions are read-only.
    /// </summary>
    public string? GetMailboxTypeIfExists(int itemId, string userPrincipalName)
    {
        var org = GetOrganizationOrException(itemId);
        var organizationO365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);

        if (organizationO365Settings.TenantId.HasValue)
        {
            var proxy = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
            // The "D" format writes the GUID as 32 hex digits in hyphenated groups, with an
            // invariant culture.
            var tenantIdString = organizationO365Settings.TenantId.Value.ToString(
                "D", CultureInfo.InvariantCulture);

            try
            {
                return proxy.GetMailboxTypeIfExists(tenantIdString, userPrincipalName);
            }
            catch (BusinessErrorException bex)
                when (bex.Errors.Any(be => be.Code == "5xx"))
            {
                // With read-only app permissions, the original business error is rethrown and no
                // credential-based lookup is tried.
                if (organizationO365Settings.AppPermissionsReadOnly)
                {
                    throw;
                }

                var exchangeOnlineCreds = GetExchangeOnlineCredentials(org);

                try
                {
                    var mailbox = proxy.GetExchangeOnlineMailbox(exchangeOnlineCreds, userPrincipalName);

                    // The four common recipient types are mapped to lowercase names, and any other
                    // value falls back to its enum name.
                    return mailbox.TypeDetails switch
                    {
                        ExchangeOnlineRecipientTypeDetails.UserMailbox => "user",
                        ExchangeOnlineRecipientTypeDetails.SharedMailbox => "shared",
                        ExchangeOnlineRecipientTypeDetails.RoomMailbox => "room",
                        ExchangeOnlineRecipientTypeDetails.EquipmentMailbox => "equipment",
                        _ => mailbox.TypeDetails.ToString()
                    };
                }
                catch (Exception ex)
                {
                    // Any failure in the fallback becomes a business error coded with this
                    // method's name and carrying the message only; the original exception is not
                    // attached.
                    throw new BusinessErrorException([new BusinessError
                    {
                        Code = nameof(GetMailboxTypeIfExists),
                        Message = ex.Message ?? ""
                    }]);
                }
            }
        }

        return null;
    }

    public ExchangeOnlineMailboxDelegation GetMailboxDelegation(int itemId, string mailboxName)
    {
        var org = GetOrganizationOrException(itemId);
        var credentials = GetExchangeOnlineCredentials(org);
        var proxy = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
        var delegation = proxy.GetMailboxDelegation(credentials, mailboxName);

        // The proxy result is passed through AdjustMailboxDelegationLists before it is returned,
        // so callers receive the adjusted lists.
        AdjustMailboxDelegationLists(itemId, delegation);

        return delegation;
    }

    public async Task<ExchangeOnlineMailboxSendOnBehalfItem[]> GetMailboxSendOnBehalfUsers(int itemId, string mailboxName)
    {
        // This helper returns both the proxy and the credentials through its out parameter, in
        // place of the three-step chain used elsewhere.
        var proxy = GetExchangeOnlineService(itemId, out var credentials);

        return await proxy.GetMailboxSendOnBehalfUsersAsync(credentials, mailboxName);
    }

    public async Task<ExchangeOnlineMailboxSendAsItem[]> GetMailboxSendAsUsers(int itemId, string mailboxName)
    {
        var proxy = GetExchangeOnlineService(itemId, out var credentials);

        return await proxy.GetMailboxSendAsUsersAsync(credentials, mailboxName);
    }

    public async Task<ExchangeOnlineMailboxFullAccessItem[]> GetMailboxFullAccessUsers(int itemId, string mailboxName)
    {
        var proxy = GetExchangeOnlineService(itemId, out var credentials);

        return await proxy.GetMailboxFullAccessUsersAsync(credentials, mailboxName);
    }

    public async Task<ExchangeOnlineMailboxFolderAccessItem[]> GetMailboxCalendarAccessUsers(int itemId, string mailboxName)
    {
        var proxy = GetExchangeOnlineService(itemId, out var credentials);

        return await proxy.GetMailboxCalendarAccessUsersAsync(credentials, mailboxName);
    }

    public async Task<ExchangeOnlineMailboxFolderAccessItem[]> GetMailboxContactsAccessUsers(int itemId, string mailboxName)
    {
        var proxy = GetExchangeOnlineService(itemId, out var credentials);

        return await proxy.GetMailboxContactsAccessUsersAsync(credentials, mailboxName);
    }

    /// <summary>
    /// Reads delegation for the whole organization without a mailbox name, and adjusts the lists
    /// the same way as the single-mailbox version.
    /// </summary>
    public ExchangeOnlineMailboxDelegation GetMailboxesDelegation(int itemId)
    {
        var org = GetOrganizationOrException(itemId);
        var credentials = GetExchangeOnlineCredentials(org);
        var proxy = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
        var delegation = proxy.GetMailboxesDelegation(credentials);

        AdjustMailboxDelegationLists(itemId, delegation);

        return delegation;
    }
}
