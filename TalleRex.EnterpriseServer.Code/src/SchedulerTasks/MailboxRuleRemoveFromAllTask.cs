/*
 * Removes one mailbox rule, given by the RULE_ID parameter, from every mailbox that has it
 * associated, then deletes the task's own schedule so the task runs once. DoWorkAsync loads the
 * rule, walks all Exchange organizations, and keeps only those the rule applies to; when ITEM_ID
 * is given, it keeps only the organization with that ID. For each kept organization it dissociates
 * the rule from on-premises Exchange mailboxes. Only when no ITEM_ID was given does it also
 * dissociate the rule from Exchange Online mailboxes. Failures are logged per mailbox and per
 * organization, so one bad mailbox or organization does not stop the rest.
 */
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.ExchangeOnline;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.HostedSolution;
using System;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    public class MailboxRuleRemoveFromAllTask : SchedulerTask
    {
        readonly IDataProvider _dataProvider;
        readonly Defer<IExchangeOnlineController> _exchangeOnlineController;
        readonly Defer<IExchangeServerController> _exchangeServerController;
        readonly Defer<IOrganizationController> _organizationController;
        readonly Defer<ISchedulerController> _schedulerController;
        readonly ITaskManager _taskManager;

        public MailboxRuleRemoveFromAllTask(Defer<IExchangeServerController> exchangeServerController,
            Defer<IOrganizationController> organizationController,
            Defer<IExchangeOnlineController> exchangeOnlineController,
            Defer<ISchedulerController> schedulerController,
            ITaskManager taskManager,
            IDataProvider dataProvider)
        {
            _taskManager = taskManager;
            _exchangeServerController = exchangeServerController;
            _organizationController = organizationController;
            _exchangeOnlineController = exchangeOnlineController;
            _schedulerController = schedulerController;
            _dataProvider = dataProvider;
        }

        public override async Task DoWorkAsync()
        {
            // The awaited task is already complete, so the rest of the method runs synchronously
            // on the caller's thread.
            await Task.CompletedTask;

            // RULE_ID is required: a missing value or non-numeric text throws here. Because this
            // line is outside the try, the schedule is not deleted in that case.
            var ruleId = int.Parse(_taskManager.TopTask.GetParamValue("RULE_ID").ToString());
            var itemId = _taskManager.TopTask.GetParamValue("ITEM_ID");
            // itemSetted is false for null, for DBNull (whose text is empty) and for blank text.
            // It later decides whether Exchange Online mailboxes are processed.
            var itemSetted = itemId != null && !string.IsNullOrWhiteSpace(itemId.ToString());

            _taskManager.Write($"Rule ID to update: {ruleId}; Item ID to update: {itemId}");
            try
            {
                var exchange = _exchangeServerController.Value;
                // The rule is loaded once, and its IsGlobal, ItemId and MailboxRuleName then drive
                // every organization and mailbox check below.
                var rule = exchange.GetExchangeMailboxRule(null, ruleId);
                foreach (ExchangeOrganizationExt org in _exchangeServerController.Value.GetAllExchangeOrganizations())
                {
                    // A non-global rule belongs to one organization. For a rule with ItemId 42,
                    // every organization other than item 42 is skipped.
                    if (!rule.IsGlobal && org.ItemId != rule.ItemId) continue;

                    // With no ITEM_ID, every remaining organization is processed; with ITEM_ID
                    // "42", only organization 42 is. Because of short-circuiting, int.Parse is
                    // reached only for non-blank text.
                    if (itemId == null || itemId == DBNull.Value || itemId.ToString().Trim() == "" ||
                        int.Parse(itemId.ToString()) == org.ItemId)
                    {
                        var orgItem = _organizationController.Value.GetOrganization(org.ItemId);
                        if (orgItem == null)
                        {
                            _taskManager.Write($"Cannot find org by item id:'{org.ItemId}'.");
                            continue;
                        }

                        try
                        {
                            // On-premises mailboxes are touched only when the package has an
                            // Exchange service. Otherwise a note is logged, and the Exchange
                            // Online branch below still runs.
                            if (_exchangeServerController.Value.CheckIfExchangeServiceExist(orgItem.PackageId))
                                foreach (ExchangeAccount account in _exchangeServerController.Value.GetExchangeMailboxes(org.ItemId))
                                {
                                    _taskManager.Write($"Account ID to update: {account.AccountId}");
                                    // Associations are matched to the rule by name, ignoring case,
                                    // not by ID. Array.Find returns the first match or null, so at
                                    // most one association per mailbox is removed.
                                    var associatedRule = Array.Find(
                                        exchange.GetExchangeMailboxAssociatedRules(account.AccountId).ToArray(),
                                        a => a.MailboxRuleName.Equals(rule.MailboxRuleName, StringComparison.InvariantCultureIgnoreCase));
                                    // Errors are caught per mailbox, so a failed dissociation is
                                    // logged and the next account is tried. An error in the lookup
                                    // above falls to the organization-level catch instead and ends
                                    // this organization's on-premises pass.
                                    try
                                    {
                                        if (associatedRule != null)
                                        {
                                            exchange.DissociateExchangeMailboxRules(account.AccountId,
                                                new[] { associatedRule.Identity });
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        _taskManager.WriteError(ex);
                                    }
                                }
                            else
                                _taskManager.Write($"Exchange service doesn't exist for org id:'{org.ItemId}'.");
                        }
                        catch (Exception ex)
                        {
                            _taskManager.WriteError(ex, $"Error on processing rules for exchange mailboxes. Org id:'{org.ItemId}'.");
                        }

                        // Exchange Online is processed only when no ITEM_ID was given; a run with
                        // ITEM_ID set touches on-premises mailboxes only.
                        if (!itemSetted)
                        {
                            try
                            {
                                // A MOS service ID of 0 is treated as no service for the package.
                                // Even with a service, mailboxes are processed only when O365
                                // settings exist and carry a tenant ID.
                                if (_exchangeOnlineController.Value.GetMosServiceId(orgItem.PackageId) != 0)
                                {
                                    var orgSettings = _organizationController.Value.GetOrganizationO365Settings(org.ItemId);

                                    if (orgSettings != null && orgSettings.TenantId.HasValue)
                                    {
                                        foreach (var mailbox in _exchangeOnlineController.Value.GetExchangeOnlineMailboxes(org.ItemId))
                                        {
                                            _taskManager.Write($"Account ID to update: {mailbox.AccountId}");
                                            var associatedRuleO365 = _exchangeOnlineController.Value.GetExchangeOnlineMailboxAssociatedRules(mailbox.AccountId).ToArray();

                                            try
                                            {
                                                var associatedRuleExchageOnline = Array.Find(
                                                    associatedRuleO365,
                                                    r => r.MailboxRuleName.Equals(rule.MailboxRuleName, StringComparison.InvariantCultureIgnoreCase));

                                                if (associatedRuleExchageOnline != null)
                                                {
                                                    _exchangeOnlineController.Value.DissociateExchangeOnlineMailboxRules(mailbox.AccountId,
                                                        new[] { associatedRuleExchageOnline.Identity });
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                _taskManager.WriteError(ex);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    _taskManager.Write($"MOS service doesn't exist for org id:'{org.ItemId}'.");
                                }
                            }
                            catch (Exception ex)
                            {
                                _taskManager.WriteError(ex, $"Error on processing rules for exchange mailboxes. Org id:'{org.ItemId}'.");
                            }
                        }
                    }
                }
            }
            finally
            {
                // Runs whether the loop finished or threw, deleting the schedule so the task does
                // not fire again. An exception from the try still propagates after this.
                _schedulerController.Value.DeleteSchedule(_taskManager.TopTask.ScheduleId);
            }
        }
    }
}
