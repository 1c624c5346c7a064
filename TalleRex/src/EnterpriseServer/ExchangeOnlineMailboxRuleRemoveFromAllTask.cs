/*
 * Scheduled job that removes one mailbox rule from every Exchange Online mailbox it was applied
 * to. It reads the rule id, an optional item id and a global-rule flag, loads the rule, and walks
 * all Exchange organizations using the same filters as the apply task. For each mailbox, the data
 * provider is asked for the identity under which the rule is attached. The rule is dissociated
 * only when an identity is returned. Per-mailbox failures are logged and skipped, and the finally
 * block deletes the schedule.
 */
using System;
using System.Collections.Generic;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices;
using TalleRex.CoreEnterpriseServer;

namespace  TalleRex.EnterpriseServer
{
    public class ExchangeOnlineMailboxRuleRemoveFromAllTask : SchedulerTask
        {
            private readonly Lazy<IExchangeOnlineController> _exchangeOnlineController;
            private readonly Lazy<IExchangeServerController> _exchangeServerController;
            private readonly Lazy<ISchedulerController> _schedulerController;
            private readonly Lazy<ITaskManager> _taskManager;
            private readonly Lazy<IDataProvider> _dataProvider;

            public ExchangeOnlineMailboxRuleRemoveFromAllTask(
                Lazy<IExchangeOnlineController> exchangeOnlineController,
                Lazy<IExchangeServerController> exchangeServerController,
                Lazy<ISchedulerController> schedulerController,
                Lazy<ITaskManager> taskManager,
                Lazy<IDataProvider> dataProvider)
            {
                _taskManager = taskManager;
                _exchangeOnlineController = exchangeOnlineController;
                _exchangeServerController = exchangeServerController;
                _schedulerController = schedulerController;
                _dataProvider = dataProvider;
            }

            public override void DoWork()
            {

                // Parsed before the try. bool.Parse accepts only "True" or "False" in any case,
                // and any failure here throws without deleting the schedule.
                var mailboxRuleId = int.Parse(_taskManager.Value.TopTask.GetParamValue("RULE_ID").ToString());
                var itemId = _taskManager.Value.TopTask.GetParamValue("ITEM_ID");
                var isExchangeGlobalRule = bool.Parse(_taskManager.Value.TopTask.GetParamValue("IS_EXCHANGE_GLOBAL_RULE").ToString());

                _taskManager.Value.Write(string.Format("Rule ID to update: {0}; Item ID to update: {1}", mailboxRuleId, itemId));
                try
                {
                    var rule = _exchangeOnlineController.Value.GetExchangeOnlineMailboxRule(mailboxRuleId, isExchangeGlobalRule);
                    foreach (var org in _exchangeServerController.Value.GetAllExchangeOrganizations())
                    {
                        // When the rule is not global, rule.ItemId must have a value, or .Value
                        // throws and ends the walk through the finally block.
                        if (!rule.IsGlobal)
                        {
                            if (org.ItemId != rule.ItemId.Value)
                            {
                                continue;
                            }
                        }

                        // A null, DBNull or blank ITEM_ID keeps every remaining organization. A
                        // non-numeric value throws FormatException out of the loop, because no
                        // catch surrounds this check.
                        if (itemId == null || itemId == DBNull.Value || string.IsNullOrEmpty(itemId.ToString().Trim()) || int.Parse(itemId.ToString()) == org.ItemId)
                        {
                            foreach (var exchangeOnlineMailboxTableItem in _exchangeOnlineController.Value.GetExchangeOnlineMailboxes(org.ItemId, string.Empty, string.Empty, string.Empty, string.Empty, 0, int.MaxValue, true, false, false).Items)
                            {
                                _taskManager.Value.Write(string.Format("Account ID to update: {0}", exchangeOnlineMailboxTableItem.AccountId));
                                try
                                {
                                    string ruleIdentity;
                                    // The flag decides which data-provider lookup returns this
                                    // mailbox's identity for the rule.
                                    if (isExchangeGlobalRule)
                                    {
                                        ruleIdentity = _dataProvider.Value.GetExchangeMailboxIdentityByRuleId(exchangeOnlineMailboxTableItem.AccountId, mailboxRuleId);
                                    }
                                    else
                                    {
                                        ruleIdentity = _dataProvider.Value.GetExchangeOnlineMailboxIdentityByRuleId(exchangeOnlineMailboxTableItem.AccountId, mailboxRuleId);
                                    }

                                    // A null or empty identity is treated as nothing to remove, so
                                    // no dissociate call is made for that mailbox.
                                    if (!string.IsNullOrEmpty(ruleIdentity))
                                    {
                                        // Dissociation is keyed by the per-mailbox identity rather
                                        // than the rule id, so a new one-element list is built for
                                        // each mailbox.
                                        var exchangeOnlineDissociateMailboxRuleModels = new List<ExchangeOnlineDissociateMailboxRuleModel>()
                                        {
                                            new ExchangeOnlineDissociateMailboxRuleModel()
                                            {
                                                RuleIdentity = ruleIdentity,
                                                IsExchangeGlobalRule = isExchangeGlobalRule
                                            }
                                        };

                                        _exchangeOnlineController.Value.DissociateExchangeOnlineMailboxRules(exchangeOnlineMailboxTableItem.AccountId, exchangeOnlineDissociateMailboxRuleModels);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    _taskManager.Value.WriteError(ex);
                                }
                            }
                        }
                    }
                }
                finally
                {
                    // Runs whether the walk finished or an exception escaped it, so the schedule
                    // is removed in both cases.
                    _schedulerController.Value.DeleteSchedule(_taskManager.Value.TopTask.ScheduleId);
                }

            }
        }
    }
