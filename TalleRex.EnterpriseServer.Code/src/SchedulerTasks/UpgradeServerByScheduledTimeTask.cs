/*
 * Runs a scheduled server upgrade under maintenance mode. It reads the target machines and flags
 * from the top task's parameters. It returns early when the latest and current versions match and
 * no component differs; otherwise it waits for other background tasks and moves maintenance
 * through Starting to On. Remote machines are upgraded on parallel sub-thread tasks, and the
 * scheduler machine (PrimaryServerId 0) is upgraded last under its own
 * UPDATE_SERVER_WITH_SCHEDULER task. Afterwards it may delete the schedule, rechecks reachability
 * and turns maintenance off, while the finally block turns it off if an error left it on.
 */
#pragma warning disable CS1591

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    using TalleRex.Base.Defer;
    using TalleRex.EnterpriseServer.Base.Scheduling;
    using TalleRex.EnterpriseServer.Base.System;
    using TalleRex.EnterpriseServer.Base.Tasks;
    using TalleRex.EnterpriseServer.Base.Upgrade;
    using TalleRex.EnterpriseServer.Base.Users;
    using TalleRex.EnterpriseServer.Code.Packages;
    using TalleRex.EnterpriseServer.Code.Scheduling;
    using TalleRex.EnterpriseServer.Code.System;
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Threading;
    using global::System.Threading.Tasks;
    using TalleRex.EnterpriseServer.Code.Tasks;

    /// <summary>
    /// Controllers are reached through .Value at each use rather than being resolved in the
    /// constructor.
    /// </summary>
    public class UpgradeServerByScheduledTimeTask : SchedulerTask
    {
        private readonly Defer<IPackageController> _packageController;
        private readonly Defer<ISchedulerController> _schedulerController;
        private readonly Defer<ISystemController> _systemController;
        private readonly Defer<ITaskController> _taskController;
        private readonly ITaskManager _taskManager;

        public UpgradeServerByScheduledTimeTask(
            Defer<ISystemController> systemController,
            Defer<IPackageController> packageController,
            Defer<ISchedulerController> schedulerController,
            Defer<ITaskController> taskController,
            ITaskManager taskManager)
        {
            _systemController = systemController;
            _packageController = packageController;
            _schedulerController = schedulerController;
            _taskController = taskController;
            _taskManager = taskManager;
        }

        public override async Task DoWorkAsync()
        {
            // Nothing real is awaited here: all waiting is done by blocking calls (Thread.Sleep,
            // Task.WaitAll), so the calling thread is held for the whole upgrade.
            await Task.CompletedTask;
            // The finally block uses maintenanceEnabled and maintenanceDisabled together to tell
            // whether maintenance was switched on by this run but never switched off.
            var removeSchedulerAfterExecution = true;
            var owner = new UserInfo();
            var maintenanceEnabled = false;
            var maintenanceDisabled = false;

            try
            {
                _taskManager.Write("Start UpgradeServerByScheduledTimeTask");

                // The flags go through ToString and Convert.ToBoolean, so they must read "True" or
                // "False" in any case. Any other text throws FormatException, which the outer
                // catch logs before maintenance is touched, so nothing needs restoring.
                var serverMachinesId = _taskManager.TopTask.GetParamValue("SERVER_MACHINES_ID").ToString();
                var autoDisableMaintenance =
                    Convert.ToBoolean(_taskManager.TopTask.GetParamValue("AUTO_DISABLE_MAINTENANCE_MODE")
                                                  .ToString());
                removeSchedulerAfterExecution =
                    Convert.ToBoolean(_taskManager.TopTask.GetParamValue("REMOVE_SCHEDULE_AFTER_EXECUTION")
                                                  .ToString());

                // The owner is used only for the "User" log parameter.
                owner = _packageController.Value.GetPackageOwner(_taskManager.TopTask.PackageId);
                _taskManager.WriteParameter("User", owner.Username);

                _taskManager.InitAsyncLocalGuid();

                var backgroundSchedulerId = _taskManager.TopTask.ScheduleId;
                // Clears the scheduler-updating flag up front. It is raised to "1" only just
                // before the scheduler machine's own upgrade, and the finally block reads it to
                // decide whether maintenance may be restored.
                _systemController.Value.SetIsSchedulerUpdating("0");

                var latestVersion = TalleRex.Base.Upgrade.UpgradeHelper.GetLatestCynedexVersionNumber(_systemController.Value.GetProxySettings());
                var currentVersion = TalleRex.Base.Upgrade.UpgradeHelper.GetCurrentVersion();

                _taskManager.Write("Version check — Latest: " + latestVersion + ", Current: " + currentVersion);

                // This return comes before maintenance is enabled and before the schedule-deletion
                // step, so the finally block restores nothing and the schedule is kept whatever
                // REMOVE_SCHEDULE_AFTER_EXECUTION says.
                if (latestVersion == currentVersion && !_systemController.Value.AnyComponentDifferentVersion())
                {
                    _taskManager.Write("All servers are already on the latest version. No update required, skipping scheduled upgrade.");
                    return;
                }

                // Drains other work once before Starting is set and again after. Maintenance goes
                // On only when a poll after Starting finds no other active tasks.
                WaitWhileAllTaskFinished();

                _taskManager.Write("Maintenance Mode - Starting");
                _systemController.Value.SetMaintenanceMode(MaintenanceMode.Starting);
                maintenanceEnabled = true;

                WaitWhileAllTaskFinished();

                _taskManager.Write("Maintenance Mode - On");

                _systemController.Value.SetMaintenanceMode(MaintenanceMode.On);

                _systemController.Value.SetIsSchedulerUpdating("0");
                _systemController.Value.SetIsMaintenanceAutoDisabled(autoDisableMaintenance ? "1" : "0");

                _taskManager.Write("Machine IDs to update: " + serverMachinesId);

                var verboseServerCheck = _systemController.Value.GetVerboseServerCheck();
                // Machines flagged UpdateUnavailable are dropped before the ID filter, so a listed
                // ID whose machine is unavailable is skipped without a message.
                var serverComponents = _systemController.Value
                                                        .GetServerMachines(null, verboseServerCheck)
                                                        .Where(m => !m.UpdateUnavailable)
                                                        .ToArray();

                // "-1" keeps every available machine. Any other value is a comma-separated list of
                // PrimaryServerId values; for example, "0,3" keeps the scheduler machine and
                // machine 3. A non-numeric or empty entry throws in Convert.ToInt32 while
                // maintenance is On, and the finally block then turns it off.
                if (serverMachinesId != "-1")
                {
                    var serverIds = serverMachinesId.Split(',').Select(s => Convert.ToInt32(s)).ToList();
                    serverComponents = serverComponents.Where(m => serverIds.Contains(m.PrimaryServerId)).ToArray();
                }

                // Components.First() throws if a machine has no components; the post-update log
                // below uses FirstOrDefault for that reason.
                _taskManager.Write(
                    "Machines to update: " + string.Join(", ", serverComponents.Select(m => m.Components.First().Name)));

                _taskManager.Write("Update all servers");

                var serverTasks = new List<Task>();

                try
                {
                    // Each remote machine gets its own sub-thread task, started immediately, so
                    // these upgrades run concurrently. The lambda captures the foreach variable,
                    // which C# makes fresh per iteration.
                    foreach (var machine in serverComponents.Where(m => m.PrimaryServerId != 0))
                    {
                        var serverName = machine.Components.First().Name;
                        var serverTask = _taskManager.CreateSubThreadTask(() => _systemController.Value.DoUpgrade(machine.PrimaryServerId, serverName, null));
                        serverTask.Start();
                        serverTasks.Add(serverTask);
                    }

                    _taskManager.Write("Update scheduler machine");

                    var schedulerComponent =
                        serverComponents.FirstOrDefault(m => m.PrimaryServerId == 0);

                    // With both remote tasks and a scheduler machine present, the code sleeps a
                    // fixed 60 seconds instead of waiting, so remote upgrades may still be running
                    // and their exceptions are not observed here. Otherwise it waits for all
                    // remote tasks, which returns at once when there are none, and a failure
                    // surfaces as AggregateException.
                    if (serverTasks.Any() && schedulerComponent != null)
                    {
                        _taskManager.Write("Waiting 60 seconds for remote server updates to start before updating the main server.");
                        Thread.Sleep(TimeSpan.FromSeconds(60));
                    }
                    else
                    {
                        Task.WaitAll(serverTasks.ToArray());
                    }

                    if (schedulerComponent != null)
                    {
                        var serverName = schedulerComponent.Components.First().Name;
                        _taskManager.Write("Start updating " + serverName + " machine which has scheduler");
                        // The separate task is tied to the same schedule ID and is disposed in
                        // finally whether or not the upgrade throws.
                        var schedulerTask = _taskManager.StartTask("SYSTEM", "UPDATE_SERVER_WITH_SCHEDULER", 0, 0, backgroundSchedulerId, 0, -1, new List<BackgroundTaskParameter>());
                        try
                        {
                            _taskManager.InitAsyncLocalGuid();
                            // Records the version before the scheduler machine upgrades and raises
                            // the updating flag to "1". While the flag reads "1", the finally
                            // block below leaves maintenance mode alone.
                            _systemController.Value.SetSchedulerUpdateStartVersion(TalleRex.Base.Upgrade.UpgradeHelper.GetCurrentVersion());
                            _systemController.Value.SetIsSchedulerUpdating("1");
                            var btask = _taskManager.CreateSubThreadTask(() => _systemController.Value.DoUpgrade(schedulerComponent.PrimaryServerId, serverName, null));
                            btask.Start();
                            Task.WaitAll(btask);
                        }
                        finally
                        {
                            schedulerTask?.Dispose();
                        }
                    }
                }
                catch (AggregateException ae)
                {
                    // Only AggregateException from the task waits is absorbed here, so the run
                    // still reaches schedule deletion and maintenance off. Other exceptions go to
                    // the outer catch and skip both steps.
                    _taskManager.Write("Error UpgradeServers: Error while upgrade servers.");
                    _taskManager.WriteError(ae);
                }

                if (removeSchedulerAfterExecution)
                {
                    _taskManager.Write("Delete scheduler");
                    _schedulerController.Value.DeleteSchedule(_taskManager.TopTask.ScheduleId);
                }

                // Post-update check: re-query all servers WITHOUT updateUnavailable filter so we
                // can detect whether every machine is still reachable after the upgrade completes.
                var allMachinesAfterUpdate = _systemController.Value.GetServerMachines(null, true);
                // A null result becomes two empty lists, so maintenance is still switched off.
                var machinesAlive = allMachinesAfterUpdate?.Where(m => !m.UpdateUnavailable).ToList() ?? new List<ServerMachine>();
                var machinesNotAlive = allMachinesAfterUpdate?.Where(m => m.UpdateUnavailable).ToList() ?? new List<ServerMachine>();

                if (machinesNotAlive.Count > 0)
                {
                    _taskManager.Write("Post-update check: " + machinesNotAlive.Count + " server(s) unreachable after update: " +
                        string.Join(", ", machinesNotAlive.Select(s => s.Components?.FirstOrDefault()?.Name ?? "Unknown")));
                }

                _taskManager.Write("Maintenance Mode - Off");

                // maintenanceDisabled is set only after both calls succeed, so a throw here leaves
                // the finally block to try a plain Off.
                _systemController.Value.SetMaintenanceMode(MaintenanceMode.Off, machinesAlive, machinesNotAlive);
                _systemController.Value.SetNeedUpdateDashboard("1");
                maintenanceDisabled = true;
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown rather than logged, but the finally block still runs
                // and may restore maintenance.
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.Write("Error UpgradeServerByScheduledTimeTask:");
                _taskManager.WriteError(ex);
            }
            finally
            {
                // Restores only when this run turned maintenance on and not off, the
                // scheduler-updating flag is not "1", and the stored mode is not already Off.
                // Restore errors are logged and swallowed, so they never replace an exception
                // already propagating.
                if (maintenanceEnabled && !maintenanceDisabled)
                {
                    try
                    {
                        if (_systemController.Value.GetIsSchedulerUpdating() != "1" &&
                            _systemController.Value.GetMaintenanceMode() != MaintenanceMode.Off)
                        {
                            _taskManager.Write("Restoring maintenance mode after abnormal task exit.");
                            _systemController.Value.SetMaintenanceMode(MaintenanceMode.Off);
                            _systemController.Value.SetNeedUpdateDashboard("1");
                        }
                    }
                    catch (Exception restoreEx)
                    {
                        _taskManager.WriteError(restoreEx, "Failed to restore maintenance mode in finally");
                    }
                }

                _taskManager.Write("End UpgradeServerByScheduledTimeTask");
            }
        }

        /// <summary>
        /// Polls the Processing, Executing, Finalizing, Waiting and WaitingToExecute lists,
        /// excluding items whose ItemName contains this class's name so the upgrade does not wait
        /// on itself. It sleeps 5 seconds between polls and loops until the list is empty, with no
        /// upper limit on attempts.
        /// </summary>
        public void WaitWhileAllTaskFinished()
        {
            var serverFound = false;

            do
            {
                var backgroundTasks = _taskController.Value.GetProcessTasks(BackgroundTaskStatus.Processing)
                                                     .Union(_taskController.Value.GetProcessTasks(BackgroundTaskStatus.Executing))
                                                     .Union(_taskController.Value.GetProcessTasks(BackgroundTaskStatus.Finalizing))
                                                     .Union(_taskController.Value.GetProcessTasks(BackgroundTaskStatus.Waiting))
                                                     .Union(_taskController.Value.GetProcessTasks(BackgroundTaskStatus.WaitingToExecute))
                                                     .Where(t => !t.ItemName.Contains(nameof(UpgradeServerByScheduledTimeTask))).ToList();

                if (backgroundTasks.Any())
                {
                    _taskManager.Write("Maintenance Mode Waiting finished - (" +
                        string.Join(", ", backgroundTasks.Select(t => t.ItemName)) + ")");
                    serverFound = true;
                    Thread.Sleep(5000);
                }
                else
                {
                    serverFound = false;
                }
            } while (serverFound);
        }
    }
}

#pragma warning restore CS1591
