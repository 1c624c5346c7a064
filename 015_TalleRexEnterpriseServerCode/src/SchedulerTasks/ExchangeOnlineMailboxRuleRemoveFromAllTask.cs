using System;
using System.Globalization;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.ExchangeOnline;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    /// <summary>
    /// Takes one Exchange Online mailbox rule (RULE_ID, IS_EXCHANGE_GLOBAL_RULE) off every mailbox of the
    /// organizations it covers, or of ITEM_ID's organization alone, then deletes its own one-time schedule
    /// (SCHEDULE_TASK_EXCHANGE_ONLINE_MAILBOX_RULE_REMOVE_FROM_ALL, scheduled by ExchangeOnlineMailboxRuleRemoveFromAll).
    /// </summary>
    public class ExchangeOnlineMailboxRuleRemoveFromAllTask : ExchangeOnlineMailboxRuleTaskBase
    {
        private readonly Defer<IExchangeOnlineController> _exchangeOnlineController;
        private readonly Defer<IExchangeServerController> _exchangeServerController;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<ISchedulerController> _schedulerController;
        private readonly ITaskManager _taskManager;

        public ExchangeOnlineMailboxRuleRemoveFromAllTask(Defer<IExchangeOnlineController> exchangeOnlineController,
            Defer<IExchangeServerController> exchangeServerController,
            Defer<IOrganizationController> organizationController,
            Defer<ISchedulerController> schedulerController,
            ITaskManager taskManager) : base(exchangeOnlineController)
        {
            _exchangeOnlineController = exchangeOnlineController;
            _exchangeServerController = exchangeServerController;
            _organizationController = organizationController;
            _schedulerController = schedulerController;
            _taskManager = taskManager;
        }

        public override async Task DoWorkAsync()
        {
            await Task.CompletedTask;

            // Parsed outside the try, so a bad RULE_ID or flag leaves the schedule in place.
            var ruleId = int.Parse(_taskManager.TopTask.GetParamValue("RULE_ID").ToString(), CultureInfo.InvariantCulture);
            var itemId = _taskManager.TopTask.GetParamValue("ITEM_ID");
            var isExchangeGlobalRule = bool.Parse(_taskManager.TopTask.GetParamValue("IS_EXCHANGE_GLOBAL_RULE").ToString());

            _taskManager.Write($"Rule ID to update: {ruleId}; Item ID to update: {itemId}");

            try
            {
                var rule = _exchangeOnlineController.Value.GetExchangeOnlineMailboxRule(null, ruleId, isExchangeGlobalRule);
                foreach (ExchangeOrganizationExt organization in _exchangeServerController.Value.GetAllExchangeOrganizations())
                {
                    try
                    {
                        // A non-global rule is removed only within its own organization; ITEM_ID (null,
                        // DBNull or blank means all) narrows the run to one organization.
                        if (!rule.IsGlobal && organization.ItemId != rule.ItemId.Value
                            || itemId != null && itemId != DBNull.Value && itemId.ToString().Trim() != ""
                            && int.Parse(itemId.ToString(), CultureInfo.InvariantCulture) != organization.ItemId)
                        {
                            continue;
                        }

                        foreach (var mailbox in _exchangeOnlineController.Value.GetExchangeOnlineMailboxes(organization.ItemId, null))
                        {
                            var account = _organizationController.Value.GetAccountByUserPrincipalName(mailbox.UserPrincipalName);
                            if (account == null)
                            {
                                continue;
                            }

                            mailbox.AccountId = account.AccountId;
                            _taskManager.Write($"Account ID to update: {account.AccountId}");
                            try
                            {
                                RemoveAssociation(mailbox, rule);
                            }
                            catch (Exception ex)
                            {
                                _taskManager.WriteError(ex);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        _taskManager.WriteError(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }
            finally
            {
                _schedulerController.Value.DeleteSchedule(_taskManager.TopTask.ScheduleId);
            }
        }
    }
}
