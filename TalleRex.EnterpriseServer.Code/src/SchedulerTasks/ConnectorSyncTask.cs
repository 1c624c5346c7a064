using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Connectors;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
	/// <summary>
	/// Scheduled task that runs a package-level connector sync (every connection under the package)
	/// on a recurring schedule configured as a scheduler task.
	/// </summary>
	public class ConnectorSyncTask : SchedulerTask
	{
		private readonly Defer<IConnectorSyncService> _syncService;
		private readonly ITaskManager _taskManager;

		public ConnectorSyncTask(Defer<IConnectorSyncService> syncService, ITaskManager taskManager)
		{
			_syncService = syncService;
			_taskManager = taskManager;
		}

		/// <summary>
		/// Cancellation propagates to the scheduler; other errors are logged and the end marker is
		/// still written, because the catch block does not rethrow.
		/// </summary>
		public override async Task DoWorkAsync()
		{
			_taskManager.Write("Start ConnectorSyncTask");

			try
			{
				// The sync covers every connection under the task's package, and each result line
				// is copied into the task log in order.
				var result = await _syncService.Value.SyncPackageAsync(_taskManager.TopTask.PackageId);

				foreach (var line in result.Lines)
				{
					_taskManager.Write(line);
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

			_taskManager.Write("End ConnectorSyncTask");
		}
	}
}
