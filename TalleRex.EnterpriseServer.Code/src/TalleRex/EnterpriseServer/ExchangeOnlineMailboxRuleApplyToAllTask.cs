/*
 * Applies one Exchange Online mailbox rule to every mailbox of the organizations it covers, then
 * removes the task's schedule so the task runs only once. DoWork reads RULE_ID, the optional
 * ITEM_ID and IS_EXCHANGE_GLOBAL_RULE, loads the rule and walks all Exchange organizations,
 * skipping those that the rule or ITEM_ID excludes. For each remaining organization it fetches all
 * mailboxes and associates the rule with each one. Errors are caught per mailbox and per
 * organization, so one failure does not stop the rest.
 */
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.HostedSolution;
using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer
{
    /// <summary>
    /// Exchange Online Mailbox Rule Apply to All Scheduler task
    /// </summary>
    public class ExchangeOnlineMailboxRuleApplyToAllTask : SchedulerTask
    {
        /// <summary>
        /// Do work
        /// </summary>
        public override void DoWork()
        {
            // These parses run before the try. A missing or malformed RULE_ID or
            // IS_EXCHANGE_GLOBAL_RULE therefore throws without the schedule being deleted.
            int ruleId = int.Parse(TaskManager.TopTask.GetParamValue("RULE_ID").ToString());
            object itemId = TaskManager.TopTask.GetParamValue("ITEM_ID");
            bool isExchangeGlobalRule = bool.Parse(TaskManager.TopTask.GetParamValue("IS_EXCHANGE_GLOBAL_RULE").ToString());

            // This one-entry association list is built once and passed for every mailbox.
            List<ExchangeOnlineAssociateMailboxRuleModel> ruleObjectForAssociate = new List<ExchangeOnlineAssociateMailboxRuleModel>
            {
                new ExchangeOnlineAssociateMailboxRuleModel()
                {
                    MailboxRuleId = ruleId,
                    IsExchangeGlobalRule = isExchangeGlobalRule
                }
            };            

            TaskManager.Write(string.Format("Rule ID to update: {0}; Item ID to update: {1}", ruleId, itemId));

            try
            {
                ExchangeOnlineMailboxRule rule = ExchangeOnlineController.GetExchangeOnlineMailboxRule(ruleId, isExchangeGlobalRule);
                List<ExchangeOrganizationExt> exchangeOrganizations = ExchangeServerController.GetAllExchangeOrganizations();

                foreach (ExchangeOrganizationExt exchangeOrganization in exchangeOrganizations)
                {
                    try
                    {
                        // A non-global rule applies only to the organization named by its own
                        // ItemId.
                        if (!rule.IsGlobal)
                        {
                            if (exchangeOrganization.ItemId != rule.ItemId.Value)
                            {
                                continue;
                            }
                        }

                        // ITEM_ID narrows the run to one organization; null, DBNull or a blank
                        // value means every organization the rule covers. Example: ITEM_ID "42"
                        // skips each organization whose ItemId is not 42.
                        if (itemId != null && itemId != DBNull.Value && !string.IsNullOrEmpty(itemId.ToString().Trim()) && int.Parse(itemId.ToString()) != exchangeOrganization.ItemId)
                        {
                            continue;
                        }

                        // A start of 0 and a page size of int.MaxValue ask for every mailbox in a
                        // single page.
                        List<ExchangeOnlineMailboxTableItem> mailboxes = ExchangeOnlineController.GetExchangeOnlineMailboxes(exchangeOrganization.ItemId, string.Empty, string.Empty, 
                            string.Empty, string.Empty, 0, int.MaxValue, true, false, false).Items;

                        foreach (ExchangeOnlineMailboxTableItem mailbox in mailboxes)
                        {
                            TaskManager.Write(string.Format("Account ID to update: {0}", mailbox.AccountId));

                            try
                            {
                                ExchangeOnlineController.AssociateExchangeOnlineMailboxRules(mailbox.AccountId, ruleObjectForAssociate, true);
                            }
                            catch (Exception ex)
                            {
                                TaskManager.WriteError(ex);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        TaskManager.WriteError(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached when the rule or the organization list cannot be loaded. The return
                // still runs the finally block.
                TaskManager.WriteError(ex);

                return;
            }
            finally
            {
                // Runs on success, on error and after the return, so every exit path inside the
                // try removes the schedule.
                SchedulerController.DeleteSchedule(TaskManager.TopTask.ScheduleId);
            }
        }
    }
}
