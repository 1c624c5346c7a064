/*
 * Walks the organizations returned for the top task's package and calls
 * GetOrganizationDeletedUsers for each, one organization at a time.
 */
using System;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
	public class ArchiveExchangeMailboxTask : SchedulerTask
	{
		private readonly Defer<IOrganizationController> _organizationController;
		private readonly ITaskManager _taskManager;

		public ArchiveExchangeMailboxTask(Defer<IOrganizationController> organizationController, ITaskManager taskManager)
		{
			_organizationController = organizationController;
			_taskManager = taskManager;
		}

		public override async Task DoWorkAsync()
		{
			await Task.CompletedTask;
			ArchiveMailboxes();
		}

		private void ArchiveMailboxes()
		{
			var allOrganizations = _organizationController.Value.GetOrganizations(_taskManager.TopTask.PackageId, true);

			foreach (var org in allOrganizations)
			{
				// Called once per organization, before its lookup, so the task manager has a point
				// to interrupt the loop between organizations.
				_taskManager.InterruptionPoint();
				_organizationController.Value.GetOrganizationDeletedUsers(org.Id);
			}
		}
	}
}
