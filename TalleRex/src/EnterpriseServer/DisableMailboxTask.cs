/*
 * Optionally archives an Exchange mailbox, then downgrades the account and restores its mail
 * forwardings. It reads ACCOUNT_ID, ITEM_ID, ARCHIVE and an XML list of forwardings from the top
 * task. Once the main work has started, the finally block clears the account's deleted-mailbox
 * flag and deletes the schedule that ran the task. Unlike the report tasks, errors here propagate
 * out of DoWork.
 */
using System;
using System.Collections.Generic;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.CoreEnterpriseServer;

namespace TalleRex.EnterpriseServer
{
    public class DisableMailboxTask : SchedulerTask
    {
        private readonly Lazy<IOrganizationController> _organizationController;
        private readonly Lazy<IExchangeServerController> _exchangeServerController;
        private readonly Lazy<ISchedulerController> _schedulerController;
        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<IDataProvider> _dataProvider;
        public DisableMailboxTask(Lazy<IOrganizationController> organizationController,
            Lazy<IExchangeServerController> exchangeServerController,
            Lazy<ISchedulerController> schedulerController,
            Lazy<ITaskManager> taskManager,
            Lazy<IDataProvider> dataProvider)
        {
            _dataProvider = dataProvider;
            _organizationController = organizationController;
            _exchangeServerController = exchangeServerController;
            _schedulerController = schedulerController;
            _taskManager = taskManager;
        }

        public override void DoWork()
        {
            // These reads and lookups run before the try, so a failure here skips the finally: the
            // flag stays set and the schedule is not deleted.
            int accountId = Convert.ToInt32(_taskManager.Value.TopTask.GetParamValue("ACCOUNT_ID"));
            int itemId = Convert.ToInt32(_taskManager.Value.TopTask.GetParamValue("ITEM_ID"));
            bool archive = Convert.ToBoolean(_taskManager.Value.TopTask.GetParamValue("ARCHIVE"));
            Organization org = _exchangeServerController.Value.GetOrganization(itemId, true);
            ExchangeAccount account = _exchangeServerController.Value.GetAccount(itemId, accountId, true);
            // The forwardings are deserialized from XML here, before any change is made, so they
            // can be reapplied once the account has been downgraded.
            var emailForwardings =
                ObjectUtils.Deserialize<List<ExchangeMailForwarding>>(
                    _taskManager.Value.TopTask.GetParamValue("EMAIL_FORWARDINGS_XML").ToString());
            try
            {
                if (archive)
                {
                    try
                    {       
                        // A null result from ExportMailbox counts as an archive failure. The flag
                        // is cleared and an exception is thrown, so the downgrade and the
                        // forwardings are skipped.
                        if (_organizationController.Value.ExportMailbox(org, account, itemId) == null)
                        {
                            _dataProvider.Value.SetDeletedExchangeMailbox(account.AccountId, false);
                            throw new Exception("Error acquired on mailbox archiving");
                        }
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
                // The downgrade runs before the forwardings are reapplied to the account.
                _exchangeServerController.Value.DowngradeExchangeAccount(itemId, accountId);
                _exchangeServerController.Value.SetEmailForwardings(itemId, emailForwardings, account, org);
            }
            finally
            {
                // This runs on success and on failure, so the schedule is removed and the task
                // does not run again from it.
                _dataProvider.Value.SetDeletedExchangeMailbox(accountId, false);
                _schedulerController.Value.DeleteSchedule(_taskManager.Value.TopTask.ScheduleId);
            }
        }
    }
}
