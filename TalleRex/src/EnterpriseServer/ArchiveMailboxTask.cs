/*
 * Archives one Exchange mailbox, named by the ACCOUNT_ID and ORGANIZATION_ID task parameters, and
 * then removes the task's own schedule. The mailbox is exported first, and the account is
 * downgraded only after the export succeeds. The finally block deletes the schedule whatever
 * happens, so the task runs once.
 */
using System;
using TalleRex.Core.Common.HostedSolution;

namespace TalleRex.EnterpriseServer
{
    public class ArchiveMailboxTask : SchedulerTask
    {
        private readonly Lazy<IExchangeServerController> _exchangeServerController;
        private readonly Lazy<IOrganizationController> _organizationController;
        private readonly Lazy<ISchedulerController> _schedulerController;
        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<IDataProvider> _dataProvider;

        public ArchiveMailboxTask(Lazy<IExchangeServerController> exchangeServerController, Lazy<IOrganizationController> organizationController,
            Lazy<ISchedulerController> schedulerController, Lazy<ITaskManager> taskManager, Lazy<IDataProvider> dataProvider)
        {
            _exchangeServerController = exchangeServerController;
            _organizationController = organizationController;
            _schedulerController = schedulerController;
            _taskManager = taskManager;
            _dataProvider = dataProvider;
        }

        public override void DoWork()
        {
            ArchiveMailbox();
        }

        private void ArchiveMailbox()
        {
            try
            {
                // Convert.ToInt32 turns a missing (null) parameter into 0.
                int accountId = Convert.ToInt32(_taskManager.Value.TopTask.GetParamValue("ACCOUNT_ID"));
                int organizationId = Convert.ToInt32(_taskManager.Value.TopTask.GetParamValue("ORGANIZATION_ID"));

                Organization org = _exchangeServerController.Value.GetOrganization(organizationId, true);
                ExchangeAccount exchangeAccount = _exchangeServerController.Value.GetAccount(organizationId, accountId, true);

                try
                {
                    // A null export result counts as failure: the mailbox is flagged as not
                    // deleted, and the exception thrown skips the downgrade below.
                    if (_organizationController.Value.ExportMailbox(org, exchangeAccount, organizationId) == null)
                    {
                        _dataProvider.Value.SetDeletedExchangeMailbox(exchangeAccount.AccountId, false);
                        throw new Exception("Error acquired on mailbox archiving");
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }

                _exchangeServerController.Value.DowngradeExchangeAccount(organizationId, accountId);
            }
            finally
            {
                // The schedule is deleted even on failure, so the scheduler does not run a failed
                // archive again.
                _schedulerController.Value.DeleteSchedule(_taskManager.Value.TopTask.ScheduleId);
            }
        }
    }
}
