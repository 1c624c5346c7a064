/*
 * Applies one Exchange Online mailbox rule to the mailboxes of matching organizations, running
 * inside a task manager scope started with StartTask. It reads RULE_ID, ITEM_ID and
 * IS_EXCHANGE_GLOBAL_RULE, loads the rule, and walks every Exchange organization. A non-global
 * rule is limited to its own organization, and an optional ITEM_ID limits the run to a single
 * organization. For each mailbox that resolves to an account, the existing association is removed
 * through the base class and the rule is then associated again. Errors for one mailbox are logged
 * and the loop moves on; the schedule is deleted in the finally block.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.ExchangeOnline;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    public class ExchangeOnlineMailboxRuleApplyToAllTask : ExchangeOnlineMailboxRuleTaskBase
    {
        private readonly Defer<IExchangeOnlineController> _exchangeOnlineController;
        private readonly Defer<IExchangeServerController> _exchangeServerController;
        private readonly Defer<ISchedulerController> _schedulerController;
        private readonly ITaskManager _taskManager;
        private readonly Defer<IOrganizationController> _organizationController;

        public ExchangeOnlineMailboxRuleApplyToAllTask(Defer<IExchangeOnlineController> exchangeOnlineController,
            Defer<IExchangeServerController> exchangeServerController,
            Defer<IOrganizationController> organizationController,
            Defer<ISchedulerController> schedulerController,
            ITaskManager taskManager):base(exchangeOnlineController)
        {
            _exchangeOnlineController = exchangeOnlineController;
            _exchangeServerController = exchangeServerController;
            _schedulerController = schedulerController;
            _taskManager = taskManager;
            _organizationController = organizationController;
        }

        public override async Task DoWorkAsync()
        {
            await Task.CompletedTask;

            // Disposing the started task scope happens after the inner finally has deleted the
            // schedule.
            using (_taskManager.StartTask("EXCHANGE", "ASSOCIATE_EXCHANGE_ONLINE_MAILBOX_RULE"))
            {
                // Parsing happens before the try block, so a missing or non-numeric parameter
                // exits without reaching the schedule deletion.
                var ruleId = int.Parse(_taskManager.TopTask.GetParamValue("RULE_ID").ToString());
                var itemId = _taskManager.TopTask.GetParamValue("ITEM_ID");
                var isExchangeGlobalRule = bool.Parse(_taskManager.TopTask.GetParamValue("IS_EXCHANGE_GLOBAL_RULE").ToString());

                // A single-element list built once and reused for every account processed below.
                var rules = new List<ExchangeOnlineAssociateMailboxRuleModel>
                {
                    new ExchangeOnlineAssociateMailboxRuleModel {MailboxRuleId = ruleId, IsExchangeGlobalRule = isExchangeGlobalRule}
                };

                _taskManager.Write($"Rule ID to update: {ruleId}; Item ID to update: {itemId}");

                try
                {
                    var rule = _exchangeOnlineController.Value.GetExchangeOnlineMailboxRule(null, ruleId, isExchangeGlobalRule);
                    _taskManager.Write($"DBRule Name: {rule.MailboxRuleName} IsGlobal: {rule.IsGlobal} isExchangeGlobalRule: {isExchangeGlobalRule}");

                    foreach (ExchangeOrganizationExt organization in _exchangeServerController.Value.GetAllExchangeOrganizations())
                    {
                        _taskManager.InterruptionPoint();

                        // For a non-global rule only its own organization is kept; ItemId.Value is
                        // read only on this branch because of the short-circuiting &&.
                        if (!rule.IsGlobal && organization.ItemId != rule.ItemId.Value)
                        {
                            continue;
                        }

                        // When ITEM_ID is null, DBNull or blank, every matching organization is
                        // processed; for example, ITEM_ID "42" keeps only the organization whose
                        // ItemId is 42.
                        if (itemId != null && itemId != DBNull.Value && itemId.ToString().Trim() != "" &&
                            int.Parse(itemId.ToString(), CultureInfo.InvariantCulture) != organization.ItemId)
                        {
                            continue;
                        }

                        ProcessMailboxes(rules, organization.ItemId, rule);
                    }
                }
                finally
                {
                    _schedulerController.Value.DeleteSchedule(_taskManager.TopTask.ScheduleId);
                }
            }
        }

        private void ProcessMailboxes(List<ExchangeOnlineAssociateMailboxRuleModel> rules, int orgItemId,
            ExchangeOnlineMailboxRule rule)
        {
            var mailboxes = _exchangeOnlineController.Value.GetExchangeOnlineMailboxes(orgItemId, null);

            // process mailboxes
            foreach (ExchangeOnlineMailboxTableItem mailbox in mailboxes)
            {
                // Mailboxes whose user principal name has no matching account are skipped without
                // logging.
                var account = _organizationController.Value.GetAccountByUserPrincipalName(mailbox.UserPrincipalName);

                if (account == null)
                {
                    continue;
                }

                // The account id is set on the mailbox item because RemoveAssociation receives the
                // mailbox itself.
                mailbox.AccountId = account.AccountId;

                _taskManager.Write($"Account ID to update: {account.AccountId}");

                // The remove and associate steps have separate try blocks, so a failed removal
                // still attempts the association.
                try
                {
                    RemoveAssociation(mailbox, rule);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                }

                try
                {
                    // Associates the same single rule for every account.
                    _exchangeOnlineController.Value.AssociateExchangeOnlineMailboxRules(account.AccountId, rules, true);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                }
            }
        }
    }
}
