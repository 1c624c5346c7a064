/*
 * Applies one Exchange mailbox rule to every mailbox in the organizations it covers, as a
 * scheduled job that runs once. DoWork reads RULE_ID and an optional ITEM_ID from the top task,
 * loads the rule and all Exchange organizations, and keeps only the organizations that both the
 * rule and ITEM_ID allow. Each organization it keeps goes down the Exchange server path or the
 * Exchange Online path, depending on its O365 settings, and each mailbox is then associated with
 * the rule one at a time. Errors are logged per organization and per mailbox, so one failure does
 * not stop the rest, and the schedule is deleted at the end.
 */
using System;
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Extensions;
using TalleRex.CoreEnterpriseServer;

namespace TalleRex.EnterpriseServer
{
    public class MailboxRuleApplyToAllTask : SchedulerTask
    {
        private readonly Lazy<IExchangeServerController> _exchangeServerController;
        private readonly Lazy<IOrganizationController> _organizationController;
        private readonly Lazy<IExchangeOnlineController> _exchangeOnlineController;
        private readonly Lazy<ISchedulerController> _schedulerController;
        private readonly Lazy<ITaskManager> _taskManager;

        public MailboxRuleApplyToAllTask(
            Lazy<IExchangeServerController> exchangeServerController,
            Lazy<IOrganizationController> organizationController,
            Lazy<IExchangeOnlineController> exchangeOnlineController,
            Lazy<ISchedulerController> schedulerController,
            Lazy<ITaskManager> taskManager)
        {
            _taskManager = taskManager;
            _exchangeServerController = exchangeServerController;
            _organizationController = organizationController;
            _exchangeOnlineController = exchangeOnlineController;
            _schedulerController = schedulerController;
        }

        public override void DoWork()
        {
            // RULE_ID must be present and must parse as an int. This parse runs before the try
            // block, so a failure here leaves DoWork without reaching the schedule deletion.
            var ruleId = int.Parse(_taskManager.Value.TopTask.GetParamValue("RULE_ID").ToString());
            var itemId = _taskManager.Value.TopTask.GetParamValue("ITEM_ID");
            _taskManager.Value.Write(string.Format("Rule ID to update: {0}; Item ID to update: {1}", ruleId, itemId));


            try
            {
                // Built once, with the rule id and the global flag set, and reused unchanged for
                // every Exchange Online mailbox below.
                var exchangeOnlineAssociateMailboxRuleModels = new List<Core.Common.Providers.Base.ExchangeOnlineServices.ExchangeOnlineAssociateMailboxRuleModel>()
                {
                    new Core.Common.Providers.Base.ExchangeOnlineServices.ExchangeOnlineAssociateMailboxRuleModel()
                    {
                        MailboxRuleId = ruleId,
                        IsExchangeGlobalRule = true
                    }
                };

                var rule = _exchangeServerController.Value.GetExchangeMailboxRule(ruleId);

                var organizations = _exchangeServerController.Value.GetAllExchangeOrganizations();

                foreach (var organization in organizations)
                {
                    // A non-global rule belongs to one organization, so only the organization
                    // whose ItemId equals the rule's ItemId is processed. A global rule passes
                    // every organization on to the ITEM_ID check.
                    if (!rule.IsGlobal && organization.ItemId != rule.ItemId.Value)
                        continue;

                    // ITEM_ID narrows the run only when it holds non-blank text. Null, DBNull or
                    // whitespace leave all organizations in, while "42", for example, skips every
                    // organization whose ItemId is not 42.
                    if (itemId != null && itemId != DBNull.Value && (
                            (itemId.ToString().Trim() != "") && int.Parse(itemId.ToString()) != organization.ItemId))
                        continue;

                    // An organization takes the Exchange Online path only when its O365 settings
                    // exist and carry a TenantId. If reading the settings throws, the error is
                    // logged and the flag stays false, so the Exchange server path is used.
                    bool isOIO3Enabled = false;

                    try
                    {
                        var organizationO365Settings = 
                            _organizationController.Value.GetOrganizationO365Settings(organization.ItemId);
                        if (organizationO365Settings != null && organizationO365Settings.TenantId.HasValue)
                            isOIO3Enabled = true;
                    }
                    catch (Exception ex)
                    {
                        _taskManager.Value.WriteError(ex);
                    }

                    try
                    {
                        if (!isOIO3Enabled)
                        {
                            var accounts = _exchangeServerController.Value.GetExchangeMailboxes(organization.ItemId);

                            foreach (var account in accounts)
                            {
                                _taskManager.Value.Write(string.Format("Account ID to update: {0}", account.AccountId));
                                // The per-mailbox try keeps one failed association from stopping
                                // the remaining mailboxes.
                                try
                                {
                                    _exchangeServerController.Value.AssociateExchangeMailboxRules(account.AccountId, ruleId, true);
                                }
                                catch (Exception ex)
                                {
                                    _taskManager.Value.WriteError(ex);
                                }
                            }
                        }
                        else
                        {
                            // Online mailboxes come from the Exchange Online controller rather
                            // than the Exchange server controller, and only the Items collection
                            // of the result is iterated.
                            var accounts = _exchangeOnlineController.Value
                                .GetExchangeOnlineMailboxes(organization.ItemId, string.Empty,string.Empty, string.Empty, string.Empty, 0, Int32.MaxValue, true).Items;

                            foreach (var account in accounts)
                            {
                                _taskManager.Value.Write(string.Format("Account ID to update: {0}", account.AccountId));
                                try
                                {
                                    _exchangeOnlineController.Value.AssociateExchangeOnlineMailboxRules(account.AccountId, exchangeOnlineAssociateMailboxRuleModels, true);
                                }
                                catch (Exception ex)
                                {
                                    _taskManager.Value.WriteError(ex);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        _taskManager.Value.WriteError(ex);
                    }
                }

            }
            finally
            {
                // Runs whether or not the loop finished, so the schedule that started this task is
                // removed after a single run. Exceptions from loading the rule or the
                // organizations are not caught and still propagate after the deletion.
                _schedulerController.Value.DeleteSchedule(_taskManager.Value.TopTask.ScheduleId);
            }
            
        }
    }
}
