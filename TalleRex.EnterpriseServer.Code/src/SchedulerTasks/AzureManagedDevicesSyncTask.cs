/*
 * Scheduled job that syncs Entra ID managed devices either for one organization named by a task
 * parameter or for every organization reachable from the effective user's packages. Each
 * organization must pass a chain of O365 settings checks (settings present, tenant id set, device
 * sync enabled, GDAP not denied) before a GDAP policy check and the SyncManagedDevices call on the
 * Windows agent controller. Failures inside one organization are logged as warnings so the next
 * one still runs, and a schedule of type Once is deleted when the run ends, whatever its outcome.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TalleRex.Base.Common;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
	public class AzureManagedDevicesSyncTask : SchedulerTask
	{
		private readonly ITaskManager _taskManager;
		private readonly Defer<IOrganizationController> _organizationController;
		private readonly Defer<ISchedulerController> _schedulerController;
		private readonly Defer<IWindowsAgentController> _windowsAgentController;
		private readonly Defer<IUserController> _userController;
		private readonly Defer<IPackageController> _packageController;
		private readonly Defer<IExchangeServerController> _exchangeServerController;
		private readonly Defer<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;

		public AzureManagedDevicesSyncTask(
			ITaskManager taskManager,
			Defer<IOrganizationController> organizationController,
			Defer<ISchedulerController> schedulerController,
			Defer<IWindowsAgentController> windowsAgentController,
			Defer<IUserController> userController,
			Defer<IPackageController> packageController,
			Defer<IExchangeServerController> exchangeServerController,
			Defer<IMicrosoftOnlineServicesController> microsoftOnlineServicesController)
		{
			_taskManager = taskManager;
			_organizationController = organizationController;
			_schedulerController = schedulerController;
			_windowsAgentController = windowsAgentController;
			_userController = userController;
			_packageController = packageController;
			_exchangeServerController = exchangeServerController;
			_microsoftOnlineServicesController = microsoftOnlineServicesController;
		}

		public override async Task DoWorkAsync()
		{
			await Task.CompletedTask;

			_taskManager.Write("Start AzureManagedDevicesSyncTask");

			// Read before the try so the finally can check its ScheduleType; an exception here
			// leaves the method before any logging or schedule clean-up.
			var schedule = _schedulerController.Value.GetSchedule(_taskManager.TopTask.ScheduleId);

			try
			{
				var orgParam = _taskManager.TopTask.GetParamValue(ScheduleTaskParamters.ScheduledTasksReportTask.OrganizationID);
				_taskManager.WriteParameter("organizationId", orgParam);

				// A missing or empty parameter means all organizations; any other value is passed
				// on as an organization id.
				if (orgParam == null || string.IsNullOrEmpty(orgParam.ToString()))
				{
					await ProcessOrganizations();
				}
				else
				{
					var organization = _organizationController.Value.GetOrganizationById(orgParam.ToString());
					await ProcessOrganization(organization);
				}
			}
			catch (OperationCanceledException)
			{
				// Cancellation still passes through the finally, so a one-time schedule is removed
				// before it escapes.
				throw;
			}
			catch (Exception exception)
			{
				_taskManager.WriteError(exception);
			}
			finally
			{
				// remove schedule if it's single run
				if (schedule.ScheduleType == ScheduleType.Once)
				{
					_schedulerController.Value.DeleteSchedule(schedule.ScheduleId);
				}

				_taskManager.Write("End AzureManagedDevicesSyncTask");
			}
		}

		private async Task ProcessOrganizations()
		{
			var user = _userController.Value.GetUser(_taskManager.TopTask.EffectiveUserId);
			var userPackages = _packageController.Value.GetMyPackages(user.Id);

			foreach (PackageInfo package in userPackages)
			{
				_taskManager.InterruptionPoint();
				// The recursive lookup also returns organizations of sub-packages; they are
				// processed one at a time, in order.
				List<Providers.Base.HostedSolution.Organization> organizations = _exchangeServerController.Value.GetExchangeOrganizations(package.PackageId, recursive: true);

				foreach (Providers.Base.HostedSolution.Organization organization in organizations)
				{
					await ProcessOrganization(organization);
				}
			}
		}

		private async Task ProcessOrganization(Providers.Base.HostedSolution.Organization organization)
		{
			try
			{
				// An organization without O365 settings is skipped silently, unlike the checks
				// below, which each log a warning before skipping.
				var o365Settings = _organizationController.Value.GetOrganizationO365Settings(organization.Id);

				if (o365Settings is null)
				{
					return;
				}

				if (!o365Settings.TenantId.HasValue)
				{
					_taskManager.WriteWarning("TenantId is not set for Customer '" + organization.Name + "'.");
					return;
				}

				if (o365Settings.EntraIdDeviceSyncDisabled)
				{
					_taskManager.WriteWarning("Entra ID device sync is disabled for Customer '" + organization.Name + "'.");
					return;
				}

				if (o365Settings.CustomerDeniesGdap)
				{
					_taskManager.WriteWarning("GDAP is denied for Customer '" + organization.Name + "'.");
					return;
				}

				// A missing policy-match relationship is only logged and the sync still runs; only
				// exceptions that slip past CheckPolicy's filter reach the catch below and skip
				// this organization's sync.
				CheckPolicy(organization);

				_taskManager.InterruptionPoint();
				_taskManager.Write($"OrgItemId {organization.Id}");

				await _windowsAgentController.Value.SyncManagedDevices(organization.Id);
			}
			catch (Exception e)
			{
				// Warnings rather than errors, so one organization's failure neither stops the
				// loop nor is written as a task error.
				_taskManager.WriteWarning(e.ToString());
			}
		}

		private void CheckPolicy(Providers.Base.HostedSolution.Organization organization)
		{
			try
			{
				var policyMatchRelationshipExists = false;
				// The lambda stores the result in the local, which stays false if no attempt sets
				// it.
				Utils.RepeatingRunAttempts(3, 5000, () => { policyMatchRelationshipExists = _microsoftOnlineServicesController.Value.PolicyMatchRelationshipExists(organization.Id, true); });

				if (!policyMatchRelationshipExists)
				{
					string exceptionMessage = $"Organization '{organization.Name}' doesn't have a policy match GDAP Admin relationship";
					_taskManager.Write(exceptionMessage);
				}
			}
			catch (Exception e) when (e.Message.ContainsCI("Timeout") || e.Message.ContainsCI("An unexpected error occurred in the server"))
			{
				// Only timeouts and the generic server-error message are tolerated here; any other
				// exception propagates to ProcessOrganization and skips that organization's sync.
				_taskManager.WriteWarning("'" + organization.Name + "'. Failed for checking Policy matched GDAP relationship. " + e.Message);
			}
		}
	}
}
