using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.HostedSolution;
using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer
{
    /// <summary>
    /// Exchange Online Mailbox Rule Remove from All Scheduler task
    /// </summary>
    public class ExchangeOnlineMailboxRuleRemoveFromAllTask : SchedulerTask
    {
        /// <summary>
        /// Do work
        /// </summary>
        public override void DoWork()
        {
            // Parsed outside the try, so a bad RULE_ID or flag leaves the schedule in place.
            int ruleId = int.Parse(TaskManager.TopTask.GetParamValue("RULE_ID").ToString());
            object itemId = TaskManager.TopTask.GetParamValue("ITEM_ID");
            bool isExchangeGlobalRule = bool.Parse(TaskManager.TopTask.GetParamValue("IS_EXCHANGE_GLOBAL_RULE").ToString());

            TaskManager.Write(string.Format("Rule ID to update: {0}; Item ID to update: {1}", ruleId, itemId));

            try
            {
                ExchangeOnlineMailboxRule rule = ExchangeOnlineController.GetExchangeOnlineMailboxRule(ruleId, isExchangeGlobalRule);
                List<ExchangeOrganizationExt> exchangeOrganizations = ExchangeServerController.GetAllExchangeOrganizations();

                foreach (ExchangeOrganizationExt exchangeOrganization in exchangeOrganizations)
                {
                    try
                    {
                        // A non-global rule is removed only within its own organization. A null
                        // ItemId throws and is logged per organization.
                        if (!rule.IsGlobal)
                        {
                            if (exchangeOrganization.ItemId != rule.ItemId.Value)
                            {
                                continue;
                            }
                        }

                        // ITEM_ID optionally limits the run to one organization. Null, DBNull or
                        // blank means all.
                        if (itemId != null && itemId != DBNull.Value && !string.IsNullOrEmpty(itemId.ToString().Trim()) && int.Parse(itemId.ToString()) != exchangeOrganization.ItemId)
                        {
                            continue;
                        }

                        // Paging from 0 to int.MaxValue returns every mailbox in a single page.
                        List<ExchangeOnlineMailboxTableItem> mailboxes = ExchangeOnlineController.GetExchangeOnlineMailboxes(exchangeOrganization.ItemId, string.Empty, string.Empty,
                            string.Empty, string.Empty, 0, int.MaxValue, true, false, false).Items;

                        foreach (ExchangeOnlineMailboxTableItem mailbox in mailboxes)
                        {
                            TaskManager.Write(string.Format("Account ID to update: {0}", mailbox.AccountId));

                            try
                            {
                                // The mailbox-specific identity of the rule is needed to
                                // dissociate it, and global and online rules store it through
                                // different lookups.
                                string ruleIdentity;

                                if (isExchangeGlobalRule)
                                {
                                    ruleIdentity = DataProvider.GetExchangeMailboxIdentityByRuleId(mailbox.AccountId, ruleId);
                                }
                                else
                                {
                                    ruleIdentity = DataProvider.GetExchangeOnlineMailboxIdentityByRuleId(mailbox.AccountId, ruleId);
                                }

                                // No identity means the rule is not attached to this mailbox, so
                                // the mailbox is skipped without error.
                                if (!string.IsNullOrEmpty(ruleIdentity))
                                {
                                    List<ExchangeOnlineDissociateMailboxRuleModel> ruleForDissociate = new List<ExchangeOnlineDissociateMailboxRuleModel>
                                    {
                                        new ExchangeOnlineDissociateMailboxRuleModel()
                                        {
                                            RuleIdentity = ruleIdentity,
                                            IsExchangeGlobalRule = isExchangeGlobalRule
                                        }
                                    };

                                    ExchangeOnlineController.DissociateExchangeOnlineMailboxRules(mailbox.AccountId, ruleForDissociate);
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
                        TaskManager.WriteError(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);

                // The finally block still deletes the schedule after this return.
                return;
            }
            finally
            {
                SchedulerController.DeleteSchedule(TaskManager.TopTask.ScheduleId);
            }
        }
    }
}
