/*
 * Aligns an organization's Exchange Online default malware, anti-phish and hosted content filter
 * policies with a selected or global policy, and can reset them to default settings. It also
 * fetches quarantine messages with retries and a smaller-page fallback, reads DKIM and inbound
 * connector state, grants mailbox access, and manages disclaimers and their members. Most
 * operations resolve the organization, its Exchange Online credentials and the server from the
 * package's service id before calling that server. Disclaimer operations call the server first and
 * then write the local account-to-disclaimer record, so a failing remote call leaves the local
 * record unchanged. Most public operations run inside a task scope and rethrow failures through
 * the task manager's error writer.
 */
using TalleRex.Base.Common;
using TalleRex.Base.Defer;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.ObjectAuditLog;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.Extensions;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.HostedSolution;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Azure;
using EsEoSpamFilteringConfigs = TalleRex.EnterpriseServer.Base.HostedSolution.EsEoSpamFilteringConfigs;

namespace TalleRex.EnterpriseServer.Code.ExchangeOnline
{
    public partial class ExchangeOnlineController : IExchangeOnlineController
    {
        /// <summary>
        /// Handles the malware, anti-phish and anti-spam policies in turn, each the same way. It
        /// picks the requested policy or the global one, then reads the tenant's existing default
        /// policy. If that policy is missing, it creates one from the selection. If the existing
        /// policy does not validate against the selection, it rebuilds the policy and updates it in
        /// place. A policy that already matches is left untouched, so running this twice in a row
        /// makes no second change.
        /// </summary>
        public void Microsoft365SecuritySpamFilteringSettingsConfigure(
            int itemId,
            EsEoSpamFilteringConfigs esEoSpamFilteringConfigs)
        {
            using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "MICROSOFT365_SECURITY_SPAM_FILTERING_SETTINGS_CONFIGURE"))
            {
                try
                {
                    // Read once and shared by all three sections. If no global settings exist, the
                    // null-conditional reads below give a null selection whenever the global
                    // policy is the one chosen.
                    var globalPolicySettings = _userController.Value.GetGlobalExchangeOnlineSecurityPolicyInternal();

                    var selectedPolicy = esEoSpamFilteringConfigs.AntiMalwarePolicy;

                    // A supplied policy counts only when OverrideGlobalPolicy is true. For
                    // example, with OverrideGlobalPolicy false and an AntiMalwarePolicy supplied,
                    // the supplied policy is ignored and the global one is used.
                    if (selectedPolicy == null ||
                        !esEoSpamFilteringConfigs.OverrideGlobalPolicy)
                    {
                        selectedPolicy = globalPolicySettings?.AntiMalwarePolicy;
                    }
                    // Null here means no policy named "Default" was returned, which leads to the
                    // create branch rather than an update.
                    var antiMalwarePolicy = GetMicrosoft365SecurityMalwareFilterPolicy(itemId);

                    if (antiMalwarePolicy == null)
                    {
                        var malwareFilterPolicy = Microsoft365SecuritySpamFilteringHelper.BuildMalwareFilterPolicy(selectedPolicy);
                        CreateMalwareFilterPolicy(itemId, malwareFilterPolicy);
                    }
                    else if (!Microsoft365SecuritySpamFilteringHelper.ValidateMalwareFilterPolicy(antiMalwarePolicy, selectedPolicy))
                    {
                        var malwareFilterPolicy = Microsoft365SecuritySpamFilteringHelper.BuildMalwareFilterPolicy(selectedPolicy);
                        // Copying the existing Id makes the update target the tenant's current
                        // policy instead of describing a new one.
                        malwareFilterPolicy.Id = antiMalwarePolicy.Id;
                        UpdateMalwareFilterPolicy(itemId, malwareFilterPolicy);
                    }

                    // Uses the same selection rule as the malware section, with the same
                    // OverrideGlobalPolicy flag.
                    var selectedAntiPhishPolicy = esEoSpamFilteringConfigs.AntiPhishPolicy;

                    if (selectedAntiPhishPolicy == null ||
                        !esEoSpamFilteringConfigs.OverrideGlobalPolicy)
                    {
                        selectedAntiPhishPolicy = globalPolicySettings?.AntiPhishPolicy;
                    }
                    var antiPhishPolicy = GetMicrosoft365SecurityAntiPhishPolicy(itemId);

                    if (antiPhishPolicy == null)
                    {
                        var antiPhishFilterPolicy = Microsoft365SecuritySpamFilteringHelper.BuildAntiPhishPolicy(selectedAntiPhishPolicy);
                        CreateAntiPhishPolicy(itemId, antiPhishFilterPolicy);
                    }
                    else if (!Microsoft365SecuritySpamFilteringHelper.ValidateAntiPhishPolicy(antiPhishPolicy, selectedAntiPhishPolicy))
                    {
                        var antiPhishFilterPolicy = Microsoft365SecuritySpamFilteringHelper.BuildAntiPhishPolicy(selectedAntiPhishPolicy);
                        // Keeps the existing anti-phish policy's Id so the update replaces its
                        // settings.
                        antiPhishFilterPolicy.Id = antiPhishPolicy.Id;
                        UpdateAntiPhishPolicy(itemId, antiPhishFilterPolicy);
                    }

                    // Anti-spam settings map onto the hosted content filter policy, using the same
                    // selection rule as above.
                    var selectedAntiSpamPolicy = esEoSpamFilteringConfigs.AntiSpamPolicy;

                    if (selectedAntiSpamPolicy == null ||
                        !esEoSpamFilteringConfigs.OverrideGlobalPolicy)
                    {
                        selectedAntiSpamPolicy = globalPolicySettings?.AntiSpamPolicy;
                    }
                    var hostedContentFilterPolicy = GetMicrosoft365SecurityHostedContentFilterPolicy(itemId);

                    if (hostedContentFilterPolicy == null)
                    {
                        var hostedContentFilterPolicyObj = Microsoft365SecuritySpamFilteringHelper.BuildHostedContentFilterPolicy(selectedAntiSpamPolicy);
                        CreateHostedContentFilterPolicy(itemId, hostedContentFilterPolicyObj);
                    }
                    else if (!Microsoft365SecuritySpamFilteringHelper.ValidateHostedContentFilterPolicy(hostedContentFilterPolicy, selectedAntiSpamPolicy))
                    {
                        var hostedContentFilterPolicyObj = Microsoft365SecuritySpamFilteringHelper.BuildHostedContentFilterPolicy(selectedAntiSpamPolicy);
                        // Keeps the existing hosted content filter policy's Id so the update
                        // targets it.
                        hostedContentFilterPolicyObj.Id = hostedContentFilterPolicy.Id;
                        UpdateHostedContentFilterPolicy(itemId, hostedContentFilterPolicyObj);
                    }
                }
                catch (Exception ex)
                {
                    // Records the failure on the task and throws the exception that WriteError
                    // returns, so callers see the error after it has been logged.
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Resets the three default policies rather than deleting them. Each existing policy that
        /// fails its default-settings check is overwritten with default settings under its own Id.
        /// A missing policy is skipped and never created here.
        /// </summary>
        public void Microsoft365SecuritySpamFilteringSettingsRemove(int itemId)
        {
            using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "MICROSOFT365_SECURITY_SPAM_FILTERING_SETTINGS_REMOVE"))
            {
                try
                {
                    var antiMalwarePolicy = GetMicrosoft365SecurityMalwareFilterPolicy(itemId);

                    if (antiMalwarePolicy != null &&
                        !Microsoft365SecuritySpamFilteringHelper.ValidateMalwareFilterPolicy_DefaultSettings(antiMalwarePolicy))
                    {
                        // Only policies that differ from the defaults get an update, so a repeat
                        // call sends nothing to the server.
                        var malwareFilterPolicy = Microsoft365SecuritySpamFilteringHelper.BuildMalwareFilterPolicy_DefaultSettings();
                        malwareFilterPolicy.Id = antiMalwarePolicy.Id;
                        UpdateMalwareFilterPolicy(itemId, malwareFilterPolicy);
                    }

                    var antiPhishPolicy = GetMicrosoft365SecurityAntiPhishPolicy(itemId);

                    if (antiPhishPolicy != null && 
                        !Microsoft365SecuritySpamFilteringHelper.ValidateAntiPhishPolicy_DefaultSettings(antiPhishPolicy))
                    {
                        var antiPhishFilterPolicy = Microsoft365SecuritySpamFilteringHelper.BuildAntiPhishPolicy_DefaultSettings();
                        antiPhishFilterPolicy.Id = antiPhishPolicy.Id;
                        UpdateAntiPhishPolicy(itemId, antiPhishFilterPolicy);
                    }

                    var hostedContentFilterPolicy = GetMicrosoft365SecurityHostedContentFilterPolicy(itemId);

                    if (hostedContentFilterPolicy != null && 
                        !Microsoft365SecuritySpamFilteringHelper.ValidateHostedContentFilterPolicy_DefaultSettings(hostedContentFilterPolicy))
                    {
                        var hostedContentFilterPolicyObj = Microsoft365SecuritySpamFilteringHelper.BuildHostedContentFilterPolicy_DefaultSettings();
                        hostedContentFilterPolicyObj.Id = hostedContentFilterPolicy.Id;
                        UpdateHostedContentFilterPolicy(itemId, hostedContentFilterPolicyObj);
                    }
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Looks up malware filter policies by the name "Default" and returns the first. A null
        /// list or an empty one both give null. suppressErrorLog is passed straight through to the
        /// lookup.
        /// </summary>
        private ExchangeOnlineMalwareFilterPolicy GetMicrosoft365SecurityMalwareFilterPolicy(int itemId, bool suppressErrorLog = false)
        {
            var policies = GetMalwareFilterPolicies(itemId, "Default", suppressErrorLog);
            return policies == null ? null : policies.FirstOrDefault();
        }

        private ExchangeOnlineAntiPhishPolicy GetMicrosoft365SecurityAntiPhishPolicy(int itemId, bool suppressErrorLog = false)
        {
            // The anti-phish default policy is looked up under its own name, "Office365 AntiPhish
            // Default", unlike the other two lookups.
            var policies = GetAntiPhishPolicies(itemId, "Office365 AntiPhish Default", suppressErrorLog);
            return policies == null ? null : policies.FirstOrDefault();
        }

        private ExchangeOnlineHostedContentFilterPolicy GetMicrosoft365SecurityHostedContentFilterPolicy(int itemId, bool suppressErrorLog = false)
        {
            // A null or empty result gives null, which the configure path treats as "create".
            var policies = GetHostedContentFilterPolicies(itemId, "Default", suppressErrorLog);
            return policies == null ? null : policies.FirstOrDefault();
        }

        /// <summary>
        /// First asks for 1000 messages through Utils.RepeatingRunAttempts, called with 3, 5000 and
        /// the JSON-conversion error text. If a JSON conversion failure still escapes, it waits
        /// 15000 ms and makes one request for 100 messages. Connection errors and JSON conversion
        /// failures that reach the outer catch become warnings, and the method returns null instead
        /// of throwing.
        /// </summary>
        public ExchangeOnlineQuarantineMessage[] GetQuarantineMessages(int itemId)
        {
            using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "GET_QUARANTINE_MESSAGES"))
            {
                // Stays null unless a request returns, so it is still null on the warning paths
                // below.
                ExchangeOnlineQuarantineMessage[] quarantineMessages = null;

                try
                {
                    var org = GetOrganizationOrException(itemId);
                    var credentials = GetExchangeOnlineCredentials(org);
                    var exos = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);

                    try
                    {
                        var attempt = 0;
                        Utils.RepeatingRunAttempts(3, 5000, ExchangeOnlineErrorJsonConversionFailed, () =>
                        {
                            // The counter is captured by the lambda, so it counts every run.
                            // Nothing is logged on the first run, and from the second run on the
                            // attempt number is written.
                            attempt++;
                            if (attempt > 1)
                                _taskManager.Write($"Attempt number: {attempt} to retrieve QuarantineMessages.");

                            quarantineMessages = exos.GetQuarantineMessages(credentials, new GetQuarantineMessagesRequest
                            {
                                PageSize = 1000
                            });
                        });
                    }
                    catch (Exception exception)
                    {

                        // Only a JSON conversion failure triggers the smaller-page fallback. Any
                        // other error is rethrown to the outer catch.
                        if (!IsExchangeOnlineJSONConversionFailedError(exception.Message))
                            throw;

                        Thread.Sleep(15000);

                        // Falls back from 1000 to 100 items per request after the 15000 ms pause.
                        var pageSize = 100; 
                        _taskManager.Write($"Attempt to retrieve the default amount of QuarantineMessages: {pageSize}.");                     

                        quarantineMessages = exos.GetQuarantineMessages(credentials, new GetQuarantineMessagesRequest
                        {
                            PageSize = pageSize 
                        });
                    }                                       
                }
                catch (Exception ex)
                {
                    // Reached for errors from the setup calls, from the fallback request and from
                    // rethrown errors. Matching on the message text decides whether the caller
                    // gets a warning and null, or a thrown error.
                    if(IsExchangeOnlineConnectionError(ex.Message))
                    {
                        _taskManager.WriteWarning($"Invalid Exchange Online Credentials. Message:{ex.Message}.");
                        return quarantineMessages;
                    }
                    if (IsExchangeOnlineJSONConversionFailedError(ex.Message))
                    {
                        _taskManager.WriteWarning($"Exchange Online - JSONConversionFailed. Message:{ex.Message}.");
                        return quarantineMessages;
                    }
                    throw _taskManager.WriteError(ex);
                }
                return quarantineMessages;
            }
        }

        /// <summary>
        /// Runs without a task scope or error wrapping, so exceptions reach the caller unchanged.
        /// domainId appears only in the log line, and the lookup itself uses domainName.
        /// </summary>
        public bool GetDkimSigningConfigEnabled(int itemId, int domainId, string domainName)
        {
            _taskManager.Write($"GetDkimSigningConfigEnabled(DomainId: {domainId}, DomainName: {domainName})");

            var org = GetOrganizationOrException(itemId);
            var credentials = GetExchangeOnlineCredentials(org);
            var serviceId = GetMosServiceId(org.PackageId);

            _taskManager.Write($"GetMosServiceId: {serviceId}");

            var exos = GetExchangeOnlineServer(serviceId, itemId);

            _taskManager.Write($"ServerId: {exos.ServerId}, ServerUrl: {exos.ServerUrl}");

            var result = exos.GetDkimSigningConfigEnabled(credentials, domainName);

            _taskManager.Write($"GetDkimSigningConfigEnabled: {result}");

            return result;
        }

        /// <summary>
        /// Fetches all inbound connectors, writes the whole list to the task log as JSON, and
        /// returns the first connector whose SenderDomains contains domainName or the entry
        /// "smtp:*;1". It returns null when none matches, and connectors with null SenderDomains
        /// are skipped.
        /// </summary>
        public ExchangeOnlineInboundConnector GetExchangeOnlineInboundConnectorByDomainName(
            int itemId,
            int domainId,
            string domainName)
        {
            _taskManager.Write($"GetExchangeOnlineInboundConnectorByDomainName(domainId: {domainId}, DomainName: {domainName})");

            var org = GetOrganizationOrException(itemId);
            var credentials = GetExchangeOnlineCredentials(org);
            var serviceId = GetMosServiceId(org.PackageId);

            _taskManager.Write($"GetMosServiceId: {serviceId}");

            var exos = GetExchangeOnlineServer(serviceId, itemId);

            _taskManager.Write($"ServerId: {exos.ServerId}, ServerUrl: {exos.ServerUrl}");

            var list = exos.GetInboundConnectorList(credentials);

            _taskManager.Write($"InboundConnectorList: {Newtonsoft.Json.JsonConvert.SerializeObject(list)}");

            // The first match in list order wins. A connector that lists "smtp:*;1" matches any
            // domainName, so it is returned even when a domain-specific connector appears later in
            // the list.
            return list
                .FirstOrDefault(x => x.SenderDomains != null && 
                                    (x.SenderDomains.Contains(domainName) ||
                                    x.SenderDomains.Contains("smtp:*;1")));
        }

        /// <summary>
        /// The automapping flag only chooses which server call is made, and the server's boolean is
        /// returned as is. There is no task scope or error wrapping here.
        /// </summary>
        public bool AddMailboxPermissionFullAccess(
            int itemId,
            string accessForIdentity,
            string accessByIdentity,
            bool automapping)
        {
            var org = GetOrganizationOrException(itemId);
            var credentials = GetExchangeOnlineCredentials(org);
            var exos = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);

            return automapping ?
                exos.AddMailboxPermissionFullAccessWithAutomapping(credentials, accessForIdentity, accessByIdentity) :
                exos.AddMailboxPermissionFullAccess(credentials, accessForIdentity, accessByIdentity);
        }

        /// <summary>
        /// Always passes true, so this method only hides the mailbox and never unhides it.
        /// </summary>
        public async Task HideMailboxFromAddressLists(int itemId, string identity)
        {
            var org = GetOrganizationOrException(itemId);
            var credentials = GetExchangeOnlineCredentials(org);
            var exos = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);

            await exos.HideFromAddressListsAsync(credentials, identity, true);
        }

        /// <summary>
        /// The stored disclaimer is loaded before any branch, so the lookup runs when creating as
        /// well as when updating. When creating, the disclaimer is created remotely and the method
        /// returns without syncing members. When updating, the remote disclaimer is updated, its
        /// members are resynced from the locally linked accounts, and the old rule is removed if
        /// its name changed.
        /// </summary>
        public async Task SetDisclaimer(int orgItemId, ExchangeDisclaimer disclaimer, bool create)
        {
            // An inactive account makes the method return silently, with no task started and no
            // error raised.
            if (_securityContext.CheckAccount(DemandAccount.IsActive) < 0)
                return;

            using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "SET_EXCHANGE_DISCLAIMER"))
            {
                // Labels the task with the disclaimer's name, so log entries for this task
                // identify the item.
                disclaimer.DisclaimerName.SetItemName(_taskManager);

                try
                {
                    var storedDisclaimer = GetDisclaimerOrException(disclaimer.ExchangeDisclaimerId, orgItemId);
                    var exos = GetDisclaimerExchangeOnlineServer(orgItemId, out ExchangeOnlineCredentials credentials);

                    // With no disclaimer server available, the method returns and makes no remote
                    // or local change.
                    if (exos == null)
                        return;

                    if (create)
                    {
                        await exos.CreateDisclaimerAsync(credentials, disclaimer);
                        return;
                    }

                    await exos.UpdateDisclaimerAsync(credentials, disclaimer);

                    // Membership comes from local records. The account ids linked to this
                    // disclaimer are turned into email addresses and synced to the server.
                    int[] accountIds = await _organizationController.Value.GetOrganizationAccountsByDisclaimerId(orgItemId, disclaimer.ExchangeDisclaimerId);
                    await SyncDisclaimerMembers(exos, credentials, disclaimer, GetAccountEmails(orgItemId, accountIds));

                    // The old rule is removed only after the updated disclaimer and its members
                    // are in place. For example, if the stored and new unique names produce
                    // different rule names, the disclaimer under the stored name is removed. When
                    // both names give the same rule, nothing is removed.
                    if (ExchangeDisclaimer.GetExchangeOnlineRuleName(storedDisclaimer.WSPUniqueName) != ExchangeDisclaimer.GetExchangeOnlineRuleName(disclaimer.WSPUniqueName))
                        await exos.RemoveDisclaimerAsync(credentials, storedDisclaimer.WSPUniqueName, storedDisclaimer.WSPUniqueName);
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Moves an account into a disclaimer. It reads the account's current disclaimer id before
        /// changing anything, removes the account remotely from a different current disclaimer, and
        /// then adds it to the new one. The local record and audit entry are written even when no
        /// server is available, but a remote failure stops the method before the local write.
        /// </summary>
        public async Task AddDisclaimerMember(int orgItemId, int accountId, int disclaimerId)
        {
            if (_securityContext.CheckAccount(DemandAccount.IsActive) < 0)
                return;

            using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "ADD_DISCLAIMER_MEMBER"))
            {
                try
                {
                    var account = GetOrganizationAccountOrException(orgItemId, accountId);
                    account.PrimaryEmailAddress.SetItemName(_taskManager);

                    var disclaimer = GetDisclaimerOrException(disclaimerId, orgItemId);
                    int oldDisclaimerId = _dataProvider.GetExchangeAccountDisclaimerId(accountId);

                    var exos = GetDisclaimerExchangeOnlineServer(orgItemId, out ExchangeOnlineCredentials credentials);
                    if (exos != null)
                    {
                        // For example, if the account is in disclaimer 5 and is moved to 7, it is
                        // removed from 5 and added to 7. If the stored id is 0 or already 7, only
                        // the add is made.
                        if (oldDisclaimerId > 0 && oldDisclaimerId != disclaimerId)
                        {
                            var oldDisclaimer = GetDisclaimer(oldDisclaimerId, orgItemId);
                            // A previous disclaimer that no longer exists is skipped rather than
                            // treated as an error.
                            if (oldDisclaimer != null)
                                await exos.RemoveDisclaimerMemberAsync(credentials, account.PrimaryEmailAddress, oldDisclaimer.WSPUniqueName);
                        }

                        await exos.AddDisclaimerMemberAsync(credentials, account.PrimaryEmailAddress, disclaimer.WSPUniqueName);
                    }
                    // The local record is written after the remote calls, so a failed remote step
                    // leaves it on the old value.
                    _dataProvider.SetExchangeAccountDisclaimerId(accountId, disclaimerId);
                    LogAccountAuditEventById(accountId, ObjectAuditLogActionType.Update, "Added to disclaimer group", new { DisclaimerId = disclaimerId });
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// The remote removal is attempted whenever a server exists. The local record is cleared to
        /// 0 and audited only if the account is currently linked to this disclaimer. For example,
        /// an account linked to 9 and called with 4 keeps its link to 9, and no audit entry is
        /// written.
        /// </summary>
        public async Task RemoveDisclaimerMember(int orgItemId, int accountId, int disclaimerId)
        {
            if (_securityContext.CheckAccount(DemandAccount.IsActive) < 0)
                return;

            using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "REMOVE_DISCLAIMER_MEMBER"))
            {
                try
                {
                    var account = GetOrganizationAccountOrException(orgItemId, accountId);
                    account.PrimaryEmailAddress.SetItemName(_taskManager);

                    var disclaimer = GetDisclaimerOrException(disclaimerId, orgItemId);

                    var exos = GetDisclaimerExchangeOnlineServer(orgItemId, out ExchangeOnlineCredentials credentials);
                    if (exos != null)
                        await exos.RemoveDisclaimerMemberAsync(credentials, account.PrimaryEmailAddress, disclaimer.WSPUniqueName);

                    if (_dataProvider.GetExchangeAccountDisclaimerId(accountId) != disclaimerId)
                        return;

                    _dataProvider.SetExchangeAccountDisclaimerId(accountId, 0);
                    LogAccountAuditEventById(accountId, ObjectAuditLogActionType.Update, "Removed from disclaimer group", new { DisclaimerId = disclaimerId });
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Removes the disclaimer remotely only. This method changes no local account links or
        /// disclaimer records, and does nothing remotely if no server is available.
        /// </summary>
        public async Task RemoveDisclaimer(int orgItemId, int disclaimerId)
        {
            if (_securityContext.CheckAccount(DemandAccount.IsActive) < 0)
                return;

            using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "REMOVE_DISCLAIMER"))
            {
                try
                {
                    var disclaimer = GetDisclaimerOrException(disclaimerId, orgItemId);
                    disclaimer.DisclaimerName.SetItemName(_taskManager);

                    var exos = GetDisclaimerExchangeOnlineServer(orgItemId, out ExchangeOnlineCredentials credentials);
                    if (exos != null)
                        await exos.RemoveDisclaimerAsync(credentials, disclaimer.WSPUniqueName, disclaimer.WSPUniqueName);
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Saves the settings locally first. Then, only if asked and a default disclaimer id above
        /// 0 is set, it assigns that default to accounts that have no disclaimer yet.
        /// </summary>
        public async Task UpdateOrganizationEmailDisclaimerSettings(int itemId, ExchangeDisclaimerSettings settings, bool updateAccountsWithoutDisclaimer)
        {
            if (_securityContext.CheckAccount(DemandAccount.IsActive) < 0)
                return;

            using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "UPDATE_DISCLAIMER_SETTINGS"))
            {
                try
                {
                    _organizationController.Value.UpdateOrganizationEmailDisclaimerSettings(itemId, settings);
                    if (updateAccountsWithoutDisclaimer && settings.DefaultDisclaimerId > 0)
                        await UpdateAccountsWithoutDisclaimer(itemId, settings.DefaultDisclaimerId);
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Selects accounts with no disclaimer and a non-empty primary email. If there are none, it
        /// returns before contacting the server. The accounts are synced to the default disclaimer,
        /// and the local link is then written for every account whose email did not fail the sync.
        /// </summary>
        private async Task UpdateAccountsWithoutDisclaimer(int itemId, int defaultDisclaimerId)
        {
            var disclaimer = GetDisclaimerOrException(defaultDisclaimerId, itemId);
            // A HashSet gives constant-time membership checks while filtering the mailbox list.
            var accountsWithDisclaimer = new HashSet<int>(await _organizationController.Value.GetOrganizationAccountsWithDisclaimer(itemId));
            var mailboxes = GetExchangeOnlineAccounts(itemId, "")
                .Where(m => !accountsWithDisclaimer.Contains(m.AccountId) && !string.IsNullOrEmpty(m.PrimaryEmailAddress))
                .ToList();

            if (mailboxes.Count == 0)
                return;

            var exos = GetDisclaimerExchangeOnlineServer(itemId, out ExchangeOnlineCredentials credentials);
            // Without a server the failed set is empty, so every selected account gets the local
            // link with no remote change.
            var failed = exos == null
                ? new HashSet<string>()
                : await SyncDisclaimerMembers(exos, credentials, disclaimer, [.. mailboxes.Select(m => m.PrimaryEmailAddress)]);

            // For example, with three selected mailboxes and one email reported as failed, only
            // the other two accounts get the default disclaimer id locally.
            foreach (var mailbox in mailboxes.Where(m => !failed.Contains(m.PrimaryEmailAddress)))
                _dataProvider.SetExchangeAccountDisclaimerId(mailbox.AccountId, defaultDisclaimerId);
        }
    }
}
