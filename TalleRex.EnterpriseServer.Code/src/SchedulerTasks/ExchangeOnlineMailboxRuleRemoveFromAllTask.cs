/*
 * Runs as a one-shot scheduled job that detaches one mailbox rule from every mailbox where it is
 * attached, then deletes its own schedule. The rule ID, an optional organization ID and the
 * global-rule flag come from the top task's parameters. The rule is loaded, and every Exchange
 * organization is checked against the rule's scope and the optional ID. In each matching
 * organization, all mailboxes are listed and the rule's per-mailbox identity is looked up and
 * dissociated. Errors are logged and the loop continues, per mailbox and per organization, so one
 * failure does not stop the rest.
 */
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.HostedSolution;
using System;
using System.Collections.Generic;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.ExchangeOnline;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    /// <summary>
    /// Exchange Online Mailbox Rule Remove from All Scheduler task
    /// </summary>
    public class ExchangeOnlineMailboxRuleRemoveFromAllTask : SchedulerTask
    {
        /// <summary>
        /// The controllers are reached through Value only inside DoWorkAsync, not in the
        /// constructor.
        /// </summary>
        private readonly Defer<IExchangeOnlineController> _exchangeOnlineController;
        private readonly Defer<IExchangeServerController> _exchangeServerController;
        private readonly Defer<ISchedulerController> _schedulerController;
        private readonly ITaskManager _taskManager;
        private readonly IDataProvider _dataProvider;

        public ExchangeOnlineMailboxRuleRemoveFromAllTask(Defer<IExchangeOnlineController> exchangeOnlineController,
            Defer<IExchangeServerController> exchangeServerController,
            Defer<ISchedulerController> schedulerController,
            ITaskManager taskManager, IDataProvider dataProvider)
        {
            _exchangeOnlineController = exchangeOnlineController;
            _exchangeServerController = exchangeServerController;
            _schedulerController = schedulerController;
            _taskManager = taskManager;
            _dataProvider = dataProvider;
        }

        /// <summary>
        /// Do work
        /// </summary>
        public override async Task DoWorkAsync()
        {
            // This is the method's only await, so the rest of the body runs synchronously on the
            // caller's thread.
            await Task.CompletedTask;
            // Parsed outside the try, so a bad RULE_ID or flag leaves the schedule in place.
            int ruleId = int.Parse(_taskManager.TopTask.GetParamValue("RULE_ID").ToString());
            // Kept as an object rather than parsed here, because null, DBNull and blank are all
            // valid and mean that no organization filter applies.
            object itemId = _taskManager.TopTask.GetParamValue("ITEM_ID");
            // The flag is used twice: it is passed to the rule lookup, and it selects which
            // identity lookup is used for each mailbox.
            bool isExchangeGlobalRule = bool.Parse(_taskManager.TopTask.GetParamValue("IS_EXCHANGE_GLOBAL_RULE").ToString());

            _taskManager.Write(string.Format("Rule ID to update: {0}; Item ID to update: {1}", ruleId, itemId));

            try
            {
                // If this lookup or the organization list throws, the outer catch logs the error
                // once and no mailbox is touched.
                ExchangeOnlineMailboxRule rule = _exchangeOnlineController.Value.GetExchangeOnlineMailboxRule(null, ruleId, isExchangeGlobalRule);
                List<ExchangeOrganizationExt> exchangeOrganizations = _exchangeServerController.Value.GetAllExchangeOrganizations();

                foreach (ExchangeOrganizationExt exchangeOrganization in exchangeOrganizations)
                {
                    try
                    {
                        // A non-global rule is removed only within its own organization. A null
                        // ItemId throws and is logged per organization.
                        if (!rule.IsGlobal)
                        {
                            // Example: a non-global rule with ItemId 7 and organizations 5, 7 and
                            // 9 gives work only in organization 7. A global rule skips this check,
                            // so all three are processed.
                            if (exchangeOrganization.ItemId != rule.ItemId.Value)
                            {
                                continue;
                            }
                        }

                        // ITEM_ID optionally limits the run to one organization. Null, DBNull or
                        // blank means all.
                        if (itemId != null && itemId != DBNull.Value && !string.IsNullOrEmpty(itemId.ToString().Trim()) && int.Parse(itemId.ToString()) != exchangeOrganization.ItemId)
                        {
                            // Example: an ITEM_ID of "12" skips every organization except 12. A
                            // value that is not numeric makes int.Parse throw inside the
                            // organization's try, so each organization logs an error and none is
                            // processed.
                            continue;
                        }

                        // Paging from 0 to int.MaxValue returns every mailbox in a single page.
                        List<ExchangeOnlineMailboxTableItem> mailboxes = _exchangeOnlineController.Value.GetExchangeOnlineMailboxes(exchangeOrganization.ItemId, string.Empty, string.Empty,
                            string.Empty, string.Empty, 0, int.MaxValue, true, false, false).Items;

                        // Each mailbox is logged before its lookup, so an error written below
                        // follows the account it belongs to.
                        foreach (ExchangeOnlineMailboxTableItem mailbox in mailboxes)
                        {
                            _taskManager.Write(string.Format("Account ID to update: {0}", mailbox.AccountId));

                            try
                            {
                                // The mailbox-specific identity of the rule is needed to
                                // dissociate it, and global and online rules store it through
                                // different lookups.
                                string ruleIdentity;

                                // Both branches take the same account ID and rule ID. Only the
                                // data-provider lookup differs.
                                if (isExchangeGlobalRule)
                                {
                                    ruleIdentity = _dataProvider.GetExchangeMailboxIdentityByRuleId(mailbox.AccountId, ruleId);
                                }
                                else
                                {
                                    ruleIdentity = _dataProvider.GetExchangeOnlineMailboxIdentityByRuleId(mailbox.AccountId, ruleId);
                                }

                                // No identity means the rule is not attached to this mailbox, so
                                // the mailbox is skipped without error.
                                if (!string.IsNullOrEmpty(ruleIdentity))
                                {
                                    // A one-element list is built, and only its RuleIdentity
                                    // values reach the controller, as an array of one string.
                                    List<ExchangeOnlineDissociateMailboxRuleModel> ruleForDissociate = new List<ExchangeOnlineDissociateMailboxRuleModel>
                                    {
                                        new ExchangeOnlineDissociateMailboxRuleModel()
                                        {
                                            RuleIdentity = ruleIdentity,
                                            IsExchangeGlobalRule = isExchangeGlobalRule
                                        }
                                    };

                                    // Dissociation is done one mailbox at a time, and each call
                                    // uses that mailbox's own AccountId.
                                    _exchangeOnlineController.Value.DissociateExchangeOnlineMailboxRules(mailbox.AccountId, ruleForDissociate.Select(r => r.RuleIdentity).ToArray());
                                }
                            }
                            catch (Exception ex)
                            {
                                // Catching here keeps the loop going, so a failure on one mailbox
                                // still lets the next mailbox in the organization be processed.
                                _taskManager.WriteError(ex);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Catches failures from the filters or the mailbox listing, so the next
                        // organization is still tried.
                        _taskManager.WriteError(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);

                // The finally block still deletes the schedule after this return.
                return;
            }
            finally
            {
                // Runs whether the work succeeds, fails or returns early. Once the parameters have
                // been parsed, the schedule is always removed after this single run.
                _schedulerController.Value.DeleteSchedule(_taskManager.TopTask.ScheduleId);
            }
        }
    }
}
