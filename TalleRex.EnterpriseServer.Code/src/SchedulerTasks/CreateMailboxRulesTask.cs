/*
 * Applies an organization's mailbox rules to one account, using only rules flagged
 * AddToNewMailboxesAutomatically. It reads ACCOUNT_ID and ORG_ITEM_ID and loads the account. If no
 * rule has the flag it returns at once. Otherwise it polls Microsoft Online Services until the
 * account's user principal name reports a mailbox, then asks Exchange Online to set up the rules.
 * An inner catch logs polling or rule-setup errors with its own message, the outer catch logs
 * everything else, and the finally block always deletes the one-time schedule, even after the
 * early return.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Code.ExchangeOnline;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Common.Extensions;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    public class CreateMailboxRulesTask : SchedulerTask
    {
        private readonly Defer<IExchangeOnlineController> _exchangeOnlineController;
        private readonly Defer<IExchangeServerController> _exchangeServerController;
        private readonly Defer<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;
        private readonly ITaskManager _taskManager;

        #region Constructors

        public CreateMailboxRulesTask(
            ITaskManager taskManager,
            Defer<IExchangeOnlineController> exchangeOnlineController,
            Defer<IMicrosoftOnlineServicesController> microsoftOnlineServicesController,
            Defer<IExchangeServerController> exchangeServerController)
        {
            _taskManager = taskManager;
            _exchangeOnlineController = exchangeOnlineController;
            _microsoftOnlineServicesController = microsoftOnlineServicesController;
            _exchangeServerController = exchangeServerController;
        }

        #endregion

        public override async Task DoWorkAsync()
        {
            await Task.CompletedTask;
            _taskManager.Write("Start CreateMailboxRulesTask");

            BackgroundTask topTask = _taskManager.TopTask;

            try
            {
                LogExtension.SetItemName(topTask.ItemName, _taskManager);

                int accountId = Convert.ToInt32(topTask.GetParamValue("ACCOUNT_ID"), CultureInfo.InvariantCulture);
                int orgId = Convert.ToInt32(topTask.GetParamValue("ORG_ITEM_ID"), CultureInfo.InvariantCulture);

                // The account is needed only for its UserPrincipalName, which MailboxExists polls
                // with.
                Providers.Base.HostedSolution.ExchangeAccount account = _exchangeServerController.Value.GetAccount(orgId, accountId);

                // With no flagged rule, this return still passes through the finally block, so the
                // schedule is deleted and the end marker is written.
                if (!_exchangeServerController.Value.GetExchangeMailboxRules(orgId)
                    .Where(x => x.AddToNewMailboxesAutomatically)
                    .ToList()
                    .Any())
                {
                    return;
                }

                try
                {
                    // This can block for up to thirty minutes before the rules are applied or the
                    // error below is written.
                    if (MailboxExists(orgId, account))
                    {
                        _taskManager.Write("Adding Mailbox Rules...");

                        _exchangeOnlineController.Value.SetupAutomaticMailboxRules(orgId, accountId);
                    }
                    else
                    {
                        // Reached only after every polling attempt failed; this task makes no
                        // further attempt.
                        _taskManager.WriteError(
                            "We created the exchange online mailbox but can't make sure it's created within 30 minutes. Please wait a bit and check the user. Or contact support, thank you.");
                    }
                }
                catch (Exception ex)
                {
                    // Catching here keeps rule errors out of the outer catch, so they are logged
                    // once with this extra message.
                    _taskManager.WriteError(ex, 
                        "Error on assigning mailbox rules. Message:'" + ex.Message + "'");
                }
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
                _taskManager.TryDeleteOneTimeSchedule(topTask);
                _taskManager.Write("End CreateMailboxRulesTask");
            }
        }

        /// <summary>
        /// Checks up to 60 times and returns true on the first positive answer. After each miss it
        /// sleeps 30 000 ms, so a mailbox that never appears costs 60 × 30 s = 1800 s, the thirty
        /// minutes named in the error text.
        /// </summary>
        private bool MailboxExists(int orgItemId, Providers.Base.HostedSolution.ExchangeAccount account)
        {
            for (int i = 0; i < 60; i++)
            {
                if (_microsoftOnlineServicesController.Value.O365UserHasMailbox(orgItemId, account.UserPrincipalName))
                {
                    return true;
                }

                // Blocks the worker thread; even the last miss sleeps before false is returned.
                Thread.Sleep(30000);
            }

            return false;
        }
    }
}
