/*
 * Scheduled job that reads an organization item id from its task parameters and hands it, with the
 * task's schedule id, to the pending consent controller's RunConsentScan, logging start, end and
 * any error.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks;

public class AzurePendingConsentCheckTask : global::TalleRex.EnterpriseServer.Base.Scheduling.SchedulerTask
{
	private readonly ITaskManager _taskManager;
	private readonly Defer<IAzurePendingConsentController> _azurePendingConsentController;

	public AzurePendingConsentCheckTask(
		ITaskManager taskManager,
		Defer<IAzurePendingConsentController> azurePendingConsentController)
	{
		_taskManager = taskManager;
		_azurePendingConsentController = azurePendingConsentController;
	}

	public override async Task DoWorkAsync()
	{
		_taskManager.Write("Start " + GetType().Name);

		try
		{
			// A missing ORGANIZATION_ITEM_ID becomes 0; a value that is not an integer throws, and
			// the general catch logs it, so no scan runs.
			int orgItemId = Convert.ToInt32(
				_taskManager.TopTask.GetParamValue("ORGANIZATION_ITEM_ID")?.ToString() ?? "0",
				CultureInfo.InvariantCulture);
			_taskManager.WriteParameter("ORGANIZATION_ITEM_ID", orgItemId);

			_azurePendingConsentController.Value.RunConsentScan(orgItemId, _taskManager.TopTask.ScheduleId);
		}
		catch (OperationCanceledException)
		{
			// Cancellation is rethrown unlogged and the 'End' line is skipped.
			throw;
		}
		catch (Exception exception)
		{
			_taskManager.WriteError(exception);
		}

		_taskManager.Write("End " + GetType().Name);

		await Task.CompletedTask;
	}
}
