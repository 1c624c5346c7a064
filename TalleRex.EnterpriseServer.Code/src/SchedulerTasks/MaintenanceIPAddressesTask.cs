/*
 * Runs per-organization IP address maintenance for the task's package. For each organization it
 * refreshes last-seen data for unallocated IP addresses and, when the server has the geolocation
 * API enabled, refreshes geolocation data. It can also remove unallocated IPs older than a
 * configured number of days. Global settings and task parameters are read once before the loop,
 * and each organization's last-seen result then decides whether cleanup for it may run. A single
 * try covers the loop, so an error in one organization is logged and ends the run for the rest.
 */
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Code.Common.Extensions;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Tasks;
using System;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    public class MaintenanceIPAddressesTask : SchedulerTask
    {
        readonly Defer<IIPAddressesReportLogic> _ipAddressesReportLogic;
        readonly Defer<IOrganizationController> _organizationController;
        readonly Defer<IPackageController> _packageController;
        readonly Defer<IServerController> _serverController;
        readonly ITaskManager _taskManager;

        public MaintenanceIPAddressesTask(ITaskManager taskManager,
            Defer<IPackageController> packageController,
            Defer<IOrganizationController> organizationController,
            Defer<IServerController> serverController,
            Defer<IIPAddressesReportLogic> ipAddressesReportLogic)
        {
            _taskManager = taskManager;
            _packageController = packageController;
            _organizationController = organizationController;
            _serverController = serverController;
            _ipAddressesReportLogic = ipAddressesReportLogic;
        }

        // Task class functions
        public override async Task DoWorkAsync()
        {
            await Task.CompletedTask;
            _taskManager.Write("Start MaintenanceIPAddressesTask");
            try
            {
                var task = _taskManager.TopTask;

                task.ItemName.SetItemName(_taskManager);

                var owner = _packageController.Value.GetPackageOwner(task.PackageId);
                _taskManager.WriteParameter("user", owner.Username);

                var organizations = _organizationController.Value.GetOrganizations(task.PackageId, true);
                _taskManager.Write($"Organizations Count: {organizations.Count}.");

                var ipGeolocationAPIEnabledInWsp = _serverController.Value.CheckIfIpGeolocationAPIEnabled();
                // This value is read even when the API is disabled. It is used only in the log
                // line below and in the refresh call, which is skipped in that case.
                var daysBetweenIpGeolocationDataRefresh = _serverController.Value.GetNumberOfDaysBetweenIpGeolocationDataRefresh();

                if (!ipGeolocationAPIEnabledInWsp)
                {
                    _taskManager.Write($"IP Geolocation API Disabled.");
                }
                else
                {
                    _taskManager.Write($"Number Of Days Between Ip Geolocation Data Refresh: {daysBetweenIpGeolocationDataRefresh}.");
                }

                // Cleanup is opt-in and stays off when the flag is absent.
                var cleanupUnallocatedIpsEnabled = task.GetBoolParameter("CLEANUP_UNALLOCATED_IPS", _taskManager, false);
                var cleanupDaysToKeep = 0;

                if (cleanupUnallocatedIpsEnabled)
                {
                    var cleanupDaysRaw = task.GetStringParameter("DAYS_TO_KEEP_UNALLOCATED_IPS", _taskManager, null);

                    // The days value must parse as a whole number of 0 or more: "30" keeps 30
                    // days, and "0" is accepted. Null, "abc" or "-5" log an error and turn cleanup
                    // off for the whole run instead of failing it.
                    if (!int.TryParse(cleanupDaysRaw, out cleanupDaysToKeep) || cleanupDaysToKeep < 0)
                    {
                        _taskManager.WriteError($"Parameter 'DAYS_TO_KEEP_UNALLOCATED_IPS' is missing or is not a non-negative integer (value: '{cleanupDaysRaw ?? "null"}'). Skipping unallocated IP cleanup for this run.");
                        cleanupUnallocatedIpsEnabled = false;
                    }
                }

                foreach (var organization in organizations)
                {
                    // Called at the start of each organization, so any interruption it raises
                    // takes effect between organizations, never partway through one.
                    _taskManager.InterruptionPoint();

                    // The last-seen update runs for every organization, whether or not cleanup is
                    // on. Its result reports success, whether the device list was empty, and the
                    // external IPs associated with devices.
                    var lastSeenResult = _ipAddressesReportLogic.Value
                        .UpdateLastSeenForUnallocatedIPAddresses(organization.Id);

                    if (ipGeolocationAPIEnabledInWsp)
                    {
                        _ipAddressesReportLogic.Value.RefreshAllIpsGeolocationData(organization.Id, daysBetweenIpGeolocationDataRefresh);
                    }

                    // Cleanup needs a usable device list. It runs only when the update succeeded
                    // and returned devices, and it is then given the external IPs found associated
                    // with those devices.
                    if (cleanupUnallocatedIpsEnabled)
                    {
                        if (!lastSeenResult.Succeeded)
                        {
                            _taskManager.Write(
                                $"Skipping unallocated IP cleanup for Org ID '{organization.Id}': " +
                                "the last seen update failed, so device association is unknown.");
                        }
                        else if (lastSeenResult.DeviceListEmpty)
                        {
                            _taskManager.Write(
                                $"Skipping unallocated IP cleanup for Org ID '{organization.Id}': " +
                                "no devices returned, every IP would look orphaned.");
                        }
                        else
                        {
                            _ipAddressesReportLogic.Value.CleanupUnallocatedIps(
                                organization.Id,
                                cleanupDaysToKeep,
                                lastSeenResult.AssociatedExternalIPs);
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown to the caller, and the finally below still writes the
                // end line.
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }
            finally
            {
                _taskManager.Write("End MaintenanceIPAddressesTask");
            }
        }
    }
}
