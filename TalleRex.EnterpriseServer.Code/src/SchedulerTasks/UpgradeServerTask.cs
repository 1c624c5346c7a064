/*
 * Upgrades the machines named by the SERVER_ID parameter immediately. "All" selects every
 * available machine, "EsTo2.0" only the scheduler machine (PrimaryServerId 0), and anything else a
 * comma-separated list of PrimaryServerId values. Remote non-Azure machines are upgraded on
 * concurrent sub-thread tasks, and the scheduler machine is upgraded last under a separate
 * UPDATE_SERVER_WITH_SCHEDULER task, through DoUpgrade or an Azure deploy update. The schedule is
 * then deleted and the dashboard flagged for refresh, with no version check and no
 * maintenance-mode changes.
 */
#pragma warning disable CS1591

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    using TalleRex.Base.Defer;
    using TalleRex.EnterpriseServer.Base.Scheduling;
    using TalleRex.EnterpriseServer.Base.Tasks;
    using TalleRex.EnterpriseServer.Code.Packages;
    using TalleRex.EnterpriseServer.Code.Scheduling;
    using TalleRex.EnterpriseServer.Code.System;
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Threading;
    using global::System.Threading.Tasks;
    using TalleRex.EnterpriseServer.Code.Tasks;

    public class UpgradeServerTask : SchedulerTask
    {
        private readonly Defer<IPackageController> _packageController;
        private readonly Defer<ISchedulerController> _schedulerController;
        private readonly Defer<ISystemController> _systemController;
        private readonly ITaskManager _taskManager;

        public UpgradeServerTask(
            Defer<ISystemController> systemController,
            Defer<ISchedulerController> schedulerController,
            Defer<IPackageController> packageController,
            ITaskManager taskManager)
        {
            _systemController = systemController;
            _schedulerController = schedulerController;
            _packageController = packageController;
            _taskManager = taskManager;
        }

        public override async Task DoWorkAsync()
        {
            // Nothing real is awaited; the upgrade runs on this thread with blocking waits.
            await Task.CompletedTask;
            _taskManager.Write("Start UpgradeServers");

            // SERVER_ID is read before the try block, so an exception while reading it escapes
            // this method instead of being logged by the catch below.
            var serverId = _taskManager.TopTask.GetParamValue("SERVER_ID").ToString();

            _taskManager.InitAsyncLocalGuid();

            var schedulerId = _taskManager.TopTask.ScheduleId;
            _taskManager.Write("Machine IDs to update: " + serverId);

            try
            {
                var verboseServerCheck = _systemController.Value.GetVerboseServerCheck();
                // Machines flagged UpdateUnavailable are removed before the ID filter, so a listed
                // ID whose machine is unavailable is skipped without a message.
                var serverComponents = _systemController.Value
                                                        .GetServerMachines(null, verboseServerCheck)
                                                        .Where(m => !m.UpdateUnavailable)
                                                        .ToArray();

                if (serverId == "EsTo2.0")
                {
                    serverComponents = serverComponents.Where(m => m.PrimaryServerId == 0).ToArray();
                }
                else if (serverId != "All")
                {
                    // For example, "2,5" keeps machines 2 and 5. A non-numeric or empty entry
                    // throws FormatException, which the outer catch logs, skipping schedule
                    // deletion.
                    var serverIds = serverId.Split(',').Select(s => Convert.ToInt32(s)).ToList();
                    serverComponents = serverComponents.Where(m => serverIds.Contains(m.PrimaryServerId)).ToArray();
                }

                _taskManager.Write(
                    "Machines to update: " + string.Join(", ", serverComponents.Select(m => m.Components.First().Name)));

                try
                {
                    var serverTasks = new List<Task>();

                    // Azure machines with a nonzero ID are not upgraded at all; only the scheduler
                    // machine has an Azure path below.
                    foreach (var machine in serverComponents.Where(m => m.PrimaryServerId != 0 && !m.IsAzure))
                    {
                        var server = machine.Components.First();
                        var serverTask = _taskManager.CreateSubThreadTask(() => _systemController.Value.DoUpgrade(machine.PrimaryServerId, server.Name, server.Description));
                        serverTask.Start();
                        serverTasks.Add(serverTask);
                    }

                    var schedulerComponent =
                        serverComponents.FirstOrDefault(m => m.PrimaryServerId == 0);

                    // With remote tasks and a scheduler machine both present, a fixed 60-second
                    // sleep replaces waiting, so remote failures are not observed here. Otherwise
                    // all remote tasks are awaited, and a failure arrives as AggregateException.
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

                        _taskManager.Write("Start updating " + serverName + " machine which has scheduler in new task. This task will be closed");
                        // The separate task shares this schedule ID and is disposed in finally
                        // even if the upgrade throws.
                        var schedulerTask = _taskManager.StartTask("SYSTEM", "UPDATE_SERVER_WITH_SCHEDULER", 0, 0, schedulerId, 0, -1, new List<BackgroundTaskParameter>());
                        try
                        {
                            _taskManager.InitAsyncLocalGuid();

                            _systemController.Value.SetSchedulerUpdateStartVersion(TalleRex.Base.Upgrade.UpgradeHelper.GetCurrentVersion());
                            // The flag is set to "1" only here, right before the scheduler
                            // machine's own upgrade.
                            _systemController.Value.SetIsSchedulerUpdating("1");
                            // An Azure scheduler machine updates through AzureDeploy with the
                            // Scheduler server type instead of DoUpgrade. btask.Wait wraps any
                            // failure in AggregateException, which the catch below absorbs.
                            var btask = !schedulerComponent.IsAzure
                                            ? _taskManager.CreateSubThreadTask(() => _systemController.Value.DoUpgrade(schedulerComponent.PrimaryServerId, serverName, null))
                                            : _taskManager.CreateSubThreadTask(() => Base.System.AzureDeploy.Instance.Update(TalleRex.Providers.Base.OS.ServerTypes.Scheduler));

                            btask.Start();
                            btask.Wait();
                        }
                        finally
                        {
                            schedulerTask?.Dispose();
                        }
                    }
                }
                catch (AggregateException ae)
                {
                    _taskManager.Write("Error UpgradeServers - Error while upgrade servers or scheduler:");
                    _taskManager.WriteError(ae);
                }

                // Deletion also runs after an absorbed AggregateException. Any other exception
                // skips it and the dashboard flag.
                _taskManager.Write($"Deleting schedule {_taskManager.TopTask.ScheduleId}.");
                _schedulerController.Value.DeleteSchedule(_taskManager.TopTask.ScheduleId);

                _systemController.Value.SetNeedUpdateDashboard("1");
            }
            catch (Exception ex)
            {
                _taskManager.Write("Error UpgradeServers:");
                _taskManager.WriteError(ex);
            }

            // Sits outside the try, so it is logged both on success and after a caught failure.
            _taskManager.Write("End UpgradeServers");
        }
    }
}

#pragma warning restore CS1591
