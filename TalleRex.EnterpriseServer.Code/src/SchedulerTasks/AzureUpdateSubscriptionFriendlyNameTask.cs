/*
 * One-shot scheduled job that renames an organization's Azure subscription. The notification
 * address, the new name and the organization item id come from the task parameters. The rename
 * runs through Utils.RepeatingRunAttempts, and a ResultObject collects the info messages or the
 * caught error. The finally block clears the organization's in-progress rename flag, deletes the
 * schedule and then sends a notification letter built from the result.
 */
using System;
using System.Threading.Tasks;
using TalleRex.Base.Common;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.ResultObjects;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
public class AzureUpdateSubscriptionFriendlyNameTask : SchedulerTask
{
	private readonly Defer<IAzureSubscriptionsController> _azureSubscriptionsController;
	private readonly Defer<IMailHelper> _mailHelper;
	private readonly Defer<IOrganizationController> _organizationController;
	private readonly Defer<IPackageController> _packageController;
	private readonly SecurityContext _securityContext;
	private readonly Defer<IUserController> _userController;
	private readonly ITaskManager _taskManager;
	private readonly IDataProvider _dataProvider;

	public AzureUpdateSubscriptionFriendlyNameTask(SecurityContext securityContext, Defer<IUserController> userController,
		Defer<IOrganizationController> organizationController, Defer<IPackageController> packageController, ITaskManager taskManager,
		Defer<IMailHelper> mailHelper, Defer<IAzureSubscriptionsController> azureSubscriptionsController, IDataProvider dataProvider)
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
		//force use of Task's asynchronous features
		await Task.CompletedTask;

		// The executing user and the default values are captured before the try block so that the
		// finally block can use them even if reading the parameters fails.
		var executingUserId = _securityContext.User.UserId;
		var to = "";
		var result = new ResultObject { IsSuccess = true };
		var itemId = 0;
		try
		{
			_taskManager.Write("Start AzureUpdateSubscriptionFriendlyNameTask");
			var taskParams = _taskManager.TopTask;

			to = taskParams.GetParamValue("NOTIFY_EMAIL").ToString();
			var friendlyName = taskParams.GetParamValue("FRIENDLY_NAME").ToString();
			itemId = int.Parse(taskParams.GetParamValue("ORGANIZATION_ITEM_ID").ToString() ?? "0");

			//Trying to update subscription friendly name
			Utils.RepeatingRunAttempts(10, 30000, "If access was recently granted, please refresh your credentials", true,
				() =>
				{
					// The whole lambda is what RepeatingRunAttempts runs, so the organization
					// lookup and the info message only happen after the rename call returns
					// without throwing.
					_azureSubscriptionsController.Value.UpdateAzureSubscriptionFriendlyName(itemId, friendlyName);
					// Log
					var org = _organizationController.Value.GetOrganization(itemId);
					var msg = $"Azure Subscription Name of '{org.Name}' was changed to '{friendlyName}'";
					result.InfoMessages.Add(msg);
					_taskManager.Write(msg);
				});
		}
		catch (OperationCanceledException)
		{
			throw;
		}
		catch (Exception ex)
		{
			_taskManager.WriteError(ex);
			// The error is added to the result, and the finally block derives isError from
			// result.IsSuccess.
			result.AddError("", ex);
		}
		finally
		{
			_taskManager.Write("End AzureUpdateSubscriptionFriendlyNameTask");
			// result is not successful
			var isError = !result.IsSuccess;
			// reset ChangingAzureSubscriptionFriendlyNameInProgress status
			var conf = _organizationController.Value.GetOrganizationO365Settings(itemId);
			// If no settings come back for the item, the in-progress flag is left unchanged and
			// the task goes on to delete the schedule and notify.
			if (conf != null)
			{
				conf.ChangingAzureSubscriptionFriendlyNameInProgress = false;
				_organizationController.Value.UpdateOrganizationO365Settings(itemId, conf);
			}
			// The schedule is deleted before the notification is sent, so an exception thrown
			// while mailing still leaves the task unscheduled.
			_dataProvider.DeleteSchedule(_securityContext.User.UserId, _taskManager.TopTask.ScheduleId);

			// Send notification message
			SentNotifications.SendNotifyMessage(_mailHelper, _packageController, _organizationController, _taskManager,
				_userController, result, isError, executingUserId, to,
				"AzureChangeSubscriptionFriendlyNameLetter");
		}
	}
}
}
