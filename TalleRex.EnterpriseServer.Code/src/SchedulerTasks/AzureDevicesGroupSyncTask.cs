/*
 * Synchronises Azure device groups, agentless devices and Intune apps for organizations, and picks
 * its scope from the top task's parameters. With no organization id, it walks the Exchange
 * organizations of every package returned by GetMyPackages for the owner of the task's package.
 * With an organization id but no numeric template id, it runs the three syncs for that one
 * organization. With both ids, it syncs device groups for the single matching Windows agent
 * template. Errors are logged rather than thrown, and a schedule of type Once is deleted after the
 * run whether it succeeded or not.
 */
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.HostedSolution;
using System;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using AzureDevicesGroupSyncTaskParameters = TalleRex.EnterpriseServer.Base.Scheduling.ScheduleTaskParamters.AzureDevicesGroupSyncTask;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    public class AzureDevicesGroupSyncTask : SchedulerTask
    {
        private readonly ITaskManager _taskManager;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<ISchedulerController> _schedulerController;
        private readonly Defer<IPackageController> _packageController;
        private readonly Defer<IExchangeServerController> _exchangeServerController;
        private readonly Defer<IMicrosoftOnlineServicesController> _microsoftServicesController;
        private readonly Defer<IWindowsAgentController> _windowsAgentController;

        public AzureDevicesGroupSyncTask(
            ITaskManager taskManager,
            Defer<ISchedulerController> schedulerController,
            Defer<IOrganizationController> organizationController,
            Defer<IPackageController> packageController,
            Defer<IExchangeServerController> exchangeServerController,
            Defer<IMicrosoftOnlineServicesController> microsoftServicesController,
            Defer<IWindowsAgentController> windowsAgentController)
        {
            _taskManager = taskManager;
            _schedulerController = schedulerController;
            _organizationController = organizationController;
            _packageController = packageController;
            _exchangeServerController = exchangeServerController;
            _microsoftServicesController = microsoftServicesController;
            _windowsAgentController = windowsAgentController;
        }

        public override async Task DoWorkAsync()
        {
            // Awaiting a completed task continues synchronously, so the work starts on the calling
            // thread.
            await Task.CompletedTask;

            _taskManager.Write("Start AzureDevicesGroupSyncTask");

            // The schedule is read before the try so that the finally block can check its type. If
            // this call throws, neither the catch nor the finally below runs.
            ScheduleInfo schedule = _schedulerController.Value.GetSchedule(_taskManager.TopTask.ScheduleId);

            try
            {
                var bgTask = _taskManager.TopTask;

                var organizationId = bgTask.GetParamValue(AzureDevicesGroupSyncTaskParameters.OrganizationId);
                _taskManager.WriteParameter("organizationId", organizationId);

                var deviceTemplateId = bgTask.GetParamValue(AzureDevicesGroupSyncTaskParameters.DeviceTemplateId);
                _taskManager.WriteParameter("deviceTemplateId", deviceTemplateId);

                // A missing or empty organization id switches to the sweep over all of the owner's
                // organizations.
                if (organizationId == null || string.IsNullOrEmpty(organizationId.ToString()))
                {
                    await ProcessOrganizations(bgTask.PackageId);
                    return;
                }

                var organization = _organizationController.Value.GetOrganizationById(organizationId.ToString());

                // A template id such as "12" parses and goes to the template-only path. A missing
                // value, or text such as "abc", falls back to the full per-organization sync.
                if (deviceTemplateId == null || !int.TryParse(deviceTemplateId.ToString(), out var deviceTemplateIdInt))
                {
                    await ProcessOrganization(organization);
                    return;
                }
                else
                {
                    await ProcessOrganizationTemplate(organization, deviceTemplateIdInt);
                }

            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }
            finally
            {
                // One-time schedules are removed whatever the outcome, so they are not left
                // behind. Recurring schedules stay in place.
                if (schedule.ScheduleType == ScheduleType.Once)
                {
                    _schedulerController.Value.DeleteSchedule(schedule.ScheduleId);
                }

                _taskManager.Write("End AzureDevicesGroupSyncTask");
            }
        }

        /// <summary>
        /// Exceptions from GetPackage, GetMyPackages or GetExchangeOrganizations abort the whole
        /// sweep and reach the catch in DoWorkAsync. Errors inside ProcessOrganization are absorbed
        /// there, so one failing organization does not stop the loop.
        /// </summary>
        private async Task ProcessOrganizations(int packageId)
        {
            var package = _packageController.Value.GetPackage(packageId);

            var packages = _packageController.Value.GetMyPackages(package.UserId);
            foreach (var pkg in packages)
            {
                // The interruption point is checked once per package, not once per organization.
                _taskManager.InterruptionPoint();

                var organizations = _exchangeServerController.Value.GetExchangeOrganizations(pkg.PackageId, true);

                foreach (var organization in organizations)
                {
                    await ProcessOrganization(organization);
                }
            }

        }

        /// <summary>
        /// Runs three independent steps in a fixed order: device groups, then agentless devices,
        /// then Intune apps. Each step has its own try, so a failure is logged and the next step
        /// still runs.
        /// </summary>
        private async Task ProcessOrganization(Organization organization)
        {
            try
            {
                await _microsoftServicesController.Value.SyncOrganizationDevicesGroups(organization);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }
            try
            {
                await _microsoftServicesController.Value.SyncOrganizationAgentlessDevices(organization);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }
            try
            {
                await _microsoftServicesController.Value.SyncIntuneAppsTask(organization.Id, false);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }
        }

        private async Task ProcessOrganizationTemplate(Organization organization, int templateId)
        {
            // Find returns null when no Windows agent settings entry of this organization has the
            // requested Id.
            var serverTemplate = _windowsAgentController.Value.GetWinAgentSettingsDataList(organization.Id)
                .Find(t => t.Id == templateId);

            if (serverTemplate == null)
            {
                // A missing template is logged as a plain message, not as an error, and the sync
                // is skipped.
                _taskManager.Write($"Template with ID {templateId} not found for organization {organization.OrganizationId} ({organization.Id}).");
                return;
            }

            await _microsoftServicesController.Value.SyncDevicesGroups(organization, serverTemplate);
        }

    }
}
