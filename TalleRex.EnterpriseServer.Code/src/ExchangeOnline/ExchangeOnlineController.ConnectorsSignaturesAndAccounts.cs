/*
 * Runs Exchange Online operations for an organization identified by itemId: inbound and outbound
 * connector changes, mailbox statistics, account lookups, mailbox signature assignment, RMS
 * template, OME configuration and data classification reads, customization enablement and empty
 * distribution list discovery. Most remote calls follow one path: open a task scope in
 * _taskManager, resolve the organization, build credentials with GetExchangeOnlineCredentials, get
 * a proxy from the organization's package service id, then call the proxy. Failures inside such a
 * scope are passed to _taskManager.WriteError and rethrown. Signature methods do not call the
 * proxy; they write through _dataProvider or _exchangeServerController and record an account audit
 * event.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Net.Mail;
using System.Threading.Tasks;
using TalleRex.Base.Common;
using TalleRex.Base.Defer;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.Extensions;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.SharePoint;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.ExchangeOnlineServices.Journaling;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.ObjectAuditLog;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.ExchangeOnline
{
    public partial class ExchangeOnlineController : IExchangeOnlineController
    {
        #region Inbound Email

        /// <summary>
        /// Enables or disables one inbound connector in the tenant. The identity becomes the task's
        /// item name before any remote work, so a failure logged later is attached to that
        /// connector.
        /// </summary>
        public void SetEnabledInboundConnector(int itemId, string identity, bool enabled)
        {
            // The using block disposes the task scope on every exit path, including the rethrow in
            // the catch below.
            using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "SET_ENABLED_INBOUND_CONNECTOR", itemId))
            {
                LogExtension.SetItemName(identity, _taskManager);

                try
                {
                    // Resolving the organization and building credentials sit inside the try, so a
                    // missing organization is also logged through WriteError.
                    var org = GetOrganizationOrException(itemId);
                    var credentials = GetExchangeOnlineCredentials(org);

                    // The proxy is selected by the service id of the organization's package
                    // together with itemId; the same pair is used by every remote method here.
                    var exosProxy = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);

                    exosProxy.SetEnabledInboundConnector(credentials, identity, enabled);
                }
                catch (Exception ex)
                {
                    // The exception returned by WriteError is thrown, so callers receive whatever
                    // WriteError produces rather than the original object.
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Removes an inbound connector and then the contact with the same identity. A failed
        /// connector removal is only a warning, so the contact removal still runs; a failed contact
        /// removal reaches the outer catch and is rethrown.
        /// </summary>
        public void RemoveInboundConnector(int itemId, string identity)
        {
            using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "REMOVE_INBOUND_CONNECTOR", itemId))
            {
                LogExtension.SetItemName(identity, _taskManager);

                try
                {
                    var org = GetOrganizationOrException(itemId);
                    var credentials = GetExchangeOnlineCredentials(org);

                    var exosProxy = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
                    try
                    {
                        // This inner try keeps the contact cleanup in the following step from
                        // depending on the connector still existing.
                        exosProxy.RemoveInboundConnector(credentials, identity);
                    }
                    catch (Exception ex)
                    {
                        _taskManager.WriteWarning("RemoveInboundConnector. " + ex.Message);
                    }

                    // Runs after the connector step whether that step succeeded or produced a
                    // warning.
                    exosProxy.RemoveContact(credentials, identity);
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Reads one outbound connector; unlike the setters, no item name is set on the task.
        /// </summary>
        public ExchangeOnlineOutboundConnector GetOutboundConnector(int itemId, string identity)
        {
            using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "GET_OUTBOUND_CONNECTOR", itemId))
            {
                try
                {
                    var org = GetOrganizationOrException(itemId);
                    var credentials = GetExchangeOnlineCredentials(org);
                    var exosProxy = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
                    return exosProxy.GetOutboundConnector(credentials, identity);
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Saves an outbound connector after pinning its routing: the domain derived from the
        /// contact that shares the connector's identity is added to RecipientDomains, and
        /// UseMxRecord and IsTransportRuleScoped are forced to false. The passed connector object
        /// is changed in place before it is sent, so the caller sees these values afterwards.
        /// </summary>
        public void SetOutboundConnector(int itemId, ExchangeOnlineOutboundConnector connector)
        {
            using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "SET_OUTBOUND_CONNECTOR", itemId))
            {
                LogExtension.SetItemName(connector?.Identity, _taskManager);

                try
                {
                    var org = GetOrganizationOrException(itemId);
                    var credentials = GetExchangeOnlineCredentials(org);

                    var exosProxy = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);

                    // The contact looked up by the connector identity is the only source of the
                    // recipient domain added below.
                    var contact = exosProxy.GetContact(credentials, connector.Identity);

                    var domain = GetOutboundConnectorName(contact);

                    // These two flags are overwritten whatever the caller supplied, so they cannot
                    // be turned on through this method.
                    connector.UseMxRecord = false;
                    connector.IsTransportRuleScoped = false;
                    connector.RecipientDomains.Add(domain);

                    exosProxy.SetOutboundConnector(credentials, connector);
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Removes the outbound connector with this identity and then the contact with the same
        /// identity, mirroring RemoveInboundConnector. A connector failure becomes a warning; a
        /// contact failure is logged and rethrown.
        /// </summary>
        public void RemoveJournalingRule(int itemId, string identity)
        {
            using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "REMOVE_JOURNALING_RULE", itemId))
            {
                try
                {
                    var org = GetOrganizationOrException(itemId);
                    var credentials = GetExchangeOnlineCredentials(org);

                    var exosProxy = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);

                    try
                    {
                        exosProxy.RemoveOutboundConnector(credentials, identity);
                    }
                    catch (Exception ex)
                    {
                        _taskManager.WriteWarning("RemoveOutboundConnector. " + ex.Message);
                    }

                    exosProxy.RemoveContact(credentials, identity);
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        #endregion

        /// <summary>
        /// Has no task scope and no catch, so any failure propagates to the caller without being
        /// written to the task log.
        /// </summary>
        public ExchangeOnlineMailboxStatistics GetMailboxStatistics(int itemId, string identity)
        {
            var org = GetOrganizationOrException(itemId);

            var credentials = GetExchangeOnlineCredentials(org);
            var exosProxy = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
            return exosProxy.GetMailboxStatistics(credentials, identity);
        }

        /// <summary>
        /// Searches the organization's accounts whose IsO365Account column equals "1". A null or
        /// empty accountTypes falls back to ExchangeOnlineAccountsDefaultTypes; for example "" uses
        /// the defaults, while any non-empty string is passed through unchanged.
        /// </summary>
        public List<ExchangeAccount> GetExchangeOnlineAccounts(int itemId, string accountTypes = "")
        {
            List<ExchangeAccount> exchangeAccounts;
            if (string.IsNullOrEmpty(accountTypes))
            {
                // nameof yields the literal column name "IsO365Account", so renaming the property
                // changes the filtered column too.
                exchangeAccounts = _exchangeServerController.Value.SearchAccountsByTypes(itemId,
                    ExchangeOnlineAccountsDefaultTypes, nameof(ExchangeAccount.IsO365Account), "1", string.Empty);
            }
            else
            {
                exchangeAccounts = _exchangeServerController.Value.SearchAccountsByTypes(itemId,
                    accountTypes, nameof(ExchangeAccount.IsO365Account), "1", string.Empty);
            }
            return exchangeAccounts;
        }

        /// <summary>
        /// Stores only the signature id on the account and writes an audit entry; nothing is sent
        /// to Exchange Online.
        /// </summary>
        public void SetMailBoxSignatureJustWriteToDb(int accountId, int emailSignatureId, int itemId)
        {
            using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "SET_MAILBOX_SIGNATURE", itemId))
            {
                // The lookup runs before the try, so a failure here leaves the method without
                // going through WriteError; a null account only gives the task a null item name.
                var account = _exchangeServerController.Value.GetAccount(itemId, accountId, false);
                LogExtension.SetItemName(account?.PrimaryEmailAddress, _taskManager);

                try
                {
                    _dataProvider.SetExchangeAccountEmailSignatureId(accountId, emailSignatureId);
                    this.LogAccountAuditEventById(accountId, ObjectAuditLogActionType.Update, "Mailbox signature changed", new {EmailSignatureId = emailSignatureId});
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Resolves the account id first, without a task scope, then delegates to
        /// SetMailBoxSignatureJustWriteToDb, which opens its own task. An id of zero or less logs
        /// an error and returns without writing anything.
        /// </summary>
        public void SetMailBoxSignatureByAccountName(int itemId, string identity, int emailSignatureId)
        {
            int accountId;
            try
            {
                accountId = GetAccountIdByEoIdentity(itemId, identity);
                if (accountId <= 0)
                {
                    _taskManager.WriteError($"Account {identity} was not found");
                    return;
                }
            }
            catch (Exception ex)
            {
                // A task scope is opened only when the lookup throws, so the error is recorded
                // under this method's task name with the identity attached.
                using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "SET_MAILBOX_SIGNATURE_BY_NAME", itemId))
                {
                    LogExtension.SetItemName(identity, _taskManager);
                    _taskManager.WriteError(ex);
                    // A bare throw keeps the original exception and its stack trace.
                    throw;
                }
            }

            SetMailBoxSignatureJustWriteToDb(accountId, emailSignatureId, itemId);
        }

        /// <summary>
        /// Sets both the new-message and the reply signature for the account found by identity. The
        /// audit entry is written only after the await completes, so a failed update leaves no
        /// audit record; the original exception is rethrown after logging.
        /// </summary>
        public async Task SetMailBoxSignaturesByAccountName(int itemId, string identity,
            int emailSignatureId, int replySignatureId)
        {
            using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "SET_MAILBOX_SIGNATURES_BY_NAME", itemId))
            {
                LogExtension.SetItemName(identity, _taskManager);

                try
                {
                    var accountId = GetAccountIdByEoIdentity(itemId, identity);
                    // Zero or a negative id means the identity did not resolve; the method returns
                    // normally without raising an exception.
                    if (accountId <= 0)
                    {
                        _taskManager.WriteError($"Account {identity} was not found");
                        return;
                    }

                    await _exchangeServerController.Value.SetExchangeAccountSignaturesAsync(accountId, emailSignatureId,
                        replySignatureId, itemId);
                    this.LogAccountAuditEventById(accountId, ObjectAuditLogActionType.Update, "Mailbox signatures changed", new {EmailSignatureId = emailSignatureId, ReplySignatureId = replySignatureId});
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Same as SetMailBoxSignaturesByAccountName, but it takes the account id directly and
        /// reads the account only to name the task item.
        /// </summary>
        public async Task SetMailBoxSignaturesByAccountId(int itemId, int accountId, int emailSignatureId, int replySignatureId)
        {
            using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "SET_MAILBOX_SIGNATURES_BY_ACCOUNT_ID", itemId))
            {
                var account = _exchangeServerController.Value.GetAccount(itemId, accountId, false);
                LogExtension.SetItemName(account?.PrimaryEmailAddress, _taskManager);

                try
                {
                    await _exchangeServerController.Value.SetExchangeAccountSignaturesAsync(accountId, emailSignatureId,
                        replySignatureId, itemId);
                    this.LogAccountAuditEventById(accountId, ObjectAuditLogActionType.Update, "Mailbox signatures changed", new {EmailSignatureId = emailSignatureId, ReplySignatureId = replySignatureId});
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Reassigns the organization's configured signature to its Exchange Online accounts. It
        /// returns without changes when there are no accounts, no organization or no signature
        /// record. A failure for one account is logged and the loop moves on, so one bad account
        /// does not stop the others.
        /// </summary>
        public void UpdateOrganizationEmailSignatures(int itemId, bool isSetupToDefault = false)
        {
            // This task is started without itemId, unlike most others in this class.
            using (var task = _taskManager.StartTask(ExchangeOnlineTaskSourceName,
                "UPDATE_ORGANIZATION_EXCHANGE_ACCOUNTS_EMAIL_SIGNATURES"))
            {
                try
                {
                    var accounts = GetExchangeOnlineAccounts(itemId);
                    if (accounts == null || accounts.Count == 0)
                        return;

                    var org = GetOrganizationOrNull(itemId);
                    if (org == null)
                        return;

                    var setting = _organizationController.Value.GetOrganizationEmailSignatureSettings(itemId);
                    // A null SignatureId is looked up as id 0; the null check below ends the
                    // method when that lookup returns nothing.
                    var signature = _organizationController.Value.GetEmailSignatureById(setting.SignatureId ?? 0);

                    if (signature == null)
                        return;

                    foreach (var account in accounts)
                    {
                        try
                        {
                            // Example with SignatureId 7: in refresh mode, an account holding 7 is
                            // rewritten and accounts holding 0 or 3 are skipped. In default mode,
                            // an account holding 0 receives 7 and an account holding 3 is skipped.
                            // If SignatureId is null, refresh mode skips every account, because an
                            // int never equals null.
                            var signatureId = _dataProvider.GetExchangeAccountEmailSignatureId(account.AccountId);
                            // With isSetupToDefault, accounts without a signature get the
                            // organization's signature; otherwise accounts already on it are
                            // refreshed. Accounts with any other signature are left alone.
                            if (isSetupToDefault ? signatureId > 0 : signatureId != setting.SignatureId)
                                continue;

                            // The value written is the ID of the signature record that was loaded,
                            // not the setting value itself.
                            _dataProvider.SetExchangeAccountEmailSignatureId(account.AccountId, signature.ID);
                        }
                        catch (Exception ex)
                        {
                            _taskManager.WriteError(ex);
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Calling ToList inside the try means any failure while reading the proxy's result is
        /// logged under this task.
        /// </summary>
        public List<ExchangeOnlineRMSTemplate> GetRMSTemplate(int itemId)
        {
            using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "GET_RMS_TEMPLATE", itemId))
            {
                try
                {
                    var org = GetOrganizationOrException(itemId);
                    var credentials = GetExchangeOnlineCredentials(org);
                    var exosProxy = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
                    return exosProxy.GetRMSTemplate(credentials).ToList();
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Follows the same call path as GetRMSTemplate and returns the tenant's OME configurations
        /// as a list.
        /// </summary>
        public List<ExchangeOnlineOMEConfiguration> GetOMEConfiguration(int itemId)
        {
            using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "GET_OME_CONFIGURATION", itemId))
            {
                try
                {
                    var org = GetOrganizationOrException(itemId);
                    var credentials = GetExchangeOnlineCredentials(org);
                    var exosProxy = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
                    return exosProxy.GetOMEConfiguration(credentials).ToList();
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Follows the same call path as GetRMSTemplate and returns the tenant's data
        /// classifications as a list.
        /// </summary>
        public List<ExchangeOnlineDataClassification> GetDataClassification(int itemId)
        {
            using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "GET_DATA_CLASSIFICATION", itemId))
            {
                try
                {
                    var org = GetOrganizationOrException(itemId);
                    var credentials = GetExchangeOnlineCredentials(org);
                    var exosProxy = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
                    return exosProxy.GetDataClassification(credentials).ToList();
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }


        /// <summary>
        /// Gets exchange account by ID.
        /// </summary>
        /// <param name="itemId">Parent Organization Id</param>
        /// <param name="accountId">Account ID</param>
        public ExchangeAccount GetAccountById(int itemId, int accountId)
        {
            return _exchangeServerController.Value.GetAccount(itemId, accountId, false);
        }

        /// <summary>
        /// Gets a list of exchange accounts by their IDs.
        /// An account that cannot be resolved is skipped and the error is logged.
        /// </summary>
        /// <param name="itemId">Parent Organization Id</param>
        /// <param name="accountIds">list of account IDs to search for</param>
        public List<ExchangeAccount> GetAccountsByIds(int itemId, int[] accountIds)
        {
            var accounts = new List<ExchangeAccount>();
            // The order of the result follows accountIds, and accountIds must not be null, because
            // foreach over a null array throws.
            foreach (var accountId in accountIds)
            {
                ExchangeAccount account;
                try
                {
                    account = _exchangeServerController.Value.GetAccount(itemId, accountId, false);
                }
                catch (Exception resolveEx)
                {
                    // The exception returned by WriteError is discarded here, so the loop
                    // continues with the next id.
                    _taskManager.WriteError(resolveEx, $"GetAccountsByIds: failed to resolve account {accountId}");
                    continue;
                }
                // A lookup that returns null is dropped without a log entry, unlike a lookup that
                // throws.
                if (account != null)
                    accounts.Add(account);
            }
            return accounts;
        }

        /// <summary>
        /// Gets exchange account by ID.
        /// </summary>
        /// <param name="itemId">Parent Organization Id</param>
        /// <param name="accountId">Account ID</param>
        public ExchangeAccount GetAccountByIdWithOnlineTypes(int itemId, int accountId)
        {
            // Has the same body as GetAccountById.
            return _exchangeServerController.Value.GetAccount(itemId, accountId, false);
        }

        public ExchangeAccount GetExchangeAccountByUpn(int itemId, string upn)
        {
            // Every row the data reader returns for this UPN and item is loaded into a list before
            // PickAccountByUpn chooses one.
            return PickAccountByUpn(ObjectUtils.CreateListFromDataReader<ExchangeAccount>(
                _dataProvider.GetExchangeAccountByUserPrincipalName(upn, itemId)));
        }

        /// <summary>
        /// From a list of tenant accounts sharing a UPN, prefers an account that is neither a guest nor
        /// stranded cloud-only, then any non-guest account, else the first one.
        /// 0 accounts → null.
        /// </summary>
        internal static ExchangeAccount PickAccountByUpn(
            global::System.Collections.Generic.IReadOnlyCollection<ExchangeAccount> accounts)
        {
            // Example: [Guest A, StrandedCloudOnly B, another type C] gives C; [Guest A,
            // StrandedCloudOnly B] gives B; [Guest A] gives A; an empty list gives null.
            var preferred = accounts.FirstOrDefault(a =>
                a.AccountType != ExchangeAccountType.Guest &&
                a.AccountType != ExchangeAccountType.StrandedCloudOnly);
            return preferred
                   ?? accounts.FirstOrDefault(a => a.AccountType != ExchangeAccountType.Guest)
                   ?? accounts.FirstOrDefault();
        }

        /// <summary>
        /// Enables organization customization in the tenant once and records that in the O365
        /// settings. The flag is saved only after the proxy call returns, so a failed call leaves
        /// it unset and the next call tries again. Errors are logged in a task scope opened just
        /// for them and are not rethrown.
        /// </summary>
        public void EnableOrganizationCustomizationIfNotYet(int itemId)
        {
            try
            {
                var orgSettings = _organizationController.Value.GetOrganizationO365Settings(itemId);

                if (orgSettings.OrganizationIsAlreadyEnabledForCustomization == false)
                {
                    var org = GetOrganizationOrException(itemId);
                    var credentials = GetExchangeOnlineCredentials(org);

                    var exosProxy = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);

                    // If this call throws, the settings update below is skipped and the stored
                    // flag stays unchanged.
                    exosProxy.EnableOrganizationCustomizationIfNotYet(credentials);

                    orgSettings.OrganizationIsAlreadyEnabledForCustomization = true;

                    _organizationController.Value.UpdateOrganizationO365Settings(itemId, orgSettings);
                }
            }
            catch (Exception ex)
            {
                using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "ENABLE_ORGNIZATION_CUSTOMIZATION_IF_NOT_YET", itemId))
                {
                    _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Lists the tenant's empty distribution lists and fills ManagedBy for each from its
        /// manager identities. Connection errors and server-side errors become warnings and return
        /// whatever has been collected so far; any other error is logged and rethrown.
        /// </summary>
        public List<ExchangeOnlineEmptyDistributionListModel> GetEmptyDistributionLists(int itemId)
        {
            using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "GET_EMPTY_DISTRIBUTION_LISTS"))
            {
                // Initialized before the try, so the warning paths in the catch can return an
                // empty list when no run succeeded.
                var distributionListModels = new List<ExchangeOnlineEmptyDistributionListModel>();

                try
                {
                    var org = GetOrganizationOrException(itemId);
                    var credentials = GetExchangeOnlineCredentials(org);
                    var exos = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);

                    var attempt = 0;
                    // Utils.RepeatingRunAttempts may run the lambda more than once; each run
                    // reassigns distributionListModels, so results from an earlier run are
                    // replaced.
                    Utils.RepeatingRunAttempts(5, 5000,
                        new[] { ExchangeOnlineErrorJsonConversionFailed, ExchangeOnlineServerErrorMessage },
                        () =>
                        {
                            // The counter outlives each run, so from the second run on a progress
                            // line reports the attempt number.
                            if (++attempt > 1)
                            {
                                _taskManager.Write($"Attempt number: {attempt} to retrieve EmptyDistributionLists.");
                            }
                            distributionListModels = exos.GetEmptyDistributionLists(credentials).ToList();
                            
                            foreach (var distributionList in distributionListModels)
                            {
                                try
                                {
                                    // Lists without manager identities get an empty ManagedBy
                                    // rather than null, so callers can enumerate it without a null
                                    // check.
                                    if (distributionList.ManagedByIdentity == null ||
                                        distributionList.ManagedByIdentity.Count == 0)
                                    {
                                        distributionList.ManagedBy = new List<ExchangeOnlineAccount>();
                                        continue;
                                    }

                                    // Retrieve full account details for each manager
                                    // Skip managers whose mailbox cannot be found
                                    distributionList.ManagedBy = distributionList.ManagedByIdentity
                                        .Select(id =>
                                        {
                                            try
                                            {
                                                // Each manager identity costs one proxy call; a
                                                // failure returns null for that manager instead of
                                                // ending the whole list.
                                                return exos.GetExchangeOnlineMailbox(credentials, id);
                                            }
                                            catch (Exception getEx) when (getEx.Message.Contains("ManagementObjectNotFoundException", StringComparison.InvariantCultureIgnoreCase) 
                                                || getEx.Message.Contains("couldn't be found", StringComparison.InvariantCultureIgnoreCase) 
                                                || getEx.Message.Contains("Sequence contains no elements", StringComparison.InvariantCultureIgnoreCase))
                                            {
                                                // Manager mailbox not found - skip it
                                                _taskManager.WriteWarning($"Could not find mailbox for manager with ID: {id}");
                                                return null;
                                            }
                                            catch (Exception getEx)
                                            {
                                                // Log but don't fail for any other errors on individual recipient resolution
                                                _taskManager.WriteWarning($"Unable to retrieve manager {id}: {getEx.Message}");
                                                return null;
                                            }
                                        })
                                        .Where(m => m != null)
                                        .ToList<ExchangeOnlineAccount>();
                                }
                                catch (Exception ex)
                                {
                                    // Any other failure while processing one list leaves it with
                                    // an empty ManagedBy, and processing continues with the next
                                    // list.
                                    _taskManager.WriteWarning($"Unable to process managers for distribution list {distributionList.DisplayName}: {ex.Message}");
                                    distributionList.ManagedBy = new List<ExchangeOnlineAccount>();
                                }
                            }
                        });
                }
                catch (Exception ex)
                {
                    // The connection check comes before the server-error check; both return the
                    // current list, which may hold data from the last run that started.
                    if (IsExchangeOnlineConnectionError(ex.Message))
                    {
                        _taskManager.WriteWarning($"Invalid Exchange Online Credentials. Message:{ex.Message}.");
                        return distributionListModels;
                    }

                    if (IsExchangeOnlineServerError(ex.Message))
                    {
                        _taskManager.WriteWarning($"Detected Exchange Online server-side error. Retry later. Message:{ex.Message}.");
                        return distributionListModels;
                    }
                    // Only errors that are neither connection errors nor server-side errors reach
                    // this point and are rethrown.
                    throw _taskManager.WriteError(ex);
                }

                return distributionListModels;
            }
        }

        /// <summary>
        /// Builds the credentials for every proxy call from the organization's default domain, its
        /// onmicrosoft domain, the current panel user and the tenant id. When the O365 settings are
        /// missing or hold no tenant id, TenantId stays null; a missing onmicrosoft domain yields a
        /// null TenantOnmicrosoftDomain through the null-conditional access.
        /// </summary>
        private ExchangeOnlineCredentials GetExchangeOnlineCredentials(Organization org)
        {
            var organizationO365Settings = _organizationController.Value.GetOrganizationO365Settings(org.Id);

            string tenantId = null;
            
            if (organizationO365Settings != null)
            {
                if (organizationO365Settings.TenantId.HasValue)
                {
                    // The "D" format gives 32 hex digits in hyphen-separated groups of 8-4-4-4-12,
                    // with no braces, and the invariant culture keeps the text the same on every
                    // server.
                    tenantId = organizationO365Settings.TenantId.Value.ToString("D", CultureInfo.InvariantCulture);
                }
            }

            var credentials = new ExchangeOnlineCredentials
            {
                TenantPrincipalName = org.DefaultDomain,
                TenantOnmicrosoftDomain = _organizationController.Value.GetOrganizationOnMicrosoftComDomain(org.Id)?.DomainName,
                PanelUserId = _securityContext.User.UserId,
                TenantId = tenantId
            };

            return credentials;
        }
    }
}
