/*
 * Runs a background job that moves Teams users to a destination plan. When both ITEM_ID and
 * ACCOUNT_ID are positive, it sets the plan for that single account and retries up to ten times.
 * Otherwise it calls ReStampTeamsUserPlan with the source and destination plans, user id and
 * org-wide policy flag. Errors are logged rather than rethrown, except cancellation. The one-time
 * schedule is removed in finally and on cancel.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.Base.Common;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.ResultObjects;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks;

public class AssignTeamsUserPlanTask : SchedulerTask
{
	private readonly Defer<IPackageController> _packageController;

	private readonly ITaskManager _taskManager;

	private readonly Defer<ITeamsController> _teamsController;

	public AssignTeamsUserPlanTask(Defer<IPackageController> packageController, ITaskManager taskManager, Defer<ITeamsController> teamsController)
	{
		_taskManager = taskManager;
		_teamsController = teamsController;
		_packageController = packageController;
	}

	public override async global::System.Threading.Tasks.Task DoWorkAsync()
	{
		await global::System.Threading.Tasks.Task.CompletedTask;
		try
		{
			_taskManager.Write("Start AssignTeamsUserPlanTask");
			BackgroundTask topTask = _taskManager.TopTask;
			int sourcePlanId = int.Parse(topTask.GetParamValue("PLAN_ID_SOURCE").ToString());
			int destinationPlanId = int.Parse(topTask.GetParamValue("PLAN_ID_DESTINATION").ToString());
			int userId = int.Parse(topTask.GetParamValue("USER_ID").ToString());
			int itemId = int.Parse(topTask.GetParamValue("ITEM_ID").ToString());
			int accountId = int.Parse(topTask.GetParamValue("ACCOUNT_ID").ToString());
			bool notChangeOrgWidePolicies = bool.Parse(topTask.GetParamValue("NOT_CHANGE_ORG_WIDE_POLICIES").ToString());
			UserInfo packageOwner = _packageController.Value.GetPackageOwner(topTask.PackageId);
			_taskManager.WriteParameter("user", packageOwner.Username);
			_taskManager.WriteParameter("userId", userId);
			_taskManager.WriteParameter("itemId", itemId);
			_taskManager.WriteParameter("accountId", accountId);
			_taskManager.WriteParameter("sourcePlanId", sourcePlanId);
			_taskManager.WriteParameter("destinationPlanId", destinationPlanId);
			if (itemId > 0 && accountId > 0)
			{
				BoolResult boolResult = new BoolResult();
				// The attempt counter lives outside the delegate so each retry sees the running
				// count.
				int attempt = 0;
				int numberOfAttempts = 10;
				// The helper is given 10 attempts and a 6000 interval, and the delegate returns
				// IsSuccess so success or failure of each attempt is reported back to it.
				Utils.RepeatingRunAttempts(numberOfAttempts, 6000, delegate
				{
					attempt++;
					_taskManager.Write($"Set Teams user plan. Attempt #{attempt}");
					// The last argument is true only on the tenth attempt, so the controller can
					// tell the final try from earlier ones.
					boolResult = _teamsController.Value.SetTeamsUserPlan(itemId, accountId, destinationPlanId, attempt == numberOfAttempts);
					_taskManager.Write("result: " + boolResult.IsSuccess);
					return boolResult.IsSuccess;
				});
				// boolResult keeps the value from the last attempt, so the errors logged here are
				// those of the final try.
				if (!boolResult.IsSuccess)
				{
					// Error codes ["A","B"] first build "A; B; ", Trim gives "A; B;", and
					// TrimEnd(';') leaves "A; B".
					string errors = boolResult.ErrorCodes.Aggregate("", (string s, string s1) => s + s1 + "; ").Trim().TrimEnd(';');
					_taskManager.WriteError(errors);
				}
			}
			else
			{
				await _teamsController.Value.ReStampTeamsUserPlan(sourcePlanId, destinationPlanId, userId, notChangeOrgWidePolicies, itemId);
			}
		}
		catch (OperationCanceledException)
		{
			throw;
		}
		catch (Exception e)
		{
			_taskManager.WriteError(e);
		}
		finally
		{
			// Runs on success, on error and when cancellation is rethrown, so the one-time
			// schedule never outlives the run.
			_taskManager.TryDeleteOneTimeSchedule(_taskManager.TopTask);
		}
		// Sits after the try block, so it is skipped when cancellation propagates.
		_taskManager.Write("End AssignTeamsUserPlanTask");
	}

	public override void OnCancel(BackgroundTask backgroundTask)
	{
		_taskManager.TryDeleteOneTimeSchedule(backgroundTask);
		base.OnCancel(backgroundTask);
	}
}
