/*
 * Runs on schedule and asks the organization controller for the organizations of the top task's
 * package, passing true as the second argument. DoWorkAsync first awaits an already completed
 * task, so the lookup then runs synchronously.
 */
using System;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Tasks;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Scheduling;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
	public class DeleteExchangeAccountsTask : SchedulerTask
	{
		private readonly Defer<IOrganizationController> _organizationController;
		private readonly ITaskManager _taskManager;

		public DeleteExchangeAccountsTask(
			Defer<IOrganizationController> organizationController,
			ITaskManager taskManager)
		{
			_organizationController = organizationController;
			_taskManager = taskManager;
		}

		public override async Task DoWorkAsync()
		{
			await Task.CompletedTask;

			DeletedAccounts();
		}

		public void DeletedAccounts()
		{
			_organizationController.Value.GetOrganizations(_taskManager.TopTask.PackageId, true);
		}
	}
}
