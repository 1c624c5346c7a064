/*
 * Manages mailbox rules and transport rules for an organization's hosted mail tenant, keeping rule
 * records and account associations in the data provider in step with what the remote server holds.
 * Most methods follow one path: they map the account id to an item id and a user name, load the
 * organization, build credentials from its default domain, pick the server from the package's
 * service id, call the server, and then adjust local associations. Every public call except the
 * two schedule methods runs inside a task. The task is started first, passes failures through
 * WriteError and throws what it returns, and is completed in finally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Core.Common;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices;
using TalleRex.Core.Common.ResultObjects;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base;
using TalleRex.CoreEnterpriseServer.Base.HostedSolution;
using TalleRex.CoreEsToServerProxy.Proxy;
using TalleRex.EnterpriseServer.Code.Common;

namespace TalleRex.EnterpriseServer
{
    public partial class ExchangeOnlineController : IExchangeOnlineController
    {
        /// <summary>
        /// Removes each listed rule from the account's mailbox on the server. For each removal that
        /// succeeds, it drops the matching local association. Returns -1 when the organization or
        /// account cannot be resolved, and 0 otherwise, even if some removals failed. A failed
        /// removal is only logged, and the loop moves on to the next rule. An empty list still runs
        /// the lookups and returns 0.
        /// </summary>
        public int DissociateExchangeOnlineMailboxRules(int accountId, List<ExchangeOnlineDissociateMailboxRuleModel> rules)
        {
            // The category and name label this operation in the task log. CompleteTask in finally
            // closes the task on every path, including the early -1 returns.
            _taskManager.Value.StartTask("EXCHANGE_ONLINE", "DISSOCIATE_EXCHANGE_ONLINE_MAILBOX_RULES");

            try
            {
                // The account id is first mapped to its item id, which both the organization
                // lookup and the server selection below need.
                int itemId = _dataProvider.Value.GetItemIdByAccountId(accountId);

                Organization org = GetOrganization(itemId);
                if (org == null)
                {
                    return -1;
                }

                // The account name serves as the mailbox identity (upn) in every server call and
                // as the key for GetAccount.
                string upn = _dataProvider.Value.GetAccountNameByAccountId(accountId);

                ExchangeAccount account = GetAccount(itemId, upn);
                if (account == null)
                {
                    return -1;
                }

                // Only the tenant principal name is set, taken from the organization's default
                // domain, so one credentials object serves every rule in the loop.
                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                // The server is chosen from the service id tied to the organization's package,
                // then resolved for this item.
                int serviceId = GetMosServiceId(org.PackageId);

                MicrosoftOnlineServices eos = GetExchangeOnlineServer(serviceId, itemId);

                foreach (var rule in rules)
                {
                    ResultObject result = eos.RemoveMailboxRule(credentials, org.OrganizationId, upn, rule.RuleIdentity);

                    if (!result.IsSuccess)
                    {
                        // WriteError is called here without throwing. A failed removal therefore
                        // leaves the remaining rules to be processed, and this rule's local
                        // association stays untouched.
                        _taskManager.Value.WriteError(new Exception("DissociateExchangeOnlineMailboxRules Server Error: " + string.Join(", ", result.ErrorCodes.ToArray())));
                    }
                    else
                    {
                        // Global rules and tenant rules are tracked in separate tables, so the
                        // identity is looked up in the table that matches the flag. If no record
                        // matches, nothing is dissociated.
                        if (rule.IsExchangeGlobalRule)
                        {
                            var exchangeMailboxRuleId = _dataProvider.Value.GetExchangeMailboxRuleIdByIdentity(accountId, rule.RuleIdentity);
                            if (exchangeMailboxRuleId != null)
                            {
                                _dataProvider.Value.DissociateExchangeMailboxRule(accountId, exchangeMailboxRuleId.Value, null);
                            }
                        }
                        else
                        {
                            var exchangeOnlineMailboxRuleId = _dataProvider.Value.GetExchangeOnlineMailboxRuleIdByIdentity(accountId, rule.RuleIdentity);
                            if (exchangeOnlineMailboxRuleId.HasValue)
                            {
                                _dataProvider.Value.DissociateExchangeOnlineMailboxRule(accountId, exchangeOnlineMailboxRuleId.Value);
                            }
                        }
                    }
                }

                return 0;
            }
            catch (Exception ex)
            {
                // WriteError records the exception and returns one to throw, so the caller still
                // sees the failure after it is logged.
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Loads a rule template from local storage, never from the server. A global rule is read
        /// from the other rule table and converted into the same model, so callers get one type
        /// either way. For example, mailboxRuleId 7 with isGlobalRule true reads global record 7,
        /// not tenant record 7.
        /// </summary>
        public ExchangeOnlineMailboxRule GetExchangeOnlineMailboxRule(int mailboxRuleId, bool isGlobalRule)
        {
            _taskManager.Value.StartTask("EXCHANGE_ONLINE", "GET_EXCHANGE_ONLINE_MAILBOX_RULE");

            try
            {
                ExchangeOnlineMailboxRule rule;

                if (isGlobalRule)
                {
                    var globalRule = _dataProvider.Value.GetExchangeMailboxRule(mailboxRuleId);
                    rule = ExchangeOnlineMailboxRuleHelper.ConvertExchangeOnPremiseMailboxRuleToEoMailboxRule(globalRule);
                }
                else
                {
                    rule = _dataProvider.Value.GetExchangeOnlineMailboxRule(mailboxRuleId);
                }

                return rule;
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Stores a new rule template locally; nothing is sent to the server here. The rule's
        /// ItemId is attached to the task for logging. Returns 0 on success; failures surface as
        /// exceptions.
        /// </summary>
        public int AddExchangeOnlineMailboxRule(ExchangeOnlineMailboxRule mailboxRule)
        {
            _taskManager.Value.StartTask("EXCHANGE_ONLINE", "ADD_EXCHANGE_ONLINE_MAILBOX_RULE", mailboxRule.ItemId);

            try
            {
                _dataProvider.Value.AddExchangeOnlineMailboxRule(mailboxRule, null);

                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Saves changes to a rule template and pushes them to every account associated with it.
        /// Accounts are read before the update. The per-account work runs in a callback handed to
        /// the data provider's update call. Some accounts have lost their organization, account
        /// record or server copy. These are collected and dissociated only after that call returns.
        /// </summary>
        public int UpdateExchangeOnlineMailboxRule(ExchangeOnlineMailboxRule mailboxRule)
        {
            _taskManager.Value.StartTask("EXCHANGE_ONLINE", "UPDATE_EXCHANGE_ONLINE_MAILBOX_RULE", mailboxRule.ItemId);

            try
            {
                // Each entry pairs an account id (Key) with the identity of that account's server
                // copy of the rule (Value).
                var accounts = _dataProvider.Value.GetExchangeOnlineMailboxAccountIdByRuleId(mailboxRule.MailboxRuleID);
                // Holds the account ids whose association must be removed. It is filled inside the
                // callback and drained after the update call, so no dissociation runs while the
                // provider's update is still in progress.
                var dissaciateList = new List<int>();
                _dataProvider.Value.UpdateExchangeOnlineMailboxRule(mailboxRule, () => {

                    foreach (var account in accounts)
                    {
                        Organization org;
                        int itemId;
                        string upn;

                        // This try covers only the lookups. A failure here, or a missing
                        // organization or account, marks the account for dissociation instead of
                        // aborting the other accounts.
                        try
                        {
                            itemId = _dataProvider.Value.GetItemIdByAccountId(account.Key);

                            org = GetOrganization(itemId);
                            if (org == null)
                            {
                                dissaciateList.Add(account.Key);
                                continue;
                            }

                            upn = _dataProvider.Value.GetAccountNameByAccountId(account.Key);

                            ExchangeAccount exchangeAccount = GetAccount(itemId, upn);
                            if (exchangeAccount == null)
                            {
                                dissaciateList.Add(account.Key);
                                continue;
                            }
                        }
                        catch (Exception ex)
                        {
                            // Logged without throwing so the loop continues with the next account.
                            _taskManager.Value.WriteError(ex, $"Cannot found account with id: {account.Key}. Association Removed.");
                            dissaciateList.Add(account.Key);
                            continue;
                        }

                        // This try covers the server call. Errors here are logged, but the
                        // association is kept, so only a rule that is missing on the server leads
                        // to dissociation.
                        try
                        {
                            var credentials = new ExchangeOnlineCredentials
                            {
                                TenantPrincipalName = org.DefaultDomain
                            };

                            int serviceId = GetMosServiceId(org.PackageId);

                            MicrosoftOnlineServices eos = GetExchangeOnlineServer(serviceId, itemId);

                            ResultObject resultObject = eos.UpdateMailboxRule(credentials, org.OrganizationId, upn, mailboxRule, account.Value);

                            if (!resultObject.IsSuccess)
                            {
                                // A DoesNotExist code means the mailbox no longer has its copy, so
                                // the link is dropped. Any other code becomes an exception, which
                                // the catch below logs.
                                if (resultObject.ErrorCodes.Contains("DoesNotExist"))
                                {
                                    dissaciateList.Add(account.Key);
                                }
                                else
                                {
                                    throw new Exception("UpdateExchangeOnlineMailboxRule Server Error: " + string.Join(", ", resultObject.ErrorCodes.ToArray()));
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            _taskManager.Value.WriteError(ex);
                        }
                    }
           });

                // Runs after the provider's update call returns; each collected id is unlinked
                // from this template.
                foreach (var disselectId in dissaciateList)
                {
                    _dataProvider.Value.DissociateExchangeOnlineMailboxRule(disselectId,mailboxRule.MailboxRuleID);
                }

                // Returns 0 even when some accounts failed to update; those failures appear only
                // in the task log.
                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Creates the rule directly in one account's mailbox on the server. Returns -1 when the
        /// organization or account cannot be resolved, otherwise 0 unless the server call throws.
        /// No local association is recorded here.
        /// </summary>
        public int CreateExchangeOnlineMailboxRuleInstance(ExchangeOnlineMailboxRule mailboxRule, int accountId)
        {
            _taskManager.Value.StartTask("EXCHANGE_ONLINE", "CREATE_EXCHANGE_ONLINE_MAILBOX_RULE_INSTANCE", mailboxRule.ItemId);

            try
            {
                int itemId = _dataProvider.Value.GetItemIdByAccountId(accountId);

                Organization org = GetOrganization(itemId);
                if (org == null)
                {
                    return -1;
                }

                string upn = _dataProvider.Value.GetAccountNameByAccountId(accountId);

                ExchangeAccount account = GetAccount(itemId, upn);
                if (account == null)
                {
                    return -1;
                }

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                int serviceId = GetMosServiceId(org.PackageId);

                MicrosoftOnlineServices eos = GetExchangeOnlineServer(serviceId, itemId);

                eos.CreateMailboxRule(credentials, org.OrganizationId, upn, mailboxRule);

                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Edits one account's server copy of a rule, selected by identity, then unlinks that copy
        /// from whichever local template it was tied to. The server update happens first. If it
        /// fails, an exception is thrown and the associations stay as they were.
        /// </summary>
        public int UpdateExchangeOnlineMailboxRuleInstance(ExchangeOnlineMailboxRule mailboxRule, int accountId, string identity)
        {
            _taskManager.Value.StartTask("EXCHANGE_ONLINE", "UPDATE_EXCHANGE_ONLINE_MAILBOX_RULE_INSTANCE", mailboxRule.ItemId);

            try
            {
                int itemId = _dataProvider.Value.GetItemIdByAccountId(accountId);

                Organization org = GetOrganization(itemId);
                if (org == null)
                {
                    return -1;
                }

                string upn = _dataProvider.Value.GetAccountNameByAccountId(accountId);

                ExchangeAccount account = GetAccount(itemId, upn);
                if (account == null)
                {
                    return -1;
                }

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                int serviceId = GetMosServiceId(org.PackageId);

                MicrosoftOnlineServices eos = GetExchangeOnlineServer(serviceId, itemId);

                // identity selects which of the mailbox's rules is overwritten with mailboxRule's
                // settings.
                ResultObject result = eos.UpdateMailboxRule(credentials, org.OrganizationId, upn, mailboxRule, identity);

                if (!result.IsSuccess)
                {
                    throw new Exception("UpdateExchangeOnlineMailboxRuleInstance Server Error: " + string.Join(", ", result.ErrorCodes.ToArray()));
                }

                // The tenant table is checked first, and the global table only when no tenant
                // record matches, so at most one association is removed.
                var exchangeOnlineMailboxRuleId = _dataProvider.Value.GetExchangeOnlineMailboxRuleIdByIdentity(accountId, identity);
                if (exchangeOnlineMailboxRuleId.HasValue)
                {
                    _dataProvider.Value.DissociateExchangeOnlineMailboxRule(accountId, exchangeOnlineMailboxRuleId.Value);
                }
                else
                {
                    var exchangeMailboxRuleId = _dataProvider.Value.GetExchangeMailboxRuleIdByIdentity(accountId, identity);
                    if (exchangeMailboxRuleId.HasValue)
                    {
                        _dataProvider.Value.DissociateExchangeMailboxRule(accountId, exchangeMailboxRuleId.Value, null);
                    }
                }

                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Reads one rule straight from the account's mailbox on the server rather than from local
        /// storage. Returns null when the organization or account is missing. If the server returns
        /// no rule for identity, First throws InvalidOperationException, which is logged and
        /// rethrown like any other failure.
        /// </summary>
        public ExchangeOnlineMailboxRule GetExchangeOnlineMailboxRuleInstance(int accountId, string identity)
        {
            _taskManager.Value.StartTask("EXCHANGE_ONLINE", "GET_EXCHANGE_ONLINE_MAILBOX_RULE_INSTANCE");

            try
            {
                int itemId = _dataProvider.Value.GetItemIdByAccountId(accountId);

                Organization org = GetOrganization(itemId);
                if (org == null)
                {
                    return null;
                }

                string upn = _dataProvider.Value.GetAccountNameByAccountId(accountId);

                ExchangeAccount account = GetAccount(itemId, upn);
                if (account == null)
                {
                    return null;
                }

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                int serviceId = GetMosServiceId(org.PackageId);

                MicrosoftOnlineServices eos = GetExchangeOnlineServer(serviceId, itemId);

                var rules = eos.GetMailboxRules(credentials, org.OrganizationId, upn, identity);

                return rules.First();
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Deletes a tenant rule template after removing its server copy from every associated
        /// mailbox. A global template that still has associated accounts is left alone, and -2618
        /// is returned. Otherwise each account is unlinked whether or not its server removal
        /// succeeded, and the template record is deleted last.
        /// </summary>
        public int DeleteExchangeOnlineMailboxRule(int mailboxRuleId)
        {
            _taskManager.Value.StartTask("EXCHANGE_ONLINE", "DELETE_EXCHANGE_ONLINE_MAILBOX_RULE");

            try
            {
                // If no record is found, reading MailboxRuleID on the next line throws, and the
                // outer catch logs and rethrows.
                var rule = _dataProvider.Value.GetExchangeOnlineMailboxRule(mailboxRuleId);

                var accounts = _dataProvider.Value.GetExchangeOnlineMailboxAccountIdByRuleId(rule.MailboxRuleID);

                // The check runs before any server call, so a refused delete changes nothing on
                // the server or locally.
                if (rule.IsGlobal && accounts.Count > 0)
                {
                    return -2618;
                }

                foreach (var account in accounts)
                {
                    Organization org;
                    int itemId;
                    string upn;

                    try
                    {
                        itemId = _dataProvider.Value.GetItemIdByAccountId(account.Key);

                        org = GetOrganization(itemId);
                        if (org == null)
                        {
                            // An account without an organization cannot be reached on the server,
                            // so only its local link is removed.
                            _dataProvider.Value.DissociateExchangeOnlineMailboxRule(account.Key, mailboxRuleId);
                            continue;
                        }

                        upn = _dataProvider.Value.GetAccountNameByAccountId(account.Key);

                        ExchangeAccount exchangeAccount = GetAccount(itemId, upn);
                        if (exchangeAccount == null)
                        {
                            _dataProvider.Value.DissociateExchangeOnlineMailboxRule(account.Key, mailboxRuleId);
                            continue;
                        }
                    }
                    catch (Exception ex)
                    {
                        _taskManager.Value.WriteError(ex, $"Cannot found account with id: {account.Key}. Association Removed.");
                        _dataProvider.Value.DissociateExchangeOnlineMailboxRule(account.Key, mailboxRuleId);
                        continue;
                    }

                    try
                    {
                        var credentials = new ExchangeOnlineCredentials
                        {
                            TenantPrincipalName = org.DefaultDomain
                        };

                        int serviceId = GetMosServiceId(org.PackageId);

                        MicrosoftOnlineServices eos = GetExchangeOnlineServer(serviceId, itemId);

                        // Value holds the identity of this mailbox's copy of the rule, so only
                        // that copy is removed.
                        ResultObject resultObject = eos.RemoveMailboxRule(credentials, org.OrganizationId, upn, account.Value);

                        if (!resultObject.IsSuccess)
                        {
                            throw new Exception("DeleteExchangeOnlineMailboxRule Server Error: " + string.Join(", ", resultObject.ErrorCodes.ToArray()));
                        }
                    }
                    catch (Exception ex)
                    {
                        // Server errors are logged without stopping; control falls through to the
                        // dissociation below.
                        _taskManager.Value.WriteError(ex);
                    }

                    // Reached for every account that got past the lookups, whether or not the
                    // server removal succeeded, so no association outlives the template.
                    _dataProvider.Value.DissociateExchangeOnlineMailboxRule(account.Key, mailboxRuleId);
                }

                // Runs only after every association has been handled; an empty account list comes
                // straight here.
                _dataProvider.Value.DeleteExchangeOnlineMailboxRule(mailboxRuleId, null);

                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Moves one server-side rule up or down in the account's rule order, depending on moveUp.
        /// Unlike the other instance methods, it only checks that the account name is non-blank and
        /// does not look up the account record. A missing organization or blank name returns -1.
        /// </summary>
        public int MoveExchangeOnlineMailboxRule(int accountId, string identity, bool moveUp)
        {
            _taskManager.Value.StartTask("EXCHANGE_ONLINE", "MOVE_UP_EXCHANGE_ONLINE_MAILBOX_RULE");

            try
            {
                int itemId = _dataProvider.Value.GetItemIdByAccountId(accountId);

                Organization org = GetOrganization(itemId);
                if (org == null)
                {
                    return -1;
                }

                string upn = _dataProvider.Value.GetAccountNameByAccountId(accountId);

                if (string.IsNullOrWhiteSpace(upn))
                {
                    return -1;
                }

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                int serviceId = GetMosServiceId(org.PackageId);

                MicrosoftOnlineServices eos = GetExchangeOnlineServer(serviceId, itemId);

                eos.MoveMailboxRule(credentials, org.OrganizationId, upn, identity, moveUp);

                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Fetches the tenant's message classifications from the server, passing only the
        /// credentials. A missing organization yields an empty array rather than null, so callers
        /// can enumerate the result directly.
        /// </summary>
        public ExchangeOnlineMailboxRuleMessageClassification[] GetExchangeOnlineMessageClassification(int itemId)
        {
            _taskManager.Value.StartTask("EXCHANGE_ONLINE", "GET_MESSAGE_CLASSIFICATION_EXCHANGE_ONLINE_MAILBOX_RULE");

            try
            {
                Organization org = GetOrganization(itemId);
                if (org == null)
                {
                    return new ExchangeOnlineMailboxRuleMessageClassification[0];
                }

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                int serviceId = GetMosServiceId(org.PackageId);

                MicrosoftOnlineServices eos = GetExchangeOnlineServer(serviceId, itemId);

                return eos.GetMessageClassification(credentials);
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Queues a one-time scheduled task under the apply-to-all task id instead of doing the
        /// work inline; no task is started or logged here. Without an item id, the caller must pass
        /// the admin check, and a negative CheckAccount result makes the call return silently. For
        /// example, ruleId 12 with no item id and a true flag gives RULE_ID "12", ITEM_ID null and
        /// IS_EXCHANGE_GLOBAL_RULE "True".
        /// </summary>
        public void ExchangeOnlineMailboxRuleApplyToAll(int ruleId, int? itemId, bool isExchangeGlobalRule)
        {
            if (!itemId.HasValue && _securityContext.Value.CheckAccount(DemandAccount.IsAdmin) < 0)
            {
                return;
            }

            // With an item id, the task is filed under that organization's package; without one,
            // it goes to package 1.
            int packageId = itemId.HasValue ? GetOrganization(itemId.Value).PackageId : 1;

            _organizationController.Value.AddScheduleTask(packageId, "SCHEDULE_TASK_EXCHANGE_ONLINE_MAILBOX_RULE_APPLY_TO_ALL", "Apply Mailbox Rule To All Mailboxes", "OneTime",
                new[]
                {
                    new ScheduleTaskParameterInfo { TaskId = "SCHEDULE_TASK_EXCHANGE_ONLINE_MAILBOX_RULE_APPLY_TO_ALL", DataType = ScheduleTaskParameterType.Integer, ParameterId = "RULE_ID", ParameterValue = ruleId.ToString(), },
                    new ScheduleTaskParameterInfo { TaskId = "SCHEDULE_TASK_EXCHANGE_ONLINE_MAILBOX_RULE_APPLY_TO_ALL", DataType = ScheduleTaskParameterType.Integer, ParameterId = "ITEM_ID", ParameterValue = itemId?.ToString(), },
                    new ScheduleTaskParameterInfo { TaskId = "SCHEDULE_TASK_EXCHANGE_ONLINE_MAILBOX_RULE_APPLY_TO_ALL", DataType = ScheduleTaskParameterType.Boolean, ParameterId = "IS_EXCHANGE_GLOBAL_RULE", ParameterValue = isExchangeGlobalRule.ToString(), },
                });
        }

        /// <summary>
        /// Mirrors the apply method for removal. It uses the same admin check, package choice and
        /// parameter set, but queues the task under the remove-from-all task id.
        /// </summary>
        public void ExchangeOnlineMailboxRuleRemoveFromAll(int ruleId, int? itemId, bool isExchangeGlobalRule)
        {
            if (!itemId.HasValue && _securityContext.Value.CheckAccount(DemandAccount.IsAdmin) < 0)
            {
                return;
            }

            int packageId = itemId.HasValue ? GetOrganization(itemId.Value).PackageId : 1;

            _organizationController.Value.AddScheduleTask(packageId, "SCHEDULE_TASK_EXCHANGE_ONLINE_MAILBOX_RULE_REMOVE_FROM_ALL", "Remove Mailbox Rule From All Mailboxes", "OneTime",
                new[]
                {
                    new ScheduleTaskParameterInfo { TaskId = "SCHEDULE_TASK_EXCHANGE_ONLINE_MAILBOX_RULE_REMOVE_FROM_ALL", DataType = ScheduleTaskParameterType.Integer, ParameterId = "RULE_ID", ParameterValue = ruleId.ToString(), },
                    new ScheduleTaskParameterInfo { TaskId = "SCHEDULE_TASK_EXCHANGE_ONLINE_MAILBOX_RULE_REMOVE_FROM_ALL", DataType = ScheduleTaskParameterType.Integer, ParameterId = "ITEM_ID", ParameterValue = itemId?.ToString(), },
                    new ScheduleTaskParameterInfo { TaskId = "SCHEDULE_TASK_EXCHANGE_ONLINE_MAILBOX_RULE_REMOVE_FROM_ALL", DataType = ScheduleTaskParameterType.Boolean, ParameterId = "IS_EXCHANGE_GLOBAL_RULE", ParameterValue = isExchangeGlobalRule.ToString(), },
                });
        }

        /// <summary>
        /// Enables a rule in the account's mailbox and returns the server's boolean result. Unlike
        /// the instance methods that return -1, a missing organization or blank account name is
        /// raised as NullReferenceException, which the catch logs and rethrows. Only the
        /// credentials, account name and rule identity reach the server; the organization id is not
        /// passed.
        /// </summary>
        public bool EnableMailboxRule(int accountId, string identity)
        {
            _taskManager.Value.StartTask("EXCHANGE_ONLINE", "ENABLE_MAILBOX_RULE");
            try
            {
                int itemId = _dataProvider.Value.GetItemIdByAccountId(accountId);

                Organization org = GetOrganization(itemId);
                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                string upn = _dataProvider.Value.GetAccountNameByAccountId(accountId);
                if (string.IsNullOrWhiteSpace(upn))
                {
                    throw new NullReferenceException("Account name not found");
                }

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                int serviceId = GetMosServiceId(org.PackageId);

                MicrosoftOnlineServices eos = GetExchangeOnlineServer(serviceId, itemId);
                return eos.EnableMailboxRule(credentials, upn, identity);
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Uses the same lookups and error handling as EnableMailboxRule, but calls the server's
        /// disable operation.
        /// </summary>
        public bool DisableMailboxRule(int accountId, string identity)
        {
            _taskManager.Value.StartTask("EXCHANGE_ONLINE", "DISABLE_MAILBOX_RULE");
            try
            {
                int itemId = _dataProvider.Value.GetItemIdByAccountId(accountId);

                Organization org = GetOrganization(itemId);
                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                string upn = _dataProvider.Value.GetAccountNameByAccountId(accountId);
                if (string.IsNullOrWhiteSpace(upn))
                {
                    throw new NullReferenceException("Account name not found");
                }

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                int serviceId = GetMosServiceId(org.PackageId);

                MicrosoftOnlineServices eos = GetExchangeOnlineServer(serviceId, itemId);
                return eos.DisableMailboxRule(credentials, upn, identity);
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Lists the tenant's transport rules from the server and syncs the local transport-rule
        /// records to that list before returning it. Identity is passed as null here, whereas
        /// GetTransportRule passes one. getOnlyBasicInfo defaults to true here and to false in
        /// GetTransportRule.
        /// </summary>
        public List<ExchangeOnlineTransportRule> GetTransportRules(int itemId, bool getOnlyBasicInfo = true)
        {
            _taskManager.Value.StartTask("EXCHANGE_ONLINE", "GET_TRANSPORT_RULES");
            try
            {
                // The organization comes from the organization controller rather than this class's
                // GetOrganization. A null result is raised as NullReferenceException.
                var org = _organizationController.Value.GetOrganization(itemId);

                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                int serviceId = GetMosServiceId(org.PackageId);
                MicrosoftOnlineServices eos = GetExchangeOnlineServer(serviceId, itemId);

                // Rules are sorted by ascending Priority. OrderBy is stable, so ties keep the
                // server's order. The stored records below are built from this sorted list.
                List<ExchangeOnlineTransportRule> rules = eos.GetTransportRules(credentials, null, getOnlyBasicInfo).OrderBy(o => o.Priority).ToList();

                // Each server rule becomes a record carrying the item id, the rule's Id as
                // IdentityGuid, its name, priority and enabled state, and IsO365 set to true.
                ExchangeCommonHelper.AssociateTransportRules(itemId,
                    rules.Select(x => new ExchangeTransportRuleDbModel
                    {
                        ItemID = itemId,
                        IdentityGuid = x.Id,
                        Name = x.Name,
                        Priority = x.Priority,
                        Enabled = x.Enabled,
                        IsO365 = true
                    }).ToList(),
                    true,
                    _taskManager,
                    _dataProvider);

                return rules;
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Fetches a single transport rule by identity, with full details by default, and refreshes
        /// its local record when found. FirstOrDefault yields null on an empty result, so a missing
        /// rule returns null without touching storage.
        /// </summary>
        public ExchangeOnlineTransportRule GetTransportRule(int itemId, string identity, bool getOnlyBasicInfo = false)
        {
            _taskManager.Value.StartTask("EXCHANGE_ONLINE", "GET_TRANSPORT_RULE");
            try
            {
                var org = _organizationController.Value.GetOrganization(itemId);

                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                int serviceId = GetMosServiceId(org.PackageId);
                MicrosoftOnlineServices eos = GetExchangeOnlineServer(serviceId, itemId);

                // If the server returns several rules, only the first is used.
                ExchangeOnlineTransportRule rule = eos.GetTransportRules(credentials, identity, getOnlyBasicInfo).FirstOrDefault();

                if (rule != null)
                {
                    // The stored record is refreshed with the server's current name, priority and
                    // enabled state.
                    ExchangeCommonHelper.UpdateAssociationTransportRule(new ExchangeTransportRuleDbModel
                    {
                        ItemID = itemId,
                        Name = rule.Name,
                        Priority = rule.Priority,
                        Enabled = rule.Enabled,
                        IdentityGuid = rule.Id,
                        IsO365 = true
                    }, _taskManager, _dataProvider);
                }

                return rule;
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Creates a transport rule on the server and returns the identifier string it reports. A
        /// local record is added only when that string is non-blank. A blank or null result is
        /// still returned to the caller, without an exception.
        /// </summary>
        public string CreateTransportRule(int itemId, ExchangeOnlineTransportRule rule)
        {
            _taskManager.Value.StartTask("EXCHANGE_ONLINE", "CREATE_TRANSPORT_RULE");
            try
            {
                var org = _organizationController.Value.GetOrganization(itemId);

                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                int serviceId = GetMosServiceId(org.PackageId);
                MicrosoftOnlineServices eos = GetExchangeOnlineServer(serviceId, itemId);

                string newRuleGuid = eos.CreateTransportRule(credentials, rule);

                if (!string.IsNullOrWhiteSpace(newRuleGuid))
                {
                    // The new identifier is passed alongside the record rather than set on it,
                    // whereas the Get methods fill IdentityGuid on the record itself.
                    ExchangeCommonHelper.AddAssociationTransportRule(newRuleGuid, new ExchangeTransportRuleDbModel
                    {
                        ItemID = itemId,
                        Name = rule.Name,
                        Priority = rule.Priority,
                        Enabled = rule.Enabled,
                        IsO365 = true
                    }, _taskManager, _dataProvider);
                }

                return newRuleGuid;
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }
    }
}
