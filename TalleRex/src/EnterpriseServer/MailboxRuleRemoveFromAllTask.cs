/*
 * Removes one Exchange mailbox rule from every mailbox in the organizations it covers, as a
 * scheduled job that runs once. It selects organizations from RULE_ID, an optional ITEM_ID and the
 * rule's own scope, then sends each one down the Exchange server path or the Exchange Online path
 * according to its O365 settings. For each mailbox, the data provider is asked for the identity
 * under which the rule is attached, and only mailboxes with a non-empty identity are dissociated.
 * Errors are logged per organization and per mailbox, and the schedule is deleted when the loop
 * ends.
 */
using System;
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Extensions;
using TalleRex.CoreEnterpriseServer;

namespace TalleRex.EnterpriseServer
{
    public class MailboxRuleRemoveFromAllTask : SchedulerTask
    {
        private readonly Lazy<IExchangeServerController> _exchangeServerController;
        private readonly Lazy<IOrganizationController> _organizationController;
        private readonly Lazy<IExchangeOnlineController> _exchangeOnlineController;
        private readonly Lazy<ISchedulerController> _schedulerController;
        private readonly Lazy<ITaskManager> _taskManager;
        /// <summary>
        /// Used to look up, for each mailbox, the identity string that links it to the rule; both
        /// removal paths depend on it.
        /// </summary>
        private readonly Lazy<IDataProvider> _dataProvider;

        public MailboxRuleRemoveFromAllTask(
            Lazy<IExchangeServerController> exchangeServerController,
            Lazy<IOrganizationController> organizationController,
            Lazy<IExchangeOnlineController> exchangeOnlineController,
            Lazy<ISchedulerController> schedulerController,
            Lazy<ITaskManager> taskManager,
            Lazy<IDataProvider> dataProvider)
        {
            _taskManager = taskManager;
            _exchangeServerController = exchangeServerController;
            _organizationController = organizationController;
            _exchangeOnlineController = exchangeOnlineController;
            _schedulerController = schedulerController;
            _dataProvider = dataProvider;
        }

        public override void DoWork()
        {
            // RULE_ID is parsed before the try block, so a missing or non-numeric value propagates
            // without reaching the schedule deletion in finally.
            var ruleId = int.Parse(_taskManager.Value.TopTask.GetParamValue("RULE_ID").ToString());
            var itemId = _taskManager.Value.TopTask.GetParamValue("ITEM_ID");

            _taskManager.Value.Write(string.Format("Rule ID to update: {0}; Item ID to update: {1}", ruleId, itemId));


            try
            {
                var rule = _exchangeServerController.Value.GetExchangeMailboxRule(ruleId);

                var organizations = _exchangeServerController.Value.GetAllExchangeOrganizations();

                foreach (var organization in organizations)
                {
                    // A non-global rule limits the run to its own organization, while a global
                    // rule passes every organization on to the ITEM_ID check.
                    if (!rule.IsGlobal && organization.ItemId != rule.ItemId.Value)
                        continue;

                    // Non-blank ITEM_ID text is parsed as an int and must equal the organization's
                    // ItemId. With ITEM_ID "7", an organization with ItemId 12 is skipped, while
                    // null, DBNull or whitespace skip nothing.
                    if (itemId != null && itemId != DBNull.Value && (
                            (itemId.ToString().Trim() != "") && int.Parse(itemId.ToString()) != organization.ItemId))
                        continue;

                    // Stays false unless the O365 settings exist and have a TenantId. A failed
                    // read of the settings is logged, and the Exchange server path is used.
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
                                try
                                {
                                    // The identity is looked up per account and rule. A null or
                                    // empty result means the mailbox has nothing to dissociate, so
                                    // it is passed over without an error.
                                    var identity = _dataProvider.Value.GetExchangeMailboxIdentityByRuleId(account.AccountId, ruleId);

                                    if (!string.IsNullOrEmpty(identity))
                                    {
                                        // The Exchange server call takes an array of identities,
                                        // and here the array holds only the single identity found
                                        // above.
                                        _exchangeServerController.Value.DissociateExchangeMailboxRules(account.AccountId, new[] {identity});
                                    }
                                }
                                catch (Exception ex)
                                {
                                    _taskManager.Value.WriteError(ex);
                                }
                            }
                        }
                        else
                        {
                            var accounts = _exchangeOnlineController.Value
                                .GetExchangeOnlineMailboxes(organization.ItemId, string.Empty, string.Empty, string.Empty, string.Empty, 0, Int32.MaxValue, true).Items;

                            foreach (var account in accounts)
                            {
                                _taskManager.Value.Write(string.Format("Account ID to update: {0}", account.AccountId));
                                try
                                {
                                    // Uses the same identity lookup as the Exchange server path,
                                    // so both paths skip mailboxes for which the data provider has
                                    // no link.
                                    var identity = _dataProvider.Value.GetExchangeMailboxIdentityByRuleId(account.AccountId, ruleId);

                                    if (!string.IsNullOrEmpty(identity))
                                    {
                                        // A new one-element list is built for each mailbox because
                                        // the model carries that mailbox's own rule identity; the
                                        // apply task, by contrast, shares one model across all
                                        // mailboxes.
                                        var dissociateExchangeOnlineMailboxRuleModels =
                                            new List<TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.ExchangeOnlineDissociateMailboxRuleModel>()
                                            {
                                                new TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.ExchangeOnlineDissociateMailboxRuleModel()
                                                {
                                                    RuleIdentity = identity,
                                                    IsExchangeGlobalRule = true,
                                                }
                                            };

                                        _exchangeOnlineController.Value.DissociateExchangeOnlineMailboxRules(account.AccountId, dissociateExchangeOnlineMailboxRuleModels);
                                    }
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
                // Deletes the schedule whatever happened in the loop, so the removal runs only
                // once. Errors from loading the rule or the organization list still propagate
                // after this line.
                _schedulerController.Value.DeleteSchedule(_taskManager.Value.TopTask.ScheduleId);
            }
        }
    }
}
