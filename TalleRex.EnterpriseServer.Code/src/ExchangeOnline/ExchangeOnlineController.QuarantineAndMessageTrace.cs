/*
 * Exposes Exchange Online tenant operations to callers: admin audit log settings, the direct send
 * check, the standard protection policy, message trace, quarantine handling and tenant allow/block
 * lists. It also holds helpers for disclaimer members, account emails and error text
 * classification. Most public methods resolve the organization, its Exchange Online credentials,
 * the package's MOS service id and a MicrosoftOnlineServicesProxy in that order, then make one
 * proxy call inside a _taskManager task. Errors are passed to _taskManager.WriteError, and what it
 * returns is thrown. The nested classes at the end are plain data holders and tallies.
 */
using TalleRex.Base.Defer;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.ExchangeOnlineServices.EmailTriage;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.ExchangeOnline;

public partial class ExchangeOnlineController : IExchangeOnlineController
{
    private async Task<HashSet<string>> SyncDisclaimerMembers(MicrosoftOnlineServicesProxy exos, ExchangeOnlineCredentials credentials, ExchangeDisclaimer disclaimer, string[] memberEmails)
    {
        HashSet<string> failed = new(StringComparer.OrdinalIgnoreCase);
        if (memberEmails.Length == 0)
        {
            return failed;
        }

        // A null result from the proxy is treated as "no failures" through the ?? [] fallback.
        // UnionWith also drops duplicates the proxy may report.
        failed.UnionWith(await exos.SyncDisclaimerMembersAsync(credentials, disclaimer.WSPUniqueName, memberEmails) ?? []);
        if (failed.Count > 0)
        {
            _taskManager.WriteWarning($"Disclaimer '{disclaimer.DisclaimerName}' could not be applied to: {string.Join(", ", failed)}");
        }

        return failed;
    }

    /// <summary>
    /// Maps account ids to primary email addresses by filtering the organization's Exchange Online
    /// accounts. Duplicate ids collapse in the set, and ids with no matching account are silently
    /// dropped. Accounts with a null or empty primary address are skipped. The result follows the
    /// order of GetExchangeOnlineAccounts, not the order of accountIds.
    /// </summary>
    private string[] GetAccountEmails(int orgItemId, IEnumerable<int> accountIds)
    {
        HashSet<int> ids = new(accountIds);
        if (ids.Count == 0)
        {
            // Returning early avoids loading the organization's accounts when there is nothing to
            // match.
            return [];
        }

        // The ! is backed by the IsNullOrEmpty filter just before it.
        return [.. GetExchangeOnlineAccounts(orgItemId).Where(a => ids.Contains(a.AccountId) && !string.IsNullOrEmpty(a.PrimaryEmailAddress)).Select(a => a.PrimaryEmailAddress!)];
    }

    /// <summary>
    /// GetOrganizationOrException throws for an unknown organization before anything else runs.
    /// When the package has no MOS service (id zero or negative), this returns null and credentials
    /// stays null, so callers must null-check both. Credentials are only loaded when a proxy will
    /// actually be returned.
    /// </summary>
    private MicrosoftOnlineServicesProxy? GetDisclaimerExchangeOnlineServer(int orgItemId, out ExchangeOnlineCredentials? credentials)
    {
        Organization org = GetOrganizationOrException(orgItemId);
        int mosServiceId = GetMosServiceId(org.PackageId);
        credentials = null;
        if (mosServiceId <= 0)
        {
            return null;
        }

        credentials = GetExchangeOnlineCredentials(org);
        return GetExchangeOnlineServer(mosServiceId, orgItemId);
    }

    private ExchangeDisclaimer? GetDisclaimer(int disclaimerId, int orgItemId)
    {
        return _exchangeServerController.Value.GetExchangeDisclaimer(orgItemId, disclaimerId);
    }

    /// <summary>
    /// Besides a missing disclaimer, this also throws when the disclaimer's ItemId differs from
    /// orgItemId. That keeps callers from acting on a disclaimer owned by another organization even
    /// if the lookup returns one.
    /// </summary>
    private ExchangeDisclaimer GetDisclaimerOrException(int disclaimerId, int orgItemId)
    {
        ExchangeDisclaimer? disclaimer = GetDisclaimer(disclaimerId, orgItemId);
        if (disclaimer == null || disclaimer.ItemId != orgItemId)
        {
            throw new ArgumentException($"Disclaimer with ID: {disclaimerId} was not found in organization {orgItemId}");
        }

        return disclaimer;
    }

    /// <summary>
    /// Same ownership rule as for disclaimers: an account found under a different ItemId is
    /// reported as not found.
    /// </summary>
    private ExchangeAccount GetOrganizationAccountOrException(int orgItemId, int accountId)
    {
        ExchangeAccount? account = _exchangeServerController.Value.GetAccount(orgItemId, accountId, false);
        if (account == null || account.ItemId != orgItemId)
        {
            throw new ArgumentException($"Account with ID: {accountId} was not found in organization {orgItemId}");
        }

        return account;
    }

    /// <summary>
    /// These three classifiers test error text with a case-insensitive substring match against a
    /// class constant. The error argument must not be null, because Contains is called on it
    /// directly.
    /// </summary>
    private static bool IsExchangeOnlineConnectionError(string error)
    {
        return error.Contains(ExchangeOnlineErrorCantConnect, StringComparison.InvariantCultureIgnoreCase);
    }

    private static bool IsExchangeOnlineJSONConversionFailedError(string error)
    {
        return error.Contains(ExchangeOnlineErrorJsonConversionFailed, StringComparison.InvariantCultureIgnoreCase);
    }

    private static bool IsExchangeOnlineServerError(string error)
    {
        return error.Contains(ExchangeOnlineServerErrorMessage, StringComparison.InvariantCultureIgnoreCase);
    }

    /// <summary>
    /// The lambda writes to the captured local. The method returns whatever the proxy produced, or
    /// null if the lambda never reached that assignment.
    /// </summary>
    public ExchangeOnlineAdminAuditLogConfig? GetAdminAuditLogConfig(int itemId, bool suppressErrorLog = false)
    {
        ExchangeOnlineAdminAuditLogConfig? config = null;
        // The task name string identifies this operation to the task manager. suppressErrorLog is
        // passed through so the caller controls error logging.
        _taskManager.RunActionInsideTask(ExchangeOnlineTaskSourceName, "GET_ADMIN_AUDIT_LOG_CONFIG", () =>
        {
            Organization org = GetOrganizationOrException(itemId);
            ExchangeOnlineCredentials credentials = GetExchangeOnlineCredentials(org);
            int mosServiceId = GetMosServiceId(org.PackageId);
            MicrosoftOnlineServicesProxy exos = GetExchangeOnlineServer(mosServiceId, itemId);
            config = exos.GetAdminAuditLogConfig(credentials);
        }, suppressErrorLog);
        return config;
    }

    /// <summary>
    /// Uses the same resolution sequence as GetAdminAuditLogConfig and hands the given config to
    /// the proxy as is. Nothing is returned.
    /// </summary>
    public void UpdateAdminAuditLogConfig(int itemId, ExchangeOnlineAdminAuditLogConfig config, bool suppressErrorLog = false)
    {
        _taskManager.RunActionInsideTask(ExchangeOnlineTaskSourceName, "UPDATE_ADMIN_AUDIT_LOG_CONFIG", () =>
        {
            Organization org = GetOrganizationOrException(itemId);
            ExchangeOnlineCredentials credentials = GetExchangeOnlineCredentials(org);
            int mosServiceId = GetMosServiceId(org.PackageId);
            MicrosoftOnlineServicesProxy exos = GetExchangeOnlineServer(mosServiceId, itemId);
            exos.UpdateAdminAuditLogConfig(credentials, config);
        }, suppressErrorLog);
    }

    public bool IsOrganizationDirectSendEnabled(int itemId, bool suppressErrorLog = false)
    {
        // Stays false unless the proxy call inside the task completes and assigns it.
        bool result = false;
        _taskManager.RunActionInsideTask(ExchangeOnlineTaskSourceName, "IS_ORGANIZATION_DIRECT_SEND_ENABLED", () =>
        {
            Organization org = GetOrganizationOrException(itemId);
            ExchangeOnlineCredentials credentials = GetExchangeOnlineCredentials(org);
            int mosServiceId = GetMosServiceId(org.PackageId);
            MicrosoftOnlineServicesProxy exos = GetExchangeOnlineServer(mosServiceId, itemId);
            result = exos.IsOrganizationDirectSendEnabled(credentials);
        }, suppressErrorLog);
        return result;
    }


    /// <summary>
    /// Reads the tenant's current standard protection policy and compares it with the policy built
    /// from configs. If the tenant has no policy yet, the answer is false rather than an error.
    /// </summary>
    public bool Microsoft365SecurityStandardProtectionSettingsIsConfigured(int itemId, EsEoStandardProtectionPolicyConfigs configs, bool suppressErrorLog = false)
    {
        using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "MICROSOFT365_SECURITY_STANDARD_PROTECTION_IS_CONFIGURED"))
        {
            try
            {
                Organization org = GetOrganizationOrException(itemId);
                ExchangeOnlineCredentials credentials = GetExchangeOnlineCredentials(org);
                int mosServiceId = GetMosServiceId(org.PackageId);
                MicrosoftOnlineServicesProxy exos = GetExchangeOnlineServer(mosServiceId, itemId);
                ExchangeOnlineStandardProtectionPolicy? policy = exos.GetStandardProtectionPolicy(credentials);
                if (policy == null)
                {
                    return false;
                }
                // This is the same builder that Configure uses, so Validate checks the tenant
                // against exactly what Configure would apply.
                ExchangeOnlineStandardProtectionPolicy preferedPolicy = Microsoft365SecurityStandardProtectionHelper.BuildStandardProtectionPolicy_DefaultSettings(configs);
                return Microsoft365SecurityStandardProtectionHelper.Validate(policy, preferedPolicy);
            }
            catch (Exception ex)
            {
                // With suppressErrorLog false, the error is logged and whatever WriteError returns
                // is thrown.
                if (!suppressErrorLog)
                {
                    throw _taskManager.WriteError(ex);
                }
                // With suppressErrorLog true, nothing is logged, and the bare throw rethrows the
                // original exception with its stack trace.
                throw;
            }
        }
    }

    /// <summary>
    /// Overwrites the tenant's standard protection policy with one built from configs. There is no
    /// suppress flag here, so every failure is logged before it is rethrown.
    /// </summary>
    public void Microsoft365SecurityStandardProtectionSettingsConfigure(int itemId, EsEoStandardProtectionPolicyConfigs configs)
    {
        using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "MICROSOFT365_SECURITY_STANDARD_PROTECTION_CONFIGURE"))
        {
            try
            {
                Organization org = GetOrganizationOrException(itemId);
                ExchangeOnlineCredentials credentials = GetExchangeOnlineCredentials(org);
                int mosServiceId = GetMosServiceId(org.PackageId);
                MicrosoftOnlineServicesProxy exos = GetExchangeOnlineServer(mosServiceId, itemId);
                ExchangeOnlineStandardProtectionPolicy policy = Microsoft365SecurityStandardProtectionHelper.BuildStandardProtectionPolicy_DefaultSettings(configs);
                exos.SetStandardProtectionPolicy(credentials, policy);
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>
    /// Asks the proxy to disable the standard protection policy. The policy is not deleted here.
    /// </summary>
    public void Microsoft365SecurityStandardProtectionSettingsRemove(int itemId)
    {
        using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "MICROSOFT365_SECURITY_STANDARD_PROTECTION_SETTINGS_REMOVE"))
        {
            try
            {
                Organization org = GetOrganizationOrException(itemId);
                ExchangeOnlineCredentials credentials = GetExchangeOnlineCredentials(org);
                int mosServiceId = GetMosServiceId(org.PackageId);
                MicrosoftOnlineServicesProxy exos = GetExchangeOnlineServer(mosServiceId, itemId);
                exos.DisableStandardProtectionPolicy(credentials);
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>
    /// Runs outside any task, and every exception is logged and swallowed. Callers therefore get
    /// false both for "no license" and for any failure.
    /// </summary>
    public bool Microsoft365SecurityStandardProtectionPolicyLicenseExists(int packageId)
    {
        bool exists = false;
        try
        {
            PackageContext packageContext = _packageController.Value.GetPackageContext(packageId);
            if (packageContext == null)
            {
                // An unknown package is written as an informational message, not an error, and
                // yields false.
                _taskManager.Write($"Package with id:'{packageId}' doesn't exists.");
                return false;
            }
            // Keeps quotas whose name starts with "Mos.O." and whose allocated value is non-zero,
            // then strips that prefix. For example, a quota
            // "Mos.O.ExchangeOnlineSecurityStandardProtectionE5" allocated 1 becomes
            // "ExchangeOnlineSecurityStandardProtectionE5". A quota allocated 0 is skipped.
            // Negative values such as -1 pass, because only zero is excluded.
            string[] resourceGroups = packageContext.Quotas.Where(x => x.Value.QuotaAllocatedValue != 0 && x.Value.QuotaName.StartsWith("Mos.O.", StringComparison.InvariantCultureIgnoreCase)).Select(x => x.Value.QuotaName.Replace("Mos.O.", string.Empty, StringComparison.InvariantCultureIgnoreCase)).ToArray();
            // Both the E5 and the E1 resource group names are passed. The outcome is decided
            // entirely by CheckMosOfferResourceGroup against the package's stripped group names.
            exists = _microsoftOnlineServicesController.Value.CheckMosOfferResourceGroup([O365ResourceGroups.ExchangeOnlineSecurityStandardProtectionE5.ToString(), O365ResourceGroups.ExchangeOnlineSecurityStandardProtectionE1.ToString()], resourceGroups);
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex, $"Error on check if microsoft 365 security standard protection policy license exists for package id: '{packageId}'.");
        }
        return exists;
    }

    /// <summary>
    /// Reports whether the proxy considers the tenant's standard protection policy initialized.
    /// Unlike the methods above, this does not compare any settings.
    /// </summary>
    public bool Microsoft365SecurityStandardProtectionPolicyInitialized(int itemId)
    {
        using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "MICROSOFT365_SECURITY_STANDARD_PROTECTION_INITIALIZED"))
        {
            try
            {
                Organization org = GetOrganizationOrException(itemId);
                ExchangeOnlineCredentials credentials = GetExchangeOnlineCredentials(org);
                int mosServiceId = GetMosServiceId(org.PackageId);
                MicrosoftOnlineServicesProxy exos = GetExchangeOnlineServer(mosServiceId, itemId);
                return exos.StandardProtectionPolicyInitialized(credentials);
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>
    /// The email triage methods from here on pass itemId to StartTask, so each task is tied to the
    /// organization. The request is forwarded to the proxy unchanged.
    /// </summary>
    public ExchangeOnlineMessageTrace[] GetMessageTrace(int itemId, GetMessageTraceRequest request)
    {
        using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "GET_MESSAGE_TRACE", itemId))
        {
            try
            {
                (ExchangeOnlineCredentials credentials, MicrosoftOnlineServicesProxy exos) = GetEmailTriageProvider(itemId);
                return exos.GetMessageTrace(credentials, request);
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>
    /// Same pattern as GetMessageTrace. The detail request is forwarded untouched, and whatever
    /// array the proxy returns is passed back as is.
    /// </summary>
    public ExchangeOnlineMessageTraceDetail[] GetMessageTraceDetail(int itemId, GetMessageTraceDetailRequest request)
    {
        using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "GET_MESSAGE_TRACE_DETAIL", itemId))
        {
            try
            {
                (ExchangeOnlineCredentials credentials, MicrosoftOnlineServicesProxy exos) = GetEmailTriageProvider(itemId);
                return exos.GetMessageTraceDetail(credentials, request);
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>
    /// The search criteria live entirely in the request object. No filtering or paging happens on
    /// this side.
    /// </summary>
    public ExchangeOnlineQuarantineMessage[] SearchQuarantineMessages(int itemId, SearchQuarantineMessagesRequest request)
    {
        using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "SEARCH_QUARANTINE_MESSAGES", itemId))
        {
            try
            {
                (ExchangeOnlineCredentials credentials, MicrosoftOnlineServicesProxy exos) = GetEmailTriageProvider(itemId);
                return exos.SearchQuarantineMessages(credentials, request);
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>
    /// identity and recipientAddress go to the proxy verbatim. Neither value is checked or
    /// normalized here.
    /// </summary>
    public string GetQuarantineMessageHeader(int itemId, string identity, string recipientAddress)
    {
        using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "GET_QUARANTINE_MESSAGE_HEADER", itemId))
        {
            try
            {
                (ExchangeOnlineCredentials credentials, MicrosoftOnlineServicesProxy exos) = GetEmailTriageProvider(itemId);
                return exos.GetQuarantineMessageHeader(credentials, identity, recipientAddress);
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>
    /// Same passthrough as GetQuarantineMessageHeader, returning the proxy's preview object.
    /// </summary>
    public ExchangeOnlineQuarantineMessagePreview PreviewQuarantineMessage(int itemId, string identity, string recipientAddress)
    {
        using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "PREVIEW_QUARANTINE_MESSAGE", itemId))
        {
            try
            {
                (ExchangeOnlineCredentials credentials, MicrosoftOnlineServicesProxy exos) = GetEmailTriageProvider(itemId);
                return exos.PreviewQuarantineMessage(credentials, identity, recipientAddress);
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>
    /// Shared setup for the email triage methods. The organization lookup throws first for an
    /// unknown itemId, so no credentials or proxy are created in that case. The tuple element names
    /// let callers deconstruct the result positionally.
    /// </summary>
    private (ExchangeOnlineCredentials credentials, MicrosoftOnlineServicesProxy proxy) GetEmailTriageProvider(int itemId)
    {
        Organization org = GetOrganizationOrException(itemId);
        ExchangeOnlineCredentials credentials = GetExchangeOnlineCredentials(org);
        int mosServiceId = GetMosServiceId(org.PackageId);
        MicrosoftOnlineServicesProxy exos = GetExchangeOnlineServer(mosServiceId, itemId);

        return (credentials, exos);
    }

    /// <summary>
    /// Looks up a single quarantined message by its identity, with no recipient filter.
    /// </summary>
    public ExchangeOnlineQuarantineMessage GetQuarantineMessageByIdentity(int itemId, string identity)
    {
        using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "GET_QUARANTINE_MESSAGE_BY_IDENTITY", itemId))
        {
            try
            {
                (ExchangeOnlineCredentials credentials, MicrosoftOnlineServicesProxy exos) = GetEmailTriageProvider(itemId);
                return exos.GetQuarantineMessageByIdentity(credentials, identity);
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>
    /// Lists the tenant's quarantine policies. No request object is taken; only the resolved
    /// credentials are passed.
    /// </summary>
    public ExchangeOnlineQuarantinePolicy[] GetQuarantinePolicies(int itemId)
    {
        using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "GET_QUARANTINE_POLICIES", itemId))
        {
            try
            {
                (ExchangeOnlineCredentials credentials, MicrosoftOnlineServicesProxy exos) = GetEmailTriageProvider(itemId);
                return exos.GetQuarantinePolicies(credentials);
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>
    /// Changes tenant state. A failure is logged and rethrown, and the method does not retry.
    /// </summary>
    public void ReleaseQuarantineMessage(int itemId, ReleaseQuarantineMessageRequest request)
    {
        using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "RELEASE_QUARANTINE_MESSAGE", itemId))
        {
            try
            {
                (ExchangeOnlineCredentials credentials, MicrosoftOnlineServicesProxy exos) = GetEmailTriageProvider(itemId);
                exos.ReleaseQuarantineMessage(credentials, request);
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>
    /// Changes tenant state in the same way as a release, again with no confirmation or retry on
    /// this side.
    /// </summary>
    public void DeleteQuarantineMessage(int itemId, DeleteQuarantineMessageRequest request)
    {
        using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "DELETE_QUARANTINE_MESSAGE", itemId))
        {
            try
            {
                (ExchangeOnlineCredentials credentials, MicrosoftOnlineServicesProxy exos) = GetEmailTriageProvider(itemId);
                exos.DeleteQuarantineMessage(credentials, request);
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>
    /// listType and entry are plain strings forwarded without validation. Any accepted values are
    /// determined by the proxy.
    /// </summary>
    public ExchangeOnlineTenantAllowBlockListItem[] GetTenantAllowBlockListItems(int itemId, string listType, string entry)
    {
        using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "GET_TENANT_ALLOW_BLOCK_LIST_ITEMS", itemId))
        {
            try
            {
                (ExchangeOnlineCredentials credentials, MicrosoftOnlineServicesProxy exos) = GetEmailTriageProvider(itemId);
                return exos.GetTenantAllowBlockListItems(credentials, listType, entry);
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>
    /// Returns the items the proxy reports as created, which may differ from what the request
    /// listed.
    /// </summary>
    public ExchangeOnlineTenantAllowBlockListItem[] NewTenantAllowBlockListItems(int itemId, NewTenantAllowBlockListItemRequest request)
    {
        using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "NEW_TENANT_ALLOW_BLOCK_LIST_ITEMS", itemId))
        {
            try
            {
                (ExchangeOnlineCredentials credentials, MicrosoftOnlineServicesProxy exos) = GetEmailTriageProvider(itemId);
                return exos.NewTenantAllowBlockListItems(credentials, request);
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>
    /// Fire-and-forget from the caller's view: success is signalled only by the absence of an
    /// exception.
    /// </summary>
    public void RemoveTenantAllowBlockListItems(int itemId, RemoveTenantAllowBlockListItemRequest request)
    {
        using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "REMOVE_TENANT_ALLOW_BLOCK_LIST_ITEMS", itemId))
        {
            try
            {
                (ExchangeOnlineCredentials credentials, MicrosoftOnlineServicesProxy exos) = GetEmailTriageProvider(itemId);
                exos.RemoveTenantAllowBlockListItems(credentials, request);
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>
    /// Six account types in a fixed array. Being internal, it can be read anywhere in the assembly.
    /// Because it is static readonly, the reference cannot change, but its elements could still be
    /// reassigned.
    /// </summary>
    internal static readonly ExchangeAccountType[] ExchangeOnlineAccountsDefaultTypes = [ExchangeAccountType.Mailbox, ExchangeAccountType.Equipment, ExchangeAccountType.Contact, ExchangeAccountType.DistributionList, ExchangeAccountType.SecurityGroup, ExchangeAccountType.SharedMailbox];
    /// <summary>
    /// Fixed list of six property names shared by every controller instance.
    /// </summary>
    private static readonly string[] GlobalTemplateTenantSpecificTextProperties = new[] { "ActionRouteMessageOutboundConnector", "ActionApplyClassification", "ActionApplyRightsProtectionTemplate", "ActionApplyRightsProtectionCustomizationTemplate", "ApplyIfHasClassification", "ExceptIfHasClassification" };


    /// <summary>
    /// Tallies per-mailbox outcomes for one archive-enabling run. The counters change only through
    /// Add, while NotProcessed and RunFailure are set directly by whoever drives the run.
    /// </summary>
    private class EnableArchiveRunSummary
    {
        public List<EnableMailboxArchiveCompleteLetterResultItem> ResultItems { get; } = [];

        public int Enabled { get; private set; }

        public int AlreadyEnabled { get; private set; }

        public int AutoExpandingEnabled { get; private set; }

        public int Failed { get; private set; }

        public int Skipped { get; private set; }

        public int NotProcessed { get; set; }

        public string? RunFailure { get; set; }

        /// <summary>
        /// Each LetterItem is appended in call order, and each true flag adds one to its counter.
        /// The flags are independent: an outcome with ArchiveEnabledNow and AutoExpandingEnabledNow
        /// both true raises Enabled and AutoExpandingEnabled by one each. LetterItem is expected to
        /// be set before Add is called.
        /// </summary>
        public void Add(EnableArchiveMailboxOutcome outcome)
        {
            ResultItems.Add(outcome.LetterItem!);
            Enabled += outcome.ArchiveEnabledNow ? 1 : 0;
            AlreadyEnabled += outcome.ArchiveAlreadyEnabled ? 1 : 0;
            AutoExpandingEnabled += outcome.AutoExpandingEnabledNow ? 1 : 0;
            Failed += outcome.Failed ? 1 : 0;
            Skipped += outcome.Skipped ? 1 : 0;
        }
    }

    /// <summary>
    /// Per-mailbox result handed to EnableArchiveRunSummary.Add. Nothing here stops several flags
    /// from being true together.
    /// </summary>
    private class EnableArchiveMailboxOutcome
    {
        public EnableMailboxArchiveCompleteLetterResultItem? LetterItem { get; set; }
        public bool ArchiveEnabledNow { get; set; }
        public bool ArchiveAlreadyEnabled { get; set; }
        public bool AutoExpandingEnabledNow { get; set; }
        public bool Failed { get; set; }
        public bool Skipped { get; set; }
    }

    /// <summary>
    /// Sealed data holder with an account id, an organization item id, the account type, and
    /// optional display name and Azure object id.
    /// </summary>
    internal sealed class EmailAddressHolder
    {
        public int AccountId { get; set; }

        public int ItemId { get; set; }

        public ExchangeAccountType AccountType { get; set; }

        public string? DisplayName { get; set; }

        public string? AzureObjectId { get; set; }
    }
}
