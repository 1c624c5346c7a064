/*
 * Archives one mailbox, named by the ACCOUNT_ID and ORGANIZATION_ID task parameters, by exporting
 * it through the organization controller and then downgrading the Exchange account. The schedule
 * that started the task is deleted in a finally block, so it is removed whether the archive
 * succeeds or throws.
 */
using System;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
	public class ArchiveMailboxTask : SchedulerTask
	{
		private readonly IDataProvider _dataProvider;
		private readonly Defer<IExchangeServerController> _exchangeServerController;

		private readonly Defer<IOrganizationController> _organizationController;
		private readonly Defer<ISchedulerController> _schedulerController;
		private readonly ITaskManager _taskManager;

		public ArchiveMailboxTask(Defer<IExchangeServerController> exchangeServerController,
			Defer<IOrganizationController> organizationController, Defer<ISchedulerController> schedulerController,
			ITaskManager taskManager, IDataProvider dataProvider)
		{
			_exchangeServerController = exchangeServerController;
			_organizationController = organizationController;
			_schedulerController = schedulerController;
			_taskManager = taskManager;
			_dataProvider = dataProvider;
		}

		public override async Task DoWorkAsync()
		{
			await Task.CompletedTask;
			ArchiveMailbox();
		}

		private void ArchiveMailbox()
		{
			try
			{
				var accountId = Convert.ToInt32(_taskManager.TopTask.GetParamValue("ACCOUNT_ID"));
				var organizationId = Convert.ToInt32(_taskManager.TopTask.GetParamValue("ORGANIZATION_ID"));

				var organization = _exchangeServerController.Value.GetOrganization(organizationId, false);

				var account = _exchangeServerController.Value.GetAccount(organizationId, accountId, false);

				try
				{
					var pst = _organizationController.Value.ExportMailbox(organization, account, organizationId);
					// A null export result counts as failure: SetDeletedExchangeMailbox is called
					// with false for the account and an exception is thrown, so
					// DowngradeExchangeAccount is skipped.
					if (pst == null)
					{
						_dataProvider.SetDeletedExchangeMailbox(account.AccountId, false);
						throw new Exception("Error acquired on mailbox archiving");
					}
				}
				catch (Exception)
				{
					throw;
				}

				// Reached only after a non-null export, so an account is downgraded only once its
				// mailbox has been exported.
				_exchangeServerController.Value.DowngradeExchangeAccount(organizationId, accountId);
			}
			finally
			{
				// Runs even when parameter parsing or a lookup throws, and the exception still
				// propagates to the caller afterwards.
				_schedulerController.Value.DeleteSchedule(_taskManager.TopTask.ScheduleId);
			}
		}
	}
}
