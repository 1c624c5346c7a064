/*
 * Manages mailbox rules for Exchange Online accounts by pairing rule records kept through
 * DataProvider with the live rules on each mailbox, which are reached through the server object
 * returned by GetExchangeOnlineServer. Most methods follow one pattern. They open a TaskManager
 * task, map the account id to an item id and organization, and confirm the account. They then
 * build ExchangeOnlineCredentials from the organization's default domain, call the server, log any
 * exception through TaskManager.WriteError and complete the task in finally. Rule-to-mailbox
 * associations are matched by rule identity, with separate DataProvider calls for Exchange Online
 * rules and for global rules in the on-premise format, which ExchangeOnlineMailboxRuleHelper
 * converts. Applying or removing a rule across all mailboxes is not done here but queued as a
 * one-time scheduled task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Providers;
using TalleRex.Providers.Common;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.EnterpriseServer
{
    public partial class ExchangeOnlineController
    {
        /// <summary>
        /// Counts the stored organization rules for itemId, which may be null and is passed through
        /// as is. When includeExchangeGlobalRules is set, the count of global rules is added. For
        /// example, 3 organization rules and 2 global rules give 5, or 3 with the flag off.
        /// </summary>
        public static int GetExchangeOnlineMailboxOrgRulesCount(int? itemId, bool includeExchangeGlobalRules = false)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "GET_EXCHANGE_ONLINE_MAILBOX_RULES_COUNT");

            try
            {
                int result = DataProvider.GetExchangeOnlineMailboxOrgRulesCount(itemId);
                if (includeExchangeGlobalRules)
                {
                    result += DataProvider.GetExchangeMailboxGlobalRulesCount();
                }
                return result;
            }
            catch (Exception ex)
            {
                // WriteError returns the exception to throw, so the caller still sees a failure
                // after it is logged, and the finally block closes the task either way.
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Lists the live rules on one mailbox, sorted by priority and tagged with the stored rule
        /// each one came from. It returns an empty list, not null, when the organization or account
        /// cannot be found.
        /// </summary>
        public static List<ExchangeOnlineMailboxRuleInstance> GetExchangeOnlineMailboxAssociatedRules(int accountId)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "GET_EXCHANGE_ONLINE_MAILBOX_ASSOCIATED_RULES");

            try
            {
                int itemId = DataProvider.GetItemIdByAccountId(accountId);
                Organization org = GetOrganization(itemId);

                if (org == null)
                {
                    return Enumerable.Empty<ExchangeOnlineMailboxRuleInstance>().ToList();
                }

                string accountName = DataProvider.GetAccountNameByAccountId(accountId);

                ExchangeAccount account = GetAccount(itemId, accountName);
                if (account == null)
                {
                    return Enumerable.Empty<ExchangeOnlineMailboxRuleInstance>().ToList();
                }

                // Only the tenant's default domain is placed in the credentials; the server call
                // works out the rest from it.
                var exchangeOnlineCredentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                var hostedService = GetMosServiceId(org.PackageId);
                // Passing null as the identity asks the server for every rule on the mailbox
                // rather than one. Sorting by Priority puts, for example, server priorities 2, 0,
                // 1 in the order 0, 1, 2, which is the order the caller receives.
                List<ExchangeOnlineMailboxRuleInstance> mailboxRules =
                    GetExchangeOnlineServer(hostedService, itemId)
                        .GetMailboxRules(exchangeOnlineCredentials, org.OrganizationId, accountName, null)
                        .OrderBy(o => o.Priority).ToList();

                // Matches the live rules by identity against associations kept for Exchange Online
                // rules. The next step relies on this call leaving MailboxRuleID at 0 or below for
                // rules it could not match.
                DataProvider.UpdateExchangeOnlineMailboxRuleKeysByIdentity(accountId, mailboxRules);

                // Rules still without a stored id are copied into on-premise rule instances that
                // carry only their identity, so the lookup among global rule associations can fill
                // in the keys.
                List<ExchangeMailboxRuleInstance> unknownMailboxRules = mailboxRules
                    .Where(x => x.MailboxRuleID <= 0)
                    .Select(x => new ExchangeMailboxRuleInstance { Identity = x.Identity }).ToList();

                DataProvider.UpdateMailboxRuleKeysByIdentity(accountId, unknownMailboxRules);

                foreach (var unknownMailboxRule in unknownMailboxRules)
                {
                    // Copies the keys found by the global lookup back onto the matching live rule.
                    // If two live rules share an identity, only the first is updated.
                    var rule = mailboxRules.FirstOrDefault(x => x.Identity == unknownMailboxRule.Identity);

                    if (rule == null) continue;

                    rule.MailboxRuleID = unknownMailboxRule.MailboxRuleID;
                    rule.ItemId = unknownMailboxRule.ItemId;
                    // Every leftover rule is flagged as a global rule, whether or not the lookup
                    // above wrote an id into it.
                    rule.IsExchangeGlobalRule = true;
                }

                return mailboxRules;
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Creates a mailbox instance for each stored rule in rules and records the association
        /// under the identity the server returns. It returns 0 when done or when rules is empty,
        /// and -1 when the organization or account is missing.
        /// </summary>
        public static int AssociateExchangeOnlineMailboxRules(int accountId, List<ExchangeOnlineAssociateMailboxRuleModel> rules, bool logErrors = true)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "ASSOCIATE_EXCHANGE_ONLINE_MAILBOX_RULES");

            try
            {
                // An empty list returns before any lookup or server call, though the task is still
                // opened and completed.
                if (rules.Count == 0)
                {
                    return 0;
                }

                int itemId = DataProvider.GetItemIdByAccountId(accountId);
                Organization org = GetOrganization(itemId);

                if (org == null)
                {
                    return -1;
                }

                string accountName = DataProvider.GetAccountNameByAccountId(accountId);

                // The account object is only checked for existence; the rest of the method uses
                // the account name.
                if (GetAccount(itemId, accountName) == null)
                {
                    return -1;
                }
                var exchangeOnlineCredentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                var hostedService = GetMosServiceId(org.PackageId);
                var service = GetExchangeOnlineServer(hostedService, itemId);
                foreach (var rule in rules)
                {
                    // A global rule is stored in the on-premise format, so it is converted before
                    // being sent to Exchange Online. Other rules are already stored in the
                    // Exchange Online format.
                    var addRule = rule.IsExchangeGlobalRule
                        ? ExchangeOnlineMailboxRuleHelper.ConvertExchangeOnPremiseMailboxRuleToEoMailboxRule(DataProvider.GetExchangeMailboxRule(rule.MailboxRuleId))
                        : DataProvider.GetExchangeOnlineMailboxRule(rule.MailboxRuleId);

                    // Rules are created one by one with no rollback, so a failure part way leaves
                    // the earlier rules created and associated.
                    string resultId = service.CreateMailboxRule(exchangeOnlineCredentials, org.OrganizationId, accountName, addRule);
                    if (rule.IsExchangeGlobalRule)
                    {
                        // The global-rule association takes the new identity as a delegate rather
                        // than a plain string, so it is wrapped in a lambda.
                        DataProvider.AssociateExchangeMailboxRule(accountId, rule.MailboxRuleId, () => resultId);
                    }
                    else
                    {
                        DataProvider.AssociateExchangeOnlineMailboxRule(accountId, rule.MailboxRuleId, resultId);
                    }
                }

                return 0;
            }
            catch (Exception ex)
            {
                // With logErrors off, the bare throw rethrows the original exception and keeps its
                // stack without writing to the task log, leaving logging to the caller.
                if (logErrors)
                {
                    throw TaskManager.WriteError(ex);
                }
                else
                {
                    throw;
                }
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Removes each listed rule instance from the mailbox by its identity and then drops the
        /// matching association. It returns 0, or -1 when the organization or account is missing.
        /// Unlike the associate method, an empty list still performs the lookups.
        /// </summary>
        public static int DissociateExchangeOnlineMailboxRules(int accountId, List<ExchangeOnlineDissociateMailboxRuleModel> rules)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "DISSOCIATE_EXCHANGE_ONLINE_MAILBOX_RULES");

            try
            {
                int itemId = DataProvider.GetItemIdByAccountId(accountId);
                Organization org = GetOrganization(itemId);

                if (org == null)
                {
                    return -1;
                }

                string accountName = DataProvider.GetAccountNameByAccountId(accountId);

                if (GetAccount(itemId, accountName) == null)
                {
                    return -1;
                }
                var exchangeOnlineCredentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                var hostedService = GetMosServiceId(org.PackageId);
                var service = GetExchangeOnlineServer(hostedService, itemId);
                foreach (var rule in rules)
                {
                    var removeRule = service
                        .RemoveMailboxRule(exchangeOnlineCredentials, org.OrganizationId, accountName, rule.RuleIdentity);
                    // A failed removal is logged but not thrown, so the loop goes on with the
                    // remaining rules and the failed rule keeps its association.
                    if (!removeRule.IsSuccess)
                    {
                        TaskManager.WriteError(new Exception("DissociateExchangeOnlineMailboxRules Server Error: " + String.Join(", ", removeRule.ErrorCodes.ToArray())));
                    }
                    else
                    {
                        // The flag on the request picks which association store is searched. An
                        // identity with no stored association is removed from the mailbox with
                        // nothing else to clean up.
                        if (rule.IsExchangeGlobalRule)
                        {
                            var mailboxRuleId = DataProvider.GetExchangeMailboxRuleIdByIdentity(accountId, rule.RuleIdentity);
                            if (mailboxRuleId != null)
                            {
                                DataProvider.DissociateExchangeMailboxRule(accountId, mailboxRuleId.Value);
                            }
                        }
                        else
                        {
                            var mailboxRuleId = DataProvider.GetExchangeOnlineMailboxRuleIdByIdentity(accountId, rule.RuleIdentity);
                            if (mailboxRuleId != null)
                            {
                                DataProvider.DissociateExchangeOnlineMailboxRule(accountId, mailboxRuleId.Value);
                            }
                        }
                    }
                }
                return 0;
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Get Exchange Online Mailbox Rule Item
        /// </summary>
        /// <param name="mailboxRuleId">Mailbox Rule Id</param>
        /// <returns>Exchange Online Mailbox Rule Item</returns>
        public static ExchangeOnlineMailboxRule GetExchangeOnlineMailboxRule(int mailboxRuleId, bool isGlobalRule)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "GET_EXCHANGE_ONLINE_MAILBOX_RULE");

            try
            {
                // Global rules are read in their on-premise form and converted, so callers always
                // get the Exchange Online rule type whichever store the rule lives in.
                return isGlobalRule ? ExchangeOnlineMailboxRuleHelper.ConvertExchangeOnPremiseMailboxRuleToEoMailboxRule(DataProvider.GetExchangeMailboxRule(mailboxRuleId)) : DataProvider.GetExchangeOnlineMailboxRule(mailboxRuleId);
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Add Exchange Online Mailbox Rule Item
        /// </summary>
        /// <param name="mailboxRule">Mailbox Rule</param>
        /// <returns>Integer number</returns>
        public static int AddExchangeOnlineMailboxRule(ExchangeOnlineMailboxRule mailboxRule)
        {
            // The task is tagged with the rule's ItemId, so mailboxRule must not be null here.
            TaskManager.StartTask("EXCHANGE_ONLINE", "ADD_EXCHANGE_ONLINE_MAILBOX_RULE", mailboxRule.ItemId);

            try
            {
                // Only the stored rule is written; no mailbox is touched until the rule is
                // associated or applied.
                DataProvider.AddExchangeOnlineMailboxRule(mailboxRule, null);
                return 0;
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Update Exchange Online Mailbox Rule
        /// </summary>
        /// <param name="mailboxRule">Mailbox Rule</param>
        /// <returns>Integer number</returns>
        public static int UpdateExchangeOnlineMailboxRule(ExchangeOnlineMailboxRule mailboxRule)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "UPDATE_EXCHANGE_ONLINE_MAILBOX_RULE", mailboxRule.ItemId);

            try
            {
                // Maps each associated account id to the identity of this rule's instance on that
                // mailbox. The loop below uses the value to find the instance to update.
                Dictionary<int, string> accounts = DataProvider.GetExchangeOnlineMailboxAccountIdByRuleId(mailboxRule.MailboxRuleID);

                // Accounts whose association should be dropped are collected here and removed only
                // after the stored update has returned.
                var dissaciateList = new List<int>();

                // The stored rule is updated and the callback pushes the new settings to every
                // associated mailbox.
                DataProvider.UpdateExchangeOnlineMailboxRule(mailboxRule, () =>
                {
                    foreach (var account in accounts)
                    {
                        Organization org;
                        int itemId;
                        string accountName;

                        // A failure while resolving the organization or account is treated like a
                        // missing account: it is logged and the association is queued for removal.
                        try
                        {
                            itemId = DataProvider.GetItemIdByAccountId(account.Key);
                            org = GetOrganization(itemId);

                            if (org == null)
                            {
                                dissaciateList.Add(account.Key);
                                continue;
                            }

                            accountName = DataProvider.GetAccountNameByAccountId(account.Key);

                            if (GetAccount(itemId, accountName) == null)
                            {
                                dissaciateList.Add(account.Key);
                                continue;
                            }
                        }
                        catch (Exception ex)
                        {
                            TaskManager.WriteError(ex, string.Format("Cannot found account with id: {0}. Association Removed.", account.Key));

                            dissaciateList.Add(account.Key);

                            continue;
                        }

                        try
                        {
                            var exchangeOnlineCredentials = new ExchangeOnlineCredentials
                            {
                                TenantPrincipalName = org.DefaultDomain
                            };

                            var hostedService = GetMosServiceId(org.PackageId);
                            var resultObject = GetExchangeOnlineServer(hostedService, itemId).UpdateMailboxRule(exchangeOnlineCredentials,
                                org.OrganizationId,
                                accountName,
                                mailboxRule,
                                account.Value);

                            if (!resultObject.IsSuccess)
                            {
                                // DoesNotExist means the mailbox no longer has this instance, so
                                // the association is dropped. Any other error code is thrown into
                                // the catch below.
                                if (resultObject.ErrorCodes.Contains("DoesNotExist"))
                                {
                                    dissaciateList.Add(account.Key);
                                }
                                else
                                {
                                    throw new Exception("UpdateExchangeOnlineMailboxRule Server Error: " + String.Join(", ", resultObject.ErrorCodes.ToArray()));
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Errors from one mailbox are logged and swallowed, so the remaining
                            // mailboxes are still updated and the stored update goes ahead.
                            TaskManager.WriteError(ex);
                        }
                    }
                });

                foreach (int accountId in dissaciateList)
                {
                    // Removals run after the stored update returns, so no association is changed
                    // while accounts are still being processed.
                    DataProvider.DissociateExchangeOnlineMailboxRule(accountId, mailboxRule.MailboxRuleID);
                }

                return 0;
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Create Exchange Online Mailbox Rule Instance
        /// </summary>
        /// <param name="mailboxRule">Add mailbox rule</param>
        /// <param name="accountId">account Id</param>
        /// <returns>Integer number</returns>
        public static int CreateExchangeOnlineMailboxRuleInstance(ExchangeOnlineMailboxRule mailboxRule, int accountId)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "CREATE_EXCHANGE_ONLINE_MAILBOX_RULE_INSTANCE", mailboxRule.ItemId);

            try
            {
                // Creates the rule directly on one mailbox without recording an association. It
                // returns -1 when the organization or account is missing.
                int itemId = DataProvider.GetItemIdByAccountId(accountId);
                Organization org = GetOrganization(itemId);

                if (org == null)
                {
                    return -1;
                }

                string accountName = DataProvider.GetAccountNameByAccountId(accountId);

                if (GetAccount(itemId, accountName) == null)
                {
                    return -1;
                }

                var exchangeOnlineCredentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                var hostedService = GetMosServiceId(org.PackageId);
                // The identity returned by CreateMailboxRule is not kept, so this instance cannot
                // later be matched to a stored rule through this call.
                GetExchangeOnlineServer(hostedService, itemId).CreateMailboxRule(exchangeOnlineCredentials, org.OrganizationId, accountName, mailboxRule);

                return 0;
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Update Exchange Online Mailbox Rule Instance
        /// </summary>
        /// <param name="mailboxRule">Add mailbox rule</param>
        /// <param name="identity">mailbox rule identity</param>
        /// <param name="accountId">account id</param>
        /// <returns>Integer number</returns>
        public static int UpdateExchangeOnlineMailboxRuleInstance(ExchangeOnlineMailboxRule mailboxRule, int accountId,
            string identity)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "UPDATE_EXCHANGE_ONLINE_MAILBOX_RULE_INSTANCE", mailboxRule.ItemId);

            try
            {
                // Updates one rule instance on a mailbox in place and returns -1 when the
                // organization or account is missing.
                int itemId = DataProvider.GetItemIdByAccountId(accountId);
                Organization org = GetOrganization(itemId);

                if (org == null)
                {
                    return -1;
                }

                string accountName = DataProvider.GetAccountNameByAccountId(accountId);

                if (GetAccount(itemId, accountName) == null)
                {
                    return -1;
                }

                var exchangeOnlineCredentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                var hostedService = GetMosServiceId(org.PackageId);
                ResultObject resultObject = GetExchangeOnlineServer(hostedService, itemId).UpdateMailboxRule(exchangeOnlineCredentials,
                    org.OrganizationId,
                    accountName,
                    mailboxRule,
                    identity);
                // A failed update is turned into an exception listing the server's error codes,
                // which the outer catch logs and rethrows.
                if (!resultObject.IsSuccess)
                {
                    throw new Exception("UpdateExchangeOnlineMailboxRuleInstance Server Error: " + String.Join(", ", resultObject.ErrorCodes.ToArray()));
                }

                // After the edit the instance is unlinked from its stored rule. The Exchange
                // Online associations are searched first and the global ones only if nothing is
                // found, so later updates or deletes of the stored rule no longer reach this
                // instance.
                int? mailboxRuleId = DataProvider.GetExchangeOnlineMailboxRuleIdByIdentity(accountId, identity);
                if (mailboxRuleId != null)
                {
                    DataProvider.DissociateExchangeOnlineMailboxRule(accountId, mailboxRuleId.Value);
                }
                else
                {
                    mailboxRuleId = DataProvider.GetExchangeMailboxRuleIdByIdentity(accountId, identity);
                    if (mailboxRuleId != null)
                    {
                        DataProvider.DissociateExchangeMailboxRule(accountId, mailboxRuleId.Value);
                    }
                }
                return 0;

            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Get Exchange Online Mailbox Rule Instance
        /// </summary>
        /// <param name="accountId">Account Id</param>
        /// <param name="identity">mailbox rule identity</param>
        /// <returns>Mailbox Rule Item</returns>
        public static ExchangeOnlineMailboxRule GetExchangeOnlineMailboxRuleInstance(int accountId,
            string identity)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "GET_EXCHANGE_ONLINE_MAILBOX_RULE_INSTANCE");

            try
            {
                // Returns null, not an exception, when the organization or account cannot be
                // found.
                int itemId = DataProvider.GetItemIdByAccountId(accountId);
                Organization org = GetOrganization(itemId);

                if (org == null)
                {
                    return null;
                }

                string accountName = DataProvider.GetAccountNameByAccountId(accountId);
                ExchangeAccount account = GetAccount(itemId, accountName);
                if (account == null)
                {
                    return null;
                }

                var exchangeOnlineCredentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                var hostedService = GetMosServiceId(org.PackageId);
                // First throws when the server returns no rule for the identity, and that
                // exception is logged and rethrown by the catch below.
                return GetExchangeOnlineServer(hostedService, itemId).GetMailboxRules(exchangeOnlineCredentials,
                    org.OrganizationId,
                    accountName,
                    identity).First();
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Delete Exchange Online Mailbox Rule Item
        /// </summary>
        /// <param name="mailboxRuleId">Mailbox Rule Id</param>
        /// <returns>Integer number</returns>
        public static int DeleteExchangeOnlineMailboxRule(int mailboxRuleId)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "DELETE_EXCHANGE_ONLINE_MAILBOX_RULE");

            try
            {
                // The rule record is loaded first because its IsGlobal flag decides whether
                // deletion may go ahead.
                ExchangeOnlineMailboxRule rule = DataProvider.GetExchangeOnlineMailboxRule(mailboxRuleId);
                Dictionary<int, String> accounts =
                    DataProvider.GetExchangeOnlineMailboxAccountIdByRuleId(rule.MailboxRuleID);

                // A global rule still associated with any mailbox is not deleted: -2618 is
                // returned and nothing is changed.
                if (rule.IsGlobal && accounts.Count > 0)
                {
                    return -2618;
                }

                foreach (var account in accounts)
                {

                    Organization org;
                    int itemId;
                    string accountName;

                    // If the organization or account cannot be resolved, or the lookup throws,
                    // only the stored association is removed, since there is no mailbox to clean.
                    try
                    {
                        itemId = DataProvider.GetItemIdByAccountId(account.Key);
                        org = GetOrganization(itemId);

                        if (org == null)
                        {
                            DataProvider.DissociateExchangeOnlineMailboxRule(account.Key, mailboxRuleId);
                            continue;
                        }

                        accountName = DataProvider.GetAccountNameByAccountId(account.Key);

                        if (GetAccount(itemId, accountName) == null)
                        {
                            DataProvider.DissociateExchangeOnlineMailboxRule(account.Key, mailboxRuleId);
                            continue;
                        }
                    }
                    catch (Exception ex)
                    {
                        TaskManager.WriteError(ex, string.Format("Cannot found account with id: {0}. Association Removed.", account.Key));

                        DataProvider.DissociateExchangeOnlineMailboxRule(account.Key, mailboxRuleId);

                        continue;
                    }

                    try
                    {
                        var exchangeOnlineCredentials = new ExchangeOnlineCredentials
                        {
                            TenantPrincipalName = org.DefaultDomain
                        };

                        var hostedService = GetMosServiceId(org.PackageId);
                        // account.Value is the identity of the instance on this mailbox, so only
                        // that instance is removed.
                        var resultObject = GetExchangeOnlineServer(hostedService, itemId)
                            .RemoveMailboxRule(exchangeOnlineCredentials, org.OrganizationId,
                            accountName,
                            account.Value);
                        if (!resultObject.IsSuccess)
                        {
                            throw new Exception("DeleteExchangeOnlineMailboxRule Server Error: " + String.Join(", ", resultObject.ErrorCodes.ToArray()));
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed removal is logged but does not stop the delete; the association
                        // is dropped below in any case.
                        TaskManager.WriteError(ex);
                    }
                    DataProvider.DissociateExchangeOnlineMailboxRule(account.Key, mailboxRuleId);
                }

                // The stored rule is deleted only after each association has been dropped.
                DataProvider.DeleteExchangeOnlineMailboxRule(mailboxRuleId, null);

                return 0;
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Move Exchange Online Mailbox Rule
        /// </summary>
        /// <param name="accountId">Account Id</param>
        /// <param name="identity">mailbox rule identity</param>
        /// <param name="moveUp">move up or down</param>
        /// <returns>Integer number</returns>
        public static int MoveExchangeOnlineMailboxRule(int accountId, string identity, bool moveUp)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "MOVE_UP_EXCHANGE_ONLINE_MAILBOX_RULE");

            try
            {
                // Moves one rule instance up or down the mailbox's rule order. It returns -1 when
                // the organization is missing or the account name is blank.
                int itemId = DataProvider.GetItemIdByAccountId(accountId);
                Organization org = GetOrganization(itemId);

                if (org == null)
                {
                    return -1;
                }

                string accountName = DataProvider.GetAccountNameByAccountId(accountId);

                // Only the account name is checked here; no full account lookup is done.
                if (String.IsNullOrWhiteSpace(accountName))
                {
                    return -1;
                }

                var exchangeOnlineCredentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                var hostedService = GetMosServiceId(org.PackageId);
                // The result of the move is not read, so 0 is returned whenever the call does not
                // throw.
                GetExchangeOnlineServer(hostedService, itemId).MoveMailboxRule(exchangeOnlineCredentials,
                    org.OrganizationId, accountName, identity, moveUp);

                return 0;
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Get Exchange Online Message Classification
        /// </summary>
        /// <returns>MessageClassification array</returns>
        public static ExchangeOnlineMailboxRuleMessageClassification[] GetExchangeOnlineMessageClassification(int itemId)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "GET_MESSAGE_CLASSIFICATION_EXCHANGE_ONLINE_MAILBOX_RULE");

            try
            {
                // Classifications are read for the tenant only, so no account is involved. A
                // missing organization gives an empty array rather than null.
                Organization org = GetOrganization(itemId);
                if (org == null)
                {
                    return new ExchangeOnlineMailboxRuleMessageClassification[0];
                }

                var exchangeOnlineCredentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                var hostedService = GetMosServiceId(org.PackageId);
                return GetExchangeOnlineServer(hostedService, itemId).GetMessageClassification(exchangeOnlineCredentials);
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Queues a one-time task that applies the rule to every mailbox. It is not wrapped in a
        /// TaskManager task.
        /// </summary>
        public static void ExchangeOnlineMailboxRuleApplyToAll(int ruleId, int? itemId, bool isExchangeGlobalRule)
        {
            // Without an item id the scope is not limited to one organization, so only an account
            // that passes the admin check may go on. Others return silently with nothing queued.
            if (!itemId.HasValue && SecurityContext.CheckAccount(DemandAccount.IsAdmin) < 0)
                return;
            // The package comes from the organization when an item id is given and is 1 otherwise.
            // For example, itemId null scheduled by an admin uses package 1 and sends ITEM_ID as
            // null.
            OrganizationController.AddScheduleTask(itemId.HasValue ? GetOrganization(itemId.Value).PackageId : 1,
                "SCHEDULE_TASK_EXCHANGE_ONLINE_MAILBOX_RULE_APPLY_TO_ALL",
                "Apply Mailbox Rule To All Mailboxes",
                "OneTime",
                new ScheduleTaskParameterInfo[]
                {
                    new ScheduleTaskParameterInfo
                    {
                        // Parameter values are passed as strings. The boolean flag is stored as
                        // the text produced by bool.ToString, which the scheduled task receives as
                        // IS_EXCHANGE_GLOBAL_RULE.
                        TaskId = "SCHEDULE_TASK_EXCHANGE_ONLINE_MAILBOX_RULE_APPLY_TO_ALL",
                        DataType = ScheduleTaskParameterType.Numeric,
                        ParameterId = "RULE_ID",
                        ParameterValue = ruleId.ToString()
                    },
                    new ScheduleTaskParameterInfo
                    {
                        TaskId = "SCHEDULE_TASK_EXCHANGE_ONLINE_MAILBOX_RULE_APPLY_TO_ALL",
                        DataType = ScheduleTaskParameterType.Numeric,
                        ParameterId = "ITEM_ID",
                        ParameterValue = itemId != null ? itemId.Value.ToString() : null
                    },
                    new ScheduleTaskParameterInfo
                    {
                        TaskId = "SCHEDULE_TASK_EXCHANGE_ONLINE_MAILBOX_RULE_APPLY_TO_ALL",
                        DataType = ScheduleTaskParameterType.Boolean,
                        ParameterId = "IS_EXCHANGE_GLOBAL_RULE",
                        ParameterValue = isExchangeGlobalRule.ToString()
                    }
                });
        }

        /// <summary>
        /// Queues a one-time task that removes the rule from every mailbox, using the same admin
        /// check, package choice and parameters as the apply-to-all method.
        /// </summary>
        public static void ExchangeOnlineMailboxRuleRemoveFromAll(int ruleId, int? itemId, bool isExchangeGlobalRule)
        {
            if (!itemId.HasValue && SecurityContext.CheckAccount(DemandAccount.IsAdmin) < 0)
                return;
            OrganizationController.AddScheduleTask(itemId.HasValue ? GetOrganization(itemId.Value).PackageId : 1,
                "SCHEDULE_TASK_EXCHANGE_ONLINE_MAILBOX_RULE_REMOVE_FROM_ALL",
                "Remove Mailbox Rule From All Mailboxes",
                "OneTime",
                new ScheduleTaskParameterInfo[]
                {
                    new ScheduleTaskParameterInfo
                    {
                        TaskId = "SCHEDULE_TASK_EXCHANGE_ONLINE_MAILBOX_RULE_REMOVE_FROM_ALL",
                        DataType = ScheduleTaskParameterType.Numeric,
                        ParameterId = "RULE_ID",
                        ParameterValue = ruleId.ToString()
                    },
                    new ScheduleTaskParameterInfo
                    {
                        TaskId = "SCHEDULE_TASK_EXCHANGE_ONLINE_MAILBOX_RULE_REMOVE_FROM_ALL",
                        DataType = ScheduleTaskParameterType.Numeric,
                        ParameterId = "ITEM_ID",
                        ParameterValue = itemId != null ? itemId.Value.ToString() : null
                    },
                    new ScheduleTaskParameterInfo
                    {
                        TaskId = "SCHEDULE_TASK_EXCHANGE_ONLINE_MAILBOX_RULE_REMOVE_FROM_ALL",
                        DataType = ScheduleTaskParameterType.Boolean,
                        ParameterId = "IS_EXCHANGE_GLOBAL_RULE",
                        ParameterValue = isExchangeGlobalRule.ToString()
                    }
                });
        }

        /// <summary>
        /// Enable mailbox rule
        /// </summary>
        /// <param name="accountId">Account id</param>
        /// <param name="identity">Rule Identity</param>
        /// <returns>true if success</returns>
        public static Boolean EnableMailboxRule(int accountId, string identity)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "ENABLE_MAILBOX_RULE");

            try
            {
                // Enables one rule instance and returns the server's result. A missing
                // organization or a blank account name is raised as NullReferenceException, which
                // is logged and rethrown.
                var itemId = DataProvider.GetItemIdByAccountId(accountId);
                Organization org = GetOrganization(itemId);
                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }
                var accountName = DataProvider.GetAccountNameByAccountId(accountId);
                if (String.IsNullOrWhiteSpace(accountName))
                {
                    throw new NullReferenceException("Account name not found");
                }
                var exchangeOnlineCredentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };
                var hostedService = GetMosServiceId(org.PackageId);
                // Unlike most calls here, enabling passes no organization id, only the
                // credentials, account name and identity.
                return GetExchangeOnlineServer(hostedService, itemId).EnableMailboxRule(exchangeOnlineCredentials,
                    accountName, identity);
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Disable mailbox rule
        /// </summary>
        /// <param name="accountId">Account id</param>
        /// <param name="identity">Rule Identity</param>
        /// <returns>true if success</returns>
        public static Boolean DisableMailboxRule(int accountId, string identity)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "DISABLE_MAILBOX_RULE");

            try
            {
                // Disables one rule instance and mirrors the enable method: the same lookups, the
                // same exceptions on a missing organization or a blank account name, and the
                // server's boolean as the result.
                var itemId = DataProvider.GetItemIdByAccountId(accountId);
                Organization org = GetOrganization(itemId);
                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }
                var accountName = DataProvider.GetAccountNameByAccountId(accountId);
                if (String.IsNullOrWhiteSpace(accountName))
                {
                    throw new NullReferenceException("Account name not found");
                }
                var exchangeOnlineCredentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };
                var hostedService = GetMosServiceId(org.PackageId);
                return GetExchangeOnlineServer(hostedService, itemId)
                    .DisableMailboxRule(exchangeOnlineCredentials, accountName, identity);
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }
    }
}
