/*
 * Scheduled job that associates one mailbox rule with every Exchange Online mailbox it should
 * reach. It reads the rule id, an optional item id and a global-rule flag, loads the rule, and
 * walks all Exchange organizations. A non-global rule is limited to its own organization, and a
 * supplied item id narrows the run further. Each mailbox is handled separately, so a failure is
 * logged and the loop continues. The schedule is deleted once the walk ends or fails.
 */
using System;
using System.Collections.Generic;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices;
using TalleRex.CoreEnterpriseServer;

namespace  TalleRex.EnterpriseServer
{
    public class ExchangeOnlineMailboxRuleApplyToAllTask : SchedulerTask
    {
            private readonly Lazy<IExchangeOnlineController> _exchangeOnlineController;
            private readonly Lazy<IExchangeServerController> _exchangeServerController;
            private readonly Lazy<ISchedulerController> _schedulerController;
            private readonly Lazy<ITaskManager> _taskManager;

            public ExchangeOnlineMailboxRuleApplyToAllTask(
                Lazy<IExchangeOnlineController> exchangeOnlineController,
                Lazy<IExchangeServerController> exchangeServerController,
                Lazy<ISchedulerController> schedulerController,
                Lazy<ITaskManager> taskManager)
            {
                _exchangeOnlineController = exchangeOnlineController;
                _exchangeServerController = exchangeServerController;
                _schedulerController = schedulerController;
                _taskManager = taskManager;
            }

            public override void DoWork()
            {

                // These parameter reads are outside the try. A missing or unparsable RULE_ID or
                // IS_EXCHANGE_GLOBAL_RULE throws before the finally block and leaves the schedule
                // in place.
                var mailboxRuleId = int.Parse(_taskManager.Value.TopTask.GetParamValue("RULE_ID").ToString());
                var itemId = _taskManager.Value.TopTask.GetParamValue("ITEM_ID");
                var isExchangeGlobalRule = bool.Parse(_taskManager.Value.TopTask.GetParamValue("IS_EXCHANGE_GLOBAL_RULE").ToString());

                // The same one-element list is passed for every mailbox, because only the rule id
                // and the flag go into it.
                var exchangeOnlineAssciateMailboxRuleModels = new List<ExchangeOnlineAssociateMailboxRuleModel>()
                {
                    new ExchangeOnlineAssociateMailboxRuleModel()
                    {
                        MailboxRuleId = mailboxRuleId,
                        IsExchangeGlobalRule = isExchangeGlobalRule
                    }
                };

                _taskManager.Value.Write(string.Format("Rule ID to update: {0}; Item ID to update: {1}", mailboxRuleId, itemId));

                try
                {
                    var rule = _exchangeOnlineController.Value.GetExchangeOnlineMailboxRule(mailboxRuleId, isExchangeGlobalRule);
                    foreach (var org in _exchangeServerController.Value.GetAllExchangeOrganizations())
                    {
                        // A non-global rule applies only to the organization whose ItemId equals
                        // the rule's. For example, a rule with ItemId 42 skips every organization
                        // except ItemId 42.
                        if(!rule.IsGlobal)
                        {
                            if (org.ItemId != rule.ItemId.Value)
                            {
                                continue;
                            }
                        }

                        // A null, DBNull or blank ITEM_ID selects every organization that passed
                        // the filter above. Otherwise only a matching ItemId is kept, for example
                        // "17" keeps ItemId 17.
                        if (itemId == null || itemId == DBNull.Value || string.IsNullOrEmpty(itemId.ToString().Trim()) || int.Parse(itemId.ToString()) == org.ItemId)
                        {
                            foreach (var exchangeOnlineMailboxTableItem in _exchangeOnlineController.Value.GetExchangeOnlineMailboxes(org.ItemId, string.Empty, string.Empty, string.Empty, string.Empty, 0, int.MaxValue, true, false, false).Items)
                            {
                                _taskManager.Value.Write(string.Format("Account ID to update: {0}", exchangeOnlineMailboxTableItem.AccountId));
                                try
                                {
                                    // Each association has its own try, so an error on one account
                                    // is logged and the loop moves on to the next account.
                                    _exchangeOnlineController.Value.AssociateExchangeOnlineMailboxRules(exchangeOnlineMailboxTableItem.AccountId, exchangeOnlineAssciateMailboxRuleModels, true);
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
                    // Runs even when loading the rule or listing organizations throws, so the
                    // schedule is removed and the exception still propagates.
                    _schedulerController.Value.DeleteSchedule(_taskManager.Value.TopTask.ScheduleId);
                }
          
            }
        }
    }
