/*
 * Applies one mailbox rule to the mailboxes of the Exchange organizations it reaches, as a
 * scheduled task whose schedule is deleted in a finally block. DoWorkAsync reads RULE_ID and an
 * optional ITEM_ID from the top task, loads the rule and walks all Exchange organizations. It
 * keeps an organization when the rule is global or the organization is the rule's own, and, if
 * ITEM_ID is set, only when the organization matches it. For each kept organization it associates
 * the rule with every on-premises Exchange mailbox, and on a full run also with every Exchange
 * Online mailbox of a tenant-linked organization. Errors are logged per mailbox and per
 * organization, so one failure does not stop the rest.
 */
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.ExchangeOnline;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks;

public class MailboxRuleApplyToAllTask : SchedulerTask
{
    private readonly Defer<IExchangeOnlineController> _exchangeOnlineController;

    private readonly Defer<IExchangeServerController> _exchangeServerController;
    private readonly Defer<IOrganizationController> _organizationController;
    private readonly Defer<ISchedulerController> _schedulerController;
    private readonly ITaskManager _taskManager;

    public MailboxRuleApplyToAllTask(
        Defer<IExchangeServerController> exchangeServerController,
        Defer<IOrganizationController> organizationController,
        Defer<IExchangeOnlineController> exchangeOnlineController,
        Defer<ISchedulerController> schedulerController,
        ITaskManager taskManager)
    {
        _taskManager = taskManager;
        _exchangeServerController = exchangeServerController;
        _organizationController = organizationController;
        _exchangeOnlineController = exchangeOnlineController;
        _schedulerController = schedulerController;
    }

    public override async Task DoWorkAsync()
    {
        // The method has no other await, so all the work below runs synchronously before the
        // returned task completes.
        await Task.CompletedTask;
        // RULE_ID is parsed outside the try, so a missing or non-numeric value throws before the
        // finally runs, and the schedule is not deleted.
        var ruleId = int.Parse(_taskManager.TopTask.GetParamValue("RULE_ID").ToString());
        var itemToUpdate = _taskManager.TopTask.GetParamValue("ITEM_ID");
        // A null, blank or DBNull ITEM_ID means a full run over every organization the rule
        // reaches, because DBNull.ToString() yields an empty string. Any other value narrows the
        // run to one organization.
        var isApplyToAll = (itemToUpdate == null) || string.IsNullOrWhiteSpace(itemToUpdate.ToString());
        _taskManager.Write($"Rule ID to update: {ruleId}; Item ID to update: {itemToUpdate}");
        try
        {
            // Built once and reused for every Exchange Online mailbox; it carries the same rule id
            // flagged as a global rule.
            var mailRuleForO365 = new List<ExchangeOnlineAssociateMailboxRuleModel>
            {
                new() { MailboxRuleId = ruleId, IsExchangeGlobalRule = true }
            };
            var mailBoxRule = _exchangeServerController.Value.GetExchangeMailboxRule(null,ruleId);
            // get exchange organizations
            var organizations = _exchangeServerController.Value.GetAllExchangeOrganizations();
            foreach (var org in organizations)
            {
                _taskManager.InterruptionPoint();
                // A global rule reaches every organization, while a non-global rule reaches only
                // the organization whose ItemId equals the rule's ItemId.
                if (!(mailBoxRule.IsGlobal || (org.ItemId == mailBoxRule.ItemId)))
                    continue;

                // On a targeted run ITEM_ID must parse to this organization's ItemId; for example,
                // ITEM_ID "42" processes only the organization with ItemId 42. A non-numeric
                // ITEM_ID throws here, and the outer finally still deletes the schedule.
                if (isApplyToAll || ((itemToUpdate != DBNull.Value) && (itemToUpdate.ToString().Trim() != "") && (int.Parse(itemToUpdate.ToString()) == org.ItemId)))
                {
                    var hostedOrganization = _organizationController.Value.GetOrganization(org.ItemId, false);

                    if (hostedOrganization == null)
                    {
                        _taskManager.Write($"Cannot find org by item id:'{org.ItemId}'.");
                        continue;
                    }

                    try
                    {
                        if (_exchangeServerController.Value.CheckIfExchangeServiceExist(hostedOrganization.PackageId))
                        {
                            var mailboxesDataSet = _exchangeServerController.Value.GetExchangeMailboxes(org.ItemId);
                            // Each mailbox has its own try, so a failed association is logged and
                            // the remaining mailboxes still get the rule.
                            foreach (var mailboxData in mailboxesDataSet)
                            {
                                _taskManager.Write($"Account ID to update: {mailboxData.AccountId}");
                                try
                                {
                                    _exchangeServerController.Value.AssociateExchangeMailboxRules(
                                        mailboxData.AccountId, ruleId, true);
                                }
                                catch (Exception ex)
                                {
                                    _taskManager.WriteError(ex);
                                }
                            }
                        }
                        else
                        {
                            _taskManager.Write($"Exchange service doesn't exist for org id:'{org.ItemId}'.");
                        }
                    }
                    catch (Exception exc)
                    {
                        _taskManager.WriteError(exc,
                            $"Error on processing rules for exchange mailboxes. " +
                            $"Org id:'{org.ItemId}'.");
                    }

                    // Targeted runs stop after the on-premises pass; only a full run also pushes
                    // the rule to Exchange Online mailboxes.
                    if (!isApplyToAll)
                        continue;

                    try
                    {
                        // A service id of zero sends the organization to the else branch, which
                        // only logs it.
                        if (_exchangeOnlineController.Value.GetMosServiceId(hostedOrganization.PackageId) != 0)
                        {
                            var orgViaO365Settings = _organizationController.Value.GetOrganizationO365Settings(org.ItemId);
                            // Without O365 settings or a tenant id, the organization is skipped
                            // with no log entry.
                            if (orgViaO365Settings?.TenantId != null)
                            {
                                // A start of 0 and a count of int.MaxValue request every mailbox
                                // in a single page.
                                var mailboxesDataSet = _exchangeOnlineController.Value.GetExchangeOnlineMailboxes(org.ItemId, string.Empty,
                                    string.Empty, string.Empty, string.Empty, 0, int.MaxValue, true, false);
                                foreach (var mailboxData in mailboxesDataSet.Items)
                                {
                                    _taskManager.Write($"Account ID to update: {mailboxData.AccountId}");
                                    try
                                    {
                                        _exchangeOnlineController.Value.AssociateExchangeOnlineMailboxRules(
                                            mailboxData.AccountId, mailRuleForO365, true);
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
                    catch (Exception exc)
                    {
                        _taskManager.WriteError(exc,
                            $"Error on processing rules for exchange mailboxes. " +
                            $"Org id:'{org.ItemId}'.");
                    }
                }
            }
        }
        finally
        {
            // Runs whether the loop completes or throws, so the running task's schedule is deleted
            // even after errors.
            _schedulerController.Value.DeleteSchedule(_taskManager.TopTask.ScheduleId);
        }
    }
}
