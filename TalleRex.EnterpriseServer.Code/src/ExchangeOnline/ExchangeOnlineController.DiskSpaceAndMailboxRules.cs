/*
 * Runs Exchange Online device, runspace-cache, disk-space and mailbox-rule operations for an
 * organization item by resolving its organization, credentials and service proxy, then passing the
 * call on. Most public entry points follow one pattern. They open a task with _taskManager, look
 * up the organization (and, for rule methods, the account behind an account id), and build
 * credentials from the organization. They then pick the proxy by the package's service id, call
 * it, write an audit event, and pass any exception through _taskManager.WriteError before
 * rethrowing. Disk-space calculation is queued to a background controller and later runs as the
 * requesting user, writing per-mailbox statistics and then a semicolon-joined list of
 * archive-enabled mailboxes. Stored mailbox rule definitions are linked to accounts, and updating
 * or deleting one walks those links to change each mailbox through the service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.ObjectAuditLog;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Background;
using System.Text;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.Extensions;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using Encoding = System.Text.Encoding;
using ExchangeOnlineMailboxTableItem = TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxTableItem;
using Microsoft.EntityFrameworkCore;
using TalleRex.Base.Defer;
using TalleRex.Core.Server.Client;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.ResultObjects;
using ExchangeOnlineMailboxRule = TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxRule;
using System.Security.Cryptography;
using TalleRex.EnterpriseServer.Code.Data.Entity;

namespace TalleRex.EnterpriseServer.Code.ExchangeOnline
{
    public partial class ExchangeOnlineController : IExchangeOnlineController
    {
        /// <summary>
        /// Asks the service to cancel a pending remote wipe for a device in the organization's
        /// tenant. An item with no organization ends the call quietly, with no error.
        /// </summary>
        public void CancelRemoteWipeRequest(int itemId, string deviceId)
        {
            // deviceId and itemId are given to the task so entries logged inside it can be tied to
            // this device and item.
            using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "CANCEL_REMOTE_WIPE_REQUEST", deviceId, itemId))
            {
                try
                {
                    var org = GetOrganizationOrNull(itemId);

                    if (org == null)
                    {
                        return;
                    }

                    ExchangeOnlineCredentials credentials = GetExchangeOnlineCredentials(org);

                    var exchangeOnlineServer = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);

                    exchangeOnlineServer.CancelRemoteWipeRequest(credentials, deviceId);

                }
                catch (Exception e)
                {
                    // WriteError records the failure and returns the exception that is then
                    // thrown, so callers still see the error after it has been logged.
                    throw _taskManager.WriteError(e);
                }

            }

        }

        /// <summary>
        /// Removes a device from the organization's tenant. It follows the same order as
        /// CancelRemoteWipeRequest: organization, credentials, proxy by service id, then the call.
        /// </summary>
        public void RemoveDevice(int itemId, string deviceId)
        {
            using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "REMOVE_DEVICE", deviceId, itemId))
            {
                try
                {
                    var org = GetOrganizationOrNull(itemId);

                    if (org == null)
                    {
                        return;
                    }

                    ExchangeOnlineCredentials credentials = GetExchangeOnlineCredentials(org);

                    var exchangeOnlineServer = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);

                    exchangeOnlineServer.RemoveDevice(credentials, deviceId);

                }
                catch (Exception e)
                {
                    throw _taskManager.WriteError(e);
                }

            }

        }

        /// <summary>
        /// Queues the disk-space calculation and returns 0 at once, before any mailbox has been
        /// measured. The outcome shows only in the stored statistics and the task log.
        /// </summary>
        public int CalculateExchangeOnlineOrganizationDiskspace(int itemId)
        {
            try
            {
                // The current user id travels with the parameters so the background run can act as
                // that user. itemId must stay at index 0, because
                // CalculateExchangeOnlineOrganizationDiskspaceAsync reads it from there.
                var prms = new ThreadStartParameters
                {
                    UserId = _securityContext.User.UserId,
                    Parameters = new object[]
                    {
                        itemId,
                    }
                };
                _backgroundController.Value.Start<IExchangeOnlineController>(
                        controller => controller.CalculateExchangeOnlineOrganizationDiskspaceAsync(prms));

                return 0;

            }
            catch (Exception e)
            {
                throw _taskManager.WriteError(e);
            }
        }

        public void CalculateExchangeOnlineOrganizationDiskspaceAsync(object objPrms)
        {
            // The cast expects the ThreadStartParameters built by
            // CalculateExchangeOnlineOrganizationDiskspace; any other object makes it throw
            // InvalidCastException.
            var prms = (ThreadStartParameters)objPrms;
            // ExecuteBehalf runs the calculation as the user who queued it, not as whatever
            // identity the background thread has.
            _securityContext.ExecuteBehalf(prms.UserId, () =>
            {
                int itemId = (int)prms.Parameters[0];
                CalculateExchangeOnlineOrganizationDiskSpaceInternal(itemId);
            });
        }

        public void ClearCache()
        {
            // Each known service id gets its own proxy, and each proxy's cache is cleared in turn.
            _microsoftOnlineServiceUtils.Value.ProcessActionForAllMsolServicesIds(id =>
            {
                var exchangeOnlieServer = GetExchangeOnlineServer(id);

                exchangeOnlieServer.ClearCache();
            });
        }

        /// <summary>
        /// Walks all service ids the same way as ClearCache, but each proxy drops only the items
        /// its cache treats as expired.
        /// </summary>
        public void ClearExpiredItemsOfCache()
        {
            _microsoftOnlineServiceUtils.Value.ProcessActionForAllMsolServicesIds(id =>
            {
                var exchangeOnlieServer = GetExchangeOnlineServer(id);

                exchangeOnlieServer.ClearExpiredItemsOfCache();
            });
        }

        /// <summary>
        /// Adds up the cached item count of every service proxy. For example, proxies holding 3 and
        /// 4 items give 7, and no services give 0.
        /// </summary>
        public int CountOfCachedRunspaceItems()
        {
            var result = 0;

            _microsoftOnlineServiceUtils.Value.ProcessActionForAllMsolServicesIds(id =>
            {
                var exchangeOnlieServer = GetExchangeOnlineServer(id);

                result += exchangeOnlieServer.CountOfCachedItems();
            });

            return result;
        }

        /// <summary>
        /// Drops the cached entry held for this organization's credentials on its own service
        /// proxy. It opens no task, and exceptions from the lookup or the proxy reach the caller.
        /// </summary>
        public void ClearItemFromCache(int itemId)
        {
            var org = GetOrganizationOrNull(itemId);

            if (org == null)
            {
                return;
            }

            ExchangeOnlineCredentials credentials = GetExchangeOnlineCredentials(org);
            var exchangeOnlieServer = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);

            exchangeOnlieServer.ClearItemFromCache(credentials);
        }

        /// <summary>
        /// This is the work done by the background run: storage statistics for each mailbox first,
        /// then the archive-enabled list. Failures other than cancellation become a warning, so the
        /// run still ends normally.
        /// </summary>
        public void CalculateExchangeOnlineOrganizationDiskSpaceInternal(int itemId)
        {
            try
            {
                var org = GetOrganizationOrNull(itemId);

                if (org == null)
                {
                    return;
                }

                ExchangeOnlineCredentials credentials = GetExchangeOnlineCredentials(org);

                var mosId = GetMosServiceId(org.PackageId);

                // A service id of 0 means the package has no online service to query, so nothing
                // is calculated or stored.
                if (mosId != 0)
                {
                    var htExs = GetExchangeOnlineServer(mosId, itemId);

                    CalculateMailboxesStorageUsageDetailed(htExs, credentials, itemId);
                    // This runs even when the storage step failed, because
                    // CalculateMailboxesStorageUsageDetailed turns its own errors, other than
                    // cancellation, into warnings.
                    CalculateArchiveEnabledMailboxes(itemId);
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown unchanged so the run stops instead of being logged as
                // an ordinary warning.
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"EOL: Error on CalculateExchangeOnlineOrganizationDiskSpaceInternal. Org Id :'{itemId}'. Message:'{ex.Message}'");
            }
        }

        /// <summary>
        /// Stores the organization's archive-enabled mailboxes as one row keyed by the organization
        /// item id. Failures other than cancellation are logged as warnings.
        /// </summary>
        private void CalculateArchiveEnabledMailboxes(int itemId)
        {
            try
            {
                _taskManager.Write($"EOL: Start archive enabled mailboxes calculation for Organization Id:'{itemId}'.");
                List<string> mailboxes = GetArchiveEnabledMailboxes(itemId);

                using (var db = _dbContextFactory.Create())
                {
                    // Find looks up by primary key, so an existing row is updated in place and
                    // this code never adds a second row for the same organization.
                    var item = db.ArchiveEnabledMailboxes.Find(itemId);
                    if (item != null)
                    {
                        // Names are joined with ';', so ["a@x", "b@x"] becomes "a@x;b@x", and an
                        // empty list stores an empty string.
                        item.Mailboxes = string.Join(";", mailboxes);
                        // LastSync holds local time with its offset, marking when the list was
                        // last refreshed.
                        item.LastSync = DateTimeOffset.Now;
                    }
                    else
                    {
                        item = new ArchiveEnabledMailboxesEntity()
                        {
                            OrgItemId = itemId,
                            Mailboxes = string.Join(";", mailboxes),
                            LastSync = DateTimeOffset.Now
                        };
                        db.ArchiveEnabledMailboxes.Add(item);
                    }

                    // A single SaveChanges writes either the update or the insert.
                    db.SaveChanges();
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"EOL: Error on CalculateArchiveEnabledMailboxes. Org Id :'{itemId}'. Message:'{ex.Message}'");
            }
            finally
            {
                // The end message is written whether the step succeeded, failed or was cancelled.
                _taskManager.Write($"EOL: End archive enabled mailboxes calculation for Organization Id:'{itemId}'.");
            }
        }

        /// <summary>
        /// Writes storage statistics for each mailbox from the service that passes
        /// IntersectWithPremisesAccounts and has a user principal name. A per-mailbox failure is
        /// logged and that mailbox skipped. A failure before the loop logs one warning and ends the
        /// step.
        /// </summary>
        private void CalculateMailboxesStorageUsageDetailed(MicrosoftOnlineServicesProxy exos,
            ExchangeOnlineCredentials credentials, int itemId)
        {
            try
            {
                _taskManager.Write($"EOL: Start mailboxes storage usage calculation for Organization Id:'{itemId}'.");
                // Get mailbox usage details from the service
                Dictionary<int, MailboxUsageDetail> mailboxUsageDetails = GetMailboxesUsageDetails(exos, itemId);
                // Get ECP mailboxes
                ExchangeOnlineMailboxTableItem[] ecpMailboxItems = exos.GetExchangeOnlineMailBoxes(credentials);

                // The filtered sequence is turned into a list with ToList before the loop, so the
                // query is not evaluated again while statistics are written.
                foreach (ExchangeOnlineMailboxTableItem mbx in IntersectWithPremisesAccounts(
                        itemId, ecpMailboxItems, "").Where(m => m.UserPrincipalName != null).ToList())
                {
                    // This sits before the inner try, so an exception it raises skips the
                    // per-mailbox catch and reaches the outer handlers, where
                    // OperationCanceledException is rethrown.
                    _taskManager.InterruptionPoint();

                    try
                    {
                        _taskManager.Write($"EOL: Org Id:'{itemId}'. Start calculation for mailbox:'{mbx.UserPrincipalName}'. AccountId:'{mbx.AccountId}'.");
                        // When the service returns null, an empty statistics object is used, so
                        // the creation date, type, hold flag and item count below are still saved.
                        var item = exos.GetMailboxStorageUsageDetailedV2(credentials, mbx) ??
                            new ExchangeOnlineMailboxStorageUsageDetailed();

                        item.IsO365Account = true;
                        item.WhenCreated = mbx.WhenCreated;
                        item.TypeDetails = mbx.TypeDetails;
                        item.LitigationHoldEnabled = mbx.LitigationHoldEnabled;
                        // The item count comes from the tenant usage report, keyed by account id.
                        // A mailbox missing from that report keeps whatever count the statistics
                        // object already holds.
                        if (mailboxUsageDetails.ContainsKey(mbx.AccountId))
                        {
                            item.ItemsCount = (int)mailboxUsageDetails[mbx.AccountId].ItemCount;
                        }
                        // Statistics are saved per mailbox, so rows written before a later failure
                        // stay in place.
                        _dataProvider.UpdateExchangeMailboxStatistics(mbx.AccountId, item);

                        _taskManager.Write(
                            $"EOL: Org Id:'{itemId}'. End calculation for mailbox:'{mbx.UserPrincipalName}'. " +
                            $"AccountId:'{mbx.AccountId}'.");
                    }
                    catch (Exception ex)
                    {
                        _taskManager.WriteWarning(
                            $"EOL: Error on CalculateMailboxesStorageUsageDetailed. Org Id :'{itemId}'. "+
                            $"Account Id:'{mbx.AccountId}'. Message:'{ex.Message}'");
                    }
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"EOL: Error on CalculateMailboxesStorageUsageDetailed. Org Id :'{itemId}'. Message:'{ex.Message}'");
            }
            finally
            {
                _taskManager.Write($"EOL. End mailboxes storage usage calculation for Org Id:{itemId}.");
            }
        }

        /// <summary>
        /// Returns usage-report rows keyed by account id, built by matching the report's hashed
        /// principal names to the organization's accounts. An organization without a tenant id
        /// gives an empty dictionary. Any error is logged as a warning and not thrown, and the rows
        /// gathered so far are returned.
        /// </summary>
        private Dictionary<int, MailboxUsageDetail> GetMailboxesUsageDetails(MicrosoftOnlineServicesProxy exos, int itemId)
        {
            var result = new Dictionary<int, MailboxUsageDetail>();

            try
            {
                var settings = _organizationController.Value.GetOrganizationO365Settings(itemId);

                if (settings.TenantId != null)
                {
                    // Format "D" gives 32 hex digits in five hyphen-separated groups (8-4-4-4-12).
                    var tenantId = ((Guid)settings.TenantId).ToString("D");

                    var details = exos.GetMailboxesUsageDetails(tenantId);

                    // We cannot get UPN in the GetMailboxesUsageDetails method so we need to merge the service response with the accounts in the database.
                    // To complete the merge, UPN must be MD5 hashed.
                    var accounts = GetExchangeOnlineAccountsMD5Dictionary(itemId);

                    foreach (var d in details)
                    {
                        // The lookup is an exact, case-sensitive match against the uppercase hex
                        // keys built by GetExchangeOnlineAccountsMD5Dictionary. Rows with no
                        // matching account are skipped.
                        if (accounts.ContainsKey(d.UserPrincipalName))
                        {
                            var exAccount = accounts[d.UserPrincipalName];

                            // The hashed name in the row is replaced with the account's real
                            // principal name, so the returned rows carry readable names.
                            d.UserPrincipalName = exAccount.UserPrincipalName;

                            // If two rows map to the same account, only the first is kept, which
                            // also avoids a duplicate-key exception from Add.
                            if (!result.ContainsKey(exAccount.AccountId))
                                result.Add(exAccount.AccountId, d);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"EOL: Error on GetMailboxesUsageDetails for Org Id:{itemId}. Message:'{ex.Message}'");
            }

            return result;
        }

        /// <summary>
        /// Maps the hash of each account's lower-cased principal name to the account. Accounts with
        /// a null or empty name are left out, and when two names give the same hash the first
        /// account wins.
        /// </summary>
        private Dictionary<string, ExchangeAccount> GetExchangeOnlineAccountsMD5Dictionary(int itemId)
        {
            var accounts = GetExchangeOnlineAccounts(itemId, "");

            var md5Dictionary = new Dictionary<string, ExchangeAccount>();

            foreach (var a in accounts.Where(account => !string.IsNullOrEmpty(account.UserPrincipalName)))
            {
                var md5 = CreateMD5(a.UserPrincipalName.ToLower());
                if (!md5Dictionary.ContainsKey(md5))
                {
                    md5Dictionary.Add(md5, a);
                }
            }

            return md5Dictionary;
        }

        /// <summary>
        /// Hashes the ASCII bytes of the input with MD5 and returns the 16-byte digest as 32
        /// uppercase hex characters. Characters outside ASCII are encoded as '?' before hashing.
        /// </summary>
        public static string CreateMD5(string input)
        {
            using (var md5 = MD5.Create())
            {
                var inputBytes = Encoding.ASCII.GetBytes(input);
                var hashBytes = md5.ComputeHash(inputBytes);

                return Convert.ToHexString(hashBytes);
            }
        }

        /// <summary>
        /// Reads detailed storage usage for one mailbox straight from the service. It opens no task
        /// and calls GetOrganizationOrException rather than returning early, so the caller deals
        /// with lookup failures.
        /// </summary>
        public ExchangeOnlineMailboxStorageUsageDetailed GetMailboxStorageUsageDetailed(int itemId, string identity, string archiveDatabase, bool litigationHoldEnabled)
        {
            var org = GetOrganizationOrException(itemId);

            ExchangeOnlineCredentials credentials = GetExchangeOnlineCredentials(org);

            var exchangeOnlineServer = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);

            return exchangeOnlineServer.GetMailboxStorageUsageDetailed(credentials, identity, archiveDatabase, litigationHoldEnabled);
        }

        /// <summary>
        /// Lists the rules now on the account's mailbox, sorted by ascending Priority. If the
        /// organization or account cannot be found, the result is an empty list rather than an
        /// error.
        /// </summary>
        public List<ExchangeOnlineMailboxRuleInstance> GetExchangeOnlineMailboxAssociatedRules(int accountId)
        {
            using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "GET_EXCHANGE_ONLINE_MAILBOX_ASSOCIATED_RULES"))
            {
                try
                {
                    var itemId = _dataProvider.GetItemIdByAccountId(accountId);

                    var org = GetOrganizationOrNull(itemId);

                    if (org == null)
                    {
                        return Enumerable.Empty<ExchangeOnlineMailboxRuleInstance>().ToList();
                    }

                    var accountName = _dataProvider.GetAccountNameByAccountId(accountId);

                    var account = GetAccount(itemId, accountName);

                    if (account == null)
                    {
                        return Enumerable.Empty<ExchangeOnlineMailboxRuleInstance>().ToList();
                    }

                    ExchangeOnlineCredentials credentials = GetExchangeOnlineCredentials(org);

                    var exchangeOnlineServer = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);

                    List<ExchangeOnlineMailboxRuleInstance> rules = exchangeOnlineServer.GetMailboxRules(
                        credentials,
                        org.OrganizationId,
                        accountName)
                        .OrderBy(o => o.Priority)
                        .ToList();

                    // Each rule is tagged with the organization item id and flagged as not global,
                    // because these come from the mailbox and not from stored definitions.
                    foreach (var rule in rules)
                    {
                        rule.ItemId = itemId;
                        rule.IsExchangeGlobalRule = false;
                    }

                    return rules;

                }
                catch (Exception ex)
                {
                   throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Applies stored rule definitions to a mailbox by rule id. Returns 0 for an empty list
        /// before any lookup, -1 when the organization or account is missing, and 0 after all rules
        /// are created.
        /// </summary>
        public int AssociateExchangeOnlineMailboxRules(int accountId, List<ExchangeOnlineAssociateMailboxRuleModel> rules, bool logErrors = true)
        {
            using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "ASSOCIATE_EXCHANGE_ONLINE_MAILBOX_RULES"))
            {
                try
                {
                    if (rules.Count == 0)
                    {
                        return 0;
                    }

                    var itemId = _dataProvider.GetItemIdByAccountId(accountId);

                    var org = GetOrganizationOrNull(itemId);

                    if (org == null)
                    {
                        return -1;
                    }

                    var accountName = _dataProvider.GetAccountNameByAccountId(accountId);

                    accountName.SetItemName(_taskManager);

                    var account = GetAccount(itemId, accountName);

                    if (account == null)
                    {
                        return -1;
                    }

                    ExchangeOnlineCredentials credentials = GetExchangeOnlineCredentials(org);

                    var exchangeOnlineServer = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);

                    foreach (ExchangeOnlineAssociateMailboxRuleModel rule in rules)
                    {
                        _taskManager.InterruptionPoint();

                        // The stored Exchange rule is read by its id and converted to the online
                        // rule form before it is created on the mailbox.
                        var eoPremisesRule = ExchangeOnlineMailboxRuleHelper.ConvertExchangeOnPremiseMailboxRuleToEoMailboxRule(_dataProvider.GetExchangeMailboxRule(rule.MailboxRuleId));

                        // Rules are created one at a time. If one fails, those created before it
                        // stay on the mailbox and no audit event is written.
                        exchangeOnlineServer.CreateMailboxRule(
                            credentials,
                            org.OrganizationId,
                            accountName,
                            eoPremisesRule);
                    }

                    // A single audit event lists the whole request, written only after every rule
                    // has been created.
                    LogAccountAuditEventById(
                        accountId,
                        ObjectAuditLogActionType.Update,
                        "Mailbox rules associated",
                        rules);

                    return 0;
                }
                catch (Exception ex)
                {
                    // With logErrors false, the exception is rethrown as it is, without being
                    // written by the task manager.
                    if (logErrors)
                    {
                        throw _taskManager.WriteError(ex);
                    }

                    throw;
                }
            }
        }

        /// <summary>
        /// Removes rules from a mailbox, each given by its identity on that mailbox. Returns -1 for
        /// a missing organization or account, and 0 when every removal succeeds.
        /// </summary>
        public int DissociateExchangeOnlineMailboxRules(int accountId, string[] rules)
        {
            using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "DISSOCIATE_EXCHANGE_ONLINE_MAILBOX_RULES"))
            {
                try
                {
                    var itemId = _dataProvider.GetItemIdByAccountId(accountId);

                    var org = GetOrganizationOrNull(itemId);

                    if (org == null)
                    {
                        return -1;
                    }

                    var accountName = _dataProvider.GetAccountNameByAccountId(accountId);

                    accountName.SetItemName(_taskManager);

                    var account = GetAccount(itemId, accountName);

                    if (account == null)
                    {
                        return -1;
                    }

                    ExchangeOnlineCredentials credentials = GetExchangeOnlineCredentials(org);

                    var exchangeOnlineServer = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);

                    foreach (string rule in rules)
                    {
                        ResultObject result = exchangeOnlineServer.RemoveMailboxRule(
                            credentials,
                            org.OrganizationId,
                            accountName,
                            rule);

                        // The first failed removal stops the loop, and rules removed before it
                        // stay removed. Error codes are joined with ", ", so codes A and B read
                        // "A, B".
                        if (!result.IsSuccess)
                        {
                            throw _taskManager.WriteError(new Exception("DissociateExchangeOnlineMailboxRules Server Error: " + string.Join(", ", result.ErrorCodes.ToArray())));
                        }
                    }

                    LogAccountAuditEventById(
                        accountId,
                        ObjectAuditLogActionType.Update,
                        "Mailbox rules dissociated",
                        new { Rules = rules });

                    return 0;
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Reads a stored Exchange mailbox rule by id and returns it in the online rule form. A
        /// failure in the read or the conversion is logged and rethrown.
        /// </summary>
        public ExchangeOnlineMailboxRule GetExchangeOnlineMailboxRule(int? itemId, int mailboxRuleId, bool isGlobalRule)
        {
            using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "GET_EXCHANGE_ONLINE_MAILBOX_RULE"))
            {
                try
                {
                    var exchangeOnPremisesRule = _dataProvider.GetExchangeMailboxRule(mailboxRuleId);

                    return ExchangeOnlineMailboxRuleHelper.ConvertExchangeOnPremiseMailboxRuleToEoMailboxRule(exchangeOnPremisesRule);
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// The stored rules of the organization (all organizations' for null), then every stored
        /// Exchange mailbox rule in the Exchange Online rule form.
        /// </summary>
        public List<ExchangeOnlineMailboxRule> GetExchangeOnlineMailboxRules(int? itemId)
        {
            using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "GET_EXCHANGE_ONLINE_MAILBOX_RULES"))
            {
                try
                {
                    // AddRange extends the provider's list in place, so the organization rules
                    // come first and the converted Exchange rules follow.
                    var rules = _dataProvider.GetExchangeOnlineMailboxRules(itemId);

                    rules.AddRange(_dataProvider.GetExchangeMailboxRules(null)
                        .Select(ExchangeOnlineMailboxRuleHelper.ConvertExchangeOnPremiseMailboxRuleToEoMailboxRule));

                    return rules;
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Counts the organization's stored rules and, when asked, adds the global Exchange rule
        /// count. For example, 3 organization rules and 2 global rules give 5.
        /// </summary>
        public int GetExchangeOnlineMailboxOrgRulesCount(int? itemId, bool includeExchangeGlobalRules = false)
        {
            using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "GET_EXCHANGE_ONLINE_MAILBOX_RULES_COUNT"))
            {
                try
                {
                    int result = _dataProvider.GetExchangeOnlineMailboxOrgRulesCount(itemId);

                    if (includeExchangeGlobalRules)
                    {
                        result += _dataProvider.GetExchangeMailboxGlobalRulesCount();
                    }

                    return result;
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Stores the rule; no mailbox is changed.
        /// </summary>
        public int AddExchangeOnlineMailboxRule(ExchangeOnlineMailboxRule mailboxRule)
        {
            using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "ADD_EXCHANGE_ONLINE_MAILBOX_RULE", mailboxRule.ItemId))
            {
                try
                {
                    _dataProvider.AddExchangeOnlineMailboxRule(mailboxRule);
                    return 0;
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Stores the rule and hands the new definition to each mailbox it was applied to. A mailbox
        /// that fails is logged and the others go on; the link of a mailbox or organization that is
        /// gone, or whose rule the service no longer holds, is dropped after the update.
        /// </summary>
        public int UpdateExchangeOnlineMailboxRule(ExchangeOnlineMailboxRule mailboxRule)
        {
            using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "UPDATE_EXCHANGE_ONLINE_MAILBOX_RULE", mailboxRule.ItemId))
            {
                try
                {
                    // Maps each linked account id to the identity the rule has on that mailbox;
                    // the service update targets that identity.
                    Dictionary<int, string> accounts = _dataProvider.GetExchangeOnlineMailboxAccountIdByRuleId(mailboxRule.MailboxRuleID);
                    var dissociated = new List<int>();

                    // The mailbox updates are passed as a callback to the data provider's update
                    // of the stored rule.
                    _dataProvider.UpdateExchangeOnlineMailboxRule(mailboxRule, () =>
                    {
                        foreach (var account in accounts)
                        {
                            // A null target means the account or organization cannot be resolved.
                            // The link is marked for removal and the service is not called.
                            var target = GetRuleAccount(account.Key);
                            if (target == null)
                            {
                                dissociated.Add(account.Key);
                                continue;
                            }

                            var (org, itemId, accountName) = target.Value;
                            try
                            {
                                ResultObject result = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).UpdateMailboxRule(
                                    GetExchangeOnlineCredentials(org),
                                    org.OrganizationId,
                                    accountName,
                                    mailboxRule,
                                    account.Value);

                                if (!result.IsSuccess)
                                {
                                    // Only the "DoesNotExist" code marks the link for removal; any
                                    // other code is raised here and handled by the catch below.
                                    if (result.ErrorCodes.Contains("DoesNotExist"))
                                    {
                                        dissociated.Add(account.Key);
                                    }
                                    else
                                    {
                                        throw new Exception("UpdateExchangeOnlineMailboxRule Server Error: " + string.Join(", ", result.ErrorCodes.ToArray()));
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // This catch covers both the raised server error and failures
                                // while building the proxy or credentials for this one mailbox.
                                _taskManager.WriteError(ex);
                            }
                        }
                    });

                    // Links are dropped only after the provider call returns, using the ids
                    // gathered inside the callback.
                    foreach (int accountId in dissociated)
                    {
                        _dataProvider.DissociateExchangeOnlineMailboxRule(accountId, mailboxRule.MailboxRuleID);
                    }

                    return 0;
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Takes the rule out of each mailbox it was applied to, then deletes it; -2618 for a global
        /// rule that mailboxes still hold.
        /// </summary>
        public int DeleteExchangeOnlineMailboxRule(int mailboxRuleId)
        {
            using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "DELETE_EXCHANGE_ONLINE_MAILBOX_RULE"))
            {
                try
                {
                    // If no stored rule has this id, reading MailboxRuleID fails, and the error is
                    // logged and rethrown by the outer catch.
                    ExchangeOnlineMailboxRule rule = _dataProvider.GetExchangeOnlineMailboxRule(mailboxRuleId);
                    Dictionary<int, string> accounts = _dataProvider.GetExchangeOnlineMailboxAccountIdByRuleId(rule.MailboxRuleID);

                    if (rule.IsGlobal && accounts.Count > 0)
                    {
                        return -2618;
                    }

                    // The service removal is tried only when the account can still be resolved. A
                    // failed removal is logged and the loop goes on.
                    foreach (var account in accounts)
                    {
                        var target = GetRuleAccount(account.Key);
                        if (target != null)
                        {
                            var (org, itemId, accountName) = target.Value;
                            try
                            {
                                ResultObject result = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).RemoveMailboxRule(
                                    GetExchangeOnlineCredentials(org),
                                    org.OrganizationId,
                                    accountName,
                                    account.Value);

                                if (!result.IsSuccess)
                                {
                                    throw new Exception("DeleteExchangeOnlineMailboxRule Server Error: " + string.Join(", ", result.ErrorCodes.ToArray()));
                                }
                            }
                            catch (Exception ex)
                            {
                                _taskManager.WriteError(ex);
                            }
                        }

                        // The link is dropped in every case, including when the account is gone or
                        // the service removal failed.
                        _dataProvider.DissociateExchangeOnlineMailboxRule(account.Key, mailboxRuleId);
                    }

                    // The stored rule is deleted only after the loop has dropped every link.
                    _dataProvider.DeleteExchangeOnlineMailboxRule(mailboxRuleId);

                    return 0;
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// The organization, item and account name of a mailbox a stored rule was applied to; null when
        /// the organization or the account is gone (or cannot be read, which is logged).
        /// </summary>
        private (Organization org, int itemId, string accountName)? GetRuleAccount(int accountId)
        {
            try
            {
                // Any exception in these lookups is caught below, logged with the account id, and
                // treated like a missing account.
                int itemId = _dataProvider.GetItemIdByAccountId(accountId);
                Organization org = GetOrganizationOrNull(itemId);
                if (org == null)
                {
                    return null;
                }

                string accountName = _dataProvider.GetAccountNameByAccountId(accountId);
                // The tuple is returned only when GetAccount finds the account; otherwise the
                // result is null, the same as for a missing organization.
                return GetAccount(itemId, accountName) == null ? null : (org, itemId, accountName);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Cannot found account with id: {0}. Association Removed.", accountId.ToString());
                return null;
            }
        }

        /// <summary>
        /// Creates the given rule directly on one mailbox, without storing a definition or a link.
        /// Returns -1 for a missing organization or account, and 0 after the create and the audit
        /// event.
        /// </summary>
        public int CreateExchangeOnlineMailboxRuleInstance(ExchangeOnlineMailboxRule mailboxRule, int accountId)
        {
            using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "CREATE_EXCHANGE_ONLINE_MAILBOX_RULE_INSTANCE", mailboxRule.ItemId))
            {
                try
                {
                    var itemId = _dataProvider.GetItemIdByAccountId(accountId);

                    var org = GetOrganizationOrNull(itemId);

                    if (org == null)
                    {
                        return -1;
                    }

                    var accountName = _dataProvider.GetAccountNameByAccountId(accountId);
                    accountName.SetItemName(_taskManager);

                    var account = GetAccount(itemId, accountName);

                    if (account == null)
                    {
                        return -1;
                    }

                    ExchangeOnlineCredentials credentials = GetExchangeOnlineCredentials(org);

                    var exchangeOnlineServer = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);

                    exchangeOnlineServer.CreateMailboxRule(
                        credentials,
                        org.OrganizationId,
                        accountName,
                        mailboxRule);

                    LogAccountAuditEventById(
                        accountId,
                        ObjectAuditLogActionType.Create,
                        "Mailbox rule created",
                        mailboxRule);

                    return 0;

                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Changes one rule, given by its identity, on a mailbox. A result that is not a success is
        /// raised as NotSupportedException with the joined error codes, then written and rethrown
        /// by the outer catch, so no audit event is written.
        /// </summary>
        public int UpdateExchangeOnlineMailboxRuleInstance(ExchangeOnlineMailboxRule mailboxRule, int accountId, string identity)
        {
            using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "UPDATE_EXCHANGE_ONLINE_MAILBOX_RULE_INSTANCE", mailboxRule.ItemId))
            {
                try
                {
                    var itemId = _dataProvider.GetItemIdByAccountId(accountId);
                    var org = GetOrganizationOrNull(itemId);

                    if (org == null)
                    {
                        return -1;
                    }

                    var accountName = _dataProvider.GetAccountNameByAccountId(accountId);
                    accountName.SetItemName(_taskManager);

                    var account = GetAccount(itemId, accountName);

                    if (account == null)
                    {
                        return -1;
                    }

                    ExchangeOnlineCredentials credentials = GetExchangeOnlineCredentials(org);

                    var exchangeOnlineServer = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);

                    ResultObject result = exchangeOnlineServer.UpdateMailboxRule(
                        credentials,
                        org.OrganizationId,
                        accountName,
                        mailboxRule,
                        identity);

                    if (!result.IsSuccess)
                    {
                        throw new NotSupportedException("UpdateExchangeOnlineMailboxRuleInstance Server Error: " + string.Join(", ", result.ErrorCodes.ToArray()));
                    }

                    LogAccountAuditEventById(
                        accountId,
                        ObjectAuditLogActionType.Update,
                        "Mailbox rule updated",
                        mailboxRule);

                    return 0;
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Returns the mailbox rule with the given identity, or null when the organization or
        /// account cannot be found. If the service returns no rule, First throws
        /// InvalidOperationException, which is written and rethrown.
        /// </summary>
        public ExchangeOnlineMailboxRule GetExchangeOnlineMailboxRuleInstance(int accountId, string identity)
        {
            using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "GET_EXCHANGE_ONLINE_MAILBOX_RULE_INSTANCE"))
            {
                try
                {
                    var itemId = _dataProvider.GetItemIdByAccountId(accountId);
                    var org = GetOrganizationOrNull(itemId);

                    if (org == null)
                    {
                        return null;
                    }

                    var accountName = _dataProvider.GetAccountNameByAccountId(accountId);

                    var account = GetAccount(itemId, accountName);

                    if (account == null)
                    {
                        return null;
                    }

                    ExchangeOnlineCredentials credentials = GetExchangeOnlineCredentials(org);

                    var exchangeOnlineServer = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);

                    return exchangeOnlineServer.GetMailboxRules(
                        credentials,
                        org.OrganizationId,
                        accountName,
                        identity).First();

                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Moves one mailbox rule a step up or down in the mailbox's rule order. Here only a
        /// missing organization or a blank account name yields -1; the account itself is not looked
        /// up.
        /// </summary>
        public int MoveExchangeOnlineMailboxRule(int accountId, string identity, bool moveUp)
        {
            using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "MOVE_UP_EXCHANGE_ONLINE_MAILBOX_RULE"))
            {
                try
                {
                    var itemId = _dataProvider.GetItemIdByAccountId(accountId);
                    var org = GetOrganizationOrNull(itemId);

                    if (org == null)
                    {
                        return -1;
                    }

                    var accountName = _dataProvider.GetAccountNameByAccountId(accountId);
                    accountName.SetItemName(_taskManager);

                    if (string.IsNullOrWhiteSpace(accountName))
                    {
                        return -1;
                    }

                    ExchangeOnlineCredentials credentials = GetExchangeOnlineCredentials(org);

                    var exchangeOnlineServer = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);

                    exchangeOnlineServer.MoveMailboxRule(
                            credentials,
                            org.OrganizationId,
                            accountName,
                            identity,
                            moveUp);

                    // The audit data records the direction as the text "up" or "down" together
                    // with the rule identity.
                    LogAccountAuditEventById(
                        accountId,
                        ObjectAuditLogActionType.Update,
                        "Mailbox rule moved",
                        new { Identity = identity, Direction = moveUp ? "up" : "down" });

                    return 0;

                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }
    }
}
