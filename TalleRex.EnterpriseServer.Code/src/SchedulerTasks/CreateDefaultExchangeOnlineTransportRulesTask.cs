/*
 * Asks the Exchange Online controller to set up automatic transport rules for the organization
 * whose item id is in the top background task's ORG_ITEM_ID parameter. Cancellation is rethrown,
 * any other exception is only logged, and the finally block removes the one-time schedule whatever
 * the outcome.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Code.ExchangeOnline;
using TalleRex.EnterpriseServer.Code.Common.Extensions;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    public class CreateDefaultExchangeOnlineTransportRulesTask : SchedulerTask
    {
        private readonly Defer<IExchangeOnlineController> _exchangeOnlineController;
        private readonly ITaskManager _taskManager;

        #region Constructors

        public CreateDefaultExchangeOnlineTransportRulesTask(ITaskManager taskManager, Defer<IExchangeOnlineController> exchangeOnlineController)
        {
            _taskManager = taskManager;
            _exchangeOnlineController = exchangeOnlineController;
        }

        #endregion

        public override async Task DoWorkAsync()
        {
            // Awaiting an already completed task continues straight away, so everything after it
            // runs synchronously on the calling thread.
            await Task.CompletedTask;
            _taskManager.Write("Start CreateDefaultExchangeOnlineTransportRulesTask");

            BackgroundTask topTask = _taskManager.TopTask;

            try
            {
                LogExtension.SetItemName(topTask.ItemName, _taskManager);

                // A non-numeric value makes Convert throw FormatException, which the general catch
                // logs, so no rules are set up.
                int orgId = Convert.ToInt32(topTask.GetParamValue("ORG_ITEM_ID"), CultureInfo.InvariantCulture);

                _exchangeOnlineController.Value.SetupAutomaticTransportRules(orgId);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }
            finally
            {
                // Sits in finally, so the schedule is removed even when cancellation is rethrown.
                _taskManager.TryDeleteOneTimeSchedule(topTask);
                _taskManager.Write("End CreateDefaultExchangeOnlineTransportRulesTask");
            }
        }
    }
}
