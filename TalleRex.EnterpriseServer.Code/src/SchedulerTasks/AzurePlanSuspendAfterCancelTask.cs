/*
 * Scheduled job that suspends an organization's Azure plan after cancellation, then releases the
 * in-progress flag, deletes its own schedule and e-mails the outcome. The organization id and an
 * optional notification address come from task parameters; the suspend call adds its info messages
 * to a shared ResultObject, and a caught exception is added to it as an error. ReleaseAndNotify
 * runs from the finally block, so it also runs when the work fails or is cancelled, and its two
 * steps sit in separate try blocks so a failed release does not stop the e-mail.
 */
using System;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.ResultObjects;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks;

public class AzurePlanSuspendAfterCancelTask : global::TalleRex.EnterpriseServer.Base.Scheduling.SchedulerTask
{
	private readonly Defer<IAzureSubscriptionsController> _azureSubscriptionsController;
	private readonly SecurityContext _securityContext;
	private readonly Defer<IUserController> _userController;
	private readonly Defer<IOrganizationController> _organizationController;
	private readonly Defer<IPackageController> _packageController;
	private readonly ITaskManager _taskManager;
	private readonly Defer<Common.IMailHelper> _mailHelper;
	private readonly IDataProvider _dataProvider;

	public AzurePlanSuspendAfterCancelTask(
		SecurityContext securityContext,
		Defer<IUserController> userController,
		Defer<IOrganizationController> organizationController,
		Defer<IPackageController> packageController,
		ITaskManager taskManager,
		Defer<Common.IMailHelper> mailHelper,
		Defer<IAzureSubscriptionsController> azureSubscriptionsController,
		IDataProvider dataProvider)
	{
		_securityContext = securityContext;
		_userController = userController;
		_organizationController = organizationController;
		_packageController = packageController;
		_taskManager = taskManager;
		_mailHelper = mailHelper;
		_azureSubscriptionsController = azureSubscriptionsController;
		_dataProvider = dataProvider;
	}

	public override async Task DoWorkAsync()
	{
		// Read before the try so the finally has it even when parameter parsing fails.
		int userId = _securityContext.User.UserId;
		string initiatorEmail = "";
		var result = new ResultObject { IsSuccess = true };
		// Stays 0 if parsing fails, in which case the release step works on item 0.
		int itemId = 0;

		try
		{
			_taskManager.Write("Start AzurePlanSuspendAfterCancelTask");
			var task = _taskManager.TopTask;

			const string PARAM_NOTIFY_EMAIL = "NOTIFY_EMAIL";
			initiatorEmail = task.GetParamValue(PARAM_NOTIFY_EMAIL)?.ToString() ?? "";
			// A missing parameter parses as 0; a value that is not an integer throws into the
			// general catch.
			itemId = int.Parse(task.GetParamValue("ORGANIZATION_ITEM_ID")?.ToString() ?? "0");

			await _azureSubscriptionsController.Value.SuspendAzurePlanAfterCancelAsync(itemId, result.InfoMessages);
		}
		catch (OperationCanceledException)
		{
			throw;
		}
		catch (Exception e)
		{
			_taskManager.WriteError(e, "Suspending the Azure plan after cancellation failed");
			// The exception is recorded in the result so the notification can carry it.
			result.AddError("", e);
		}
		finally
		{
			_taskManager.Write("End AzurePlanSuspendAfterCancelTask");

			ReleaseAndNotify(itemId, userId, initiatorEmail, result);
		}
	}

	private void ReleaseAndNotify(int itemId, int userId, string initiatorEmail, ResultObject result)
	{
		try
		{
			var o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
			if (o365Settings != null)
			{
				// Clears the flag marking a suspension in progress; when no O365 settings exist
				// only the schedule deletion below happens.
				o365Settings.SuspendingAzurePlanAfterCancelInProgress = false;
				_organizationController.Value.UpdateOrganizationO365Settings(itemId, o365Settings);
			}

			// Deletes this run's own schedule so it does not fire again.
			_dataProvider.DeleteSchedule(userId, _taskManager.TopTask.ScheduleId);
		}
		catch (Exception exception)
		{
			_taskManager.WriteError(exception, "Could not release the Azure plan suspension task");
		}

		try
		{
			// The failure flag is the negation of result.IsSuccess, the initiator address may be
			// empty, and the last argument names the letter template.
			SentNotifications.SendNotifyMessage(_mailHelper, _packageController, _organizationController, _taskManager, _userController,
				result, !result.IsSuccess, userId, initiatorEmail, "AzurePlanSuspendAfterCancelLetter");
		}
		catch (Exception exception)
		{
			_taskManager.WriteError(exception, "Could not send the Azure plan suspension result e-mail");
		}
	}
}
