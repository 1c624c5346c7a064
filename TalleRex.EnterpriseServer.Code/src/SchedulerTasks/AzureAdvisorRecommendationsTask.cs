/*
 * Produces Azure Advisor recommendation reports in two phases. The first phase reads the admin and
 * customer mode flags and the notify address, then fetches recommendation and organization pairs.
 * The second phase always sends messages afterwards, even if the first phase failed. In that case
 * it uses an empty item list and whatever flag values were parsed before the failure, which
 * default to false and an empty address.
 */
using System;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks;

public class AzureAdvisorRecommendationsTask : SchedulerTask
{
	private readonly ITaskManager _taskManager;

	private readonly Defer<IAzureAdvisorController> _azureAdvisorController;

	public AzureAdvisorRecommendationsTask(ITaskManager taskManager, Defer<IAzureAdvisorController> azureAdvisorController)
	{
		_taskManager = taskManager;
		_azureAdvisorController = azureAdvisorController;
	}

	public override async global::System.Threading.Tasks.Task DoWorkAsync()
	{
		await global::System.Threading.Tasks.Task.CompletedTask;
		string adminMailTo = string.Empty;
		bool customerMode = false;
		bool adminMode = false;
		(Providers.Base.MicrosoftOnlineServices.AzureAdvisor.Recommendation[], Providers.Base.HostedSolution.Organization)[] items = Array.Empty<(Providers.Base.MicrosoftOnlineServices.AzureAdvisor.Recommendation[] recommendations, Providers.Base.HostedSolution.Organization org)>();
		try
		{
			_taskManager.Write("Start " + GetType().Name);
			BackgroundTask topTask = _taskManager.TopTask;
			adminMode = bool.Parse(topTask.GetParamValue("ADMIN_MODE").ToString() ?? "false");
			customerMode = bool.Parse(topTask.GetParamValue("CUSTOMER_MODE").ToString() ?? "false");
			adminMailTo = topTask.GetParamValue("EMAIL_ADDRESS_TO_NOTIFY").ToString();
			_taskManager.WriteParameter("adminMode", adminMode);
			_taskManager.WriteParameter("customerMode", customerMode);
			_taskManager.WriteParameter("adminMailTo", adminMailTo);
			items = _azureAdvisorController.Value.GetAdvisorRecommendationsReportData(adminMode);
		}
		catch (OperationCanceledException)
		{
			// Only the fetch phase lets cancellation escape; once past it, the send phase catches
			// every exception, cancellation included.
			throw;
		}
		catch (Exception e)
		{
			_taskManager.WriteError(e);
		}
		_taskManager.Write("End " + GetType().Name);
		// Kept in its own try so a sending failure is logged without affecting the already
		// finished fetch.
		try
		{
			_taskManager.Write("Sending Report Message");
			_azureAdvisorController.Value.SendAdvisorRecommendationsMessages(items, adminMailTo, adminMode, customerMode);
		}
		catch (Exception e2)
		{
			_taskManager.WriteError(e2);
		}
	}
}
