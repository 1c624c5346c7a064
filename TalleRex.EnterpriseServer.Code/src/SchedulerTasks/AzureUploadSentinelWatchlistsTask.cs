/*
 * Scheduled job that uploads Sentinel watchlists for the task's package by handing the work to an
 * injected logic object. Before that, it stores the task's item name with the task manager.
 * Failures other than cancellation are logged, and the end marker is written in finally on every
 * path, including cancellation.
 */
using System;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Azure;
using TalleRex.EnterpriseServer.Code.Common.Extensions;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
	public class AzureUploadSentinelWatchlistsTask : SchedulerTask
	{
		private readonly ITaskManager _taskManager;
		private readonly Defer<IAzureUploadSentinelWatchlistsTaskLogic> _azureUploadSentinelWatchlistsTaskLogic;

		public AzureUploadSentinelWatchlistsTask(ITaskManager taskManager,
			Defer<IAzureUploadSentinelWatchlistsTaskLogic> azureUploadSentinelWatchlistsTaskLogic)
		{
			_taskManager = taskManager;
			_azureUploadSentinelWatchlistsTaskLogic = azureUploadSentinelWatchlistsTaskLogic;
		}

		public override async Task DoWorkAsync()
		{
			// Force use of Task's asynchronous features
			await Task.CompletedTask;

			_taskManager.Write("Start AzureUploadSentinelWatchlistsTask");

			try
			{
				var taskParams = _taskManager.TopTask;

				// Store item name (used in tasks)
				taskParams.ItemName.SetItemName(_taskManager);

				// The package id from the task parameters is the only input given to the logic
				// object.
				_azureUploadSentinelWatchlistsTaskLogic.Value.Run(taskParams.PackageId);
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
				_taskManager.Write("End AzureUploadSentinelWatchlistsTask");
			}
		}
	}
}
