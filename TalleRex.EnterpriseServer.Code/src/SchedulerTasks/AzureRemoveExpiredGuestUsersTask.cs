/*
 * Scheduled job that removes expired Azure guest users and mails a report of what was removed. It
 * reads the notification addresses from the task's EMAIL_ADDRESS_TO_NOTIFY parameter and uses the
 * owner of the task's package as the report's user. The removal result feeds straight into the
 * report call. Any failure other than cancellation is logged and not rethrown, so the end marker
 * is still written.
 */
using System;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
public class AzureRemoveExpiredGuestUsersTask : SchedulerTask
{
	private readonly Defer<IGuestUsersController> _guestUsersController;
	private readonly Defer<IPackageController> _packageController;
	private readonly ITaskManager _taskManager;

	public AzureRemoveExpiredGuestUsersTask(Defer<IPackageController> packageController, ITaskManager taskManager,
		Defer<IGuestUsersController> guestUsersController)
	{
		_packageController = packageController;
		_guestUsersController = guestUsersController;
		_taskManager = taskManager;
	}

	public override async Task DoWorkAsync()
	{
		//force use of Task's asynchronous features
		await Task.CompletedTask;

		try
		{
			_taskManager.Write("Start AzureRemoveExpiredGuestUsersTask");

			var taskParams = _taskManager.TopTask;

			var adminEmails = taskParams.GetParamValue("EMAIL_ADDRESS_TO_NOTIFY").ToString();

			var user = _packageController.Value.GetPackageOwner(taskParams.PackageId);

			_taskManager.WriteParameter("user", user.Username);

			// The returned report items are passed unchanged to the report mail below, so the
			// removal must finish before anything is sent.
			var reportItems = _guestUsersController.Value.RemoveExpiredAzureGuestUsers();

			_guestUsersController.Value.SendRemoveExpiredAzureGuestUsersReport(user, reportItems, adminEmails);
		}
		catch (OperationCanceledException)
		{
			// Cancellation is rethrown so the scheduler can stop the task; the general catch below
			// would otherwise swallow it.
			throw;
		}
		catch (Exception ex)
		{
			_taskManager.WriteError(ex);
		}

		_taskManager.Write("End AzureRemoveExpiredGuestUsersTask");
	}
}
}
