/*
 * Runs one poll cycle of a background task scheduler that several server instances share through
 * the database. Start gates each cycle: a circuit breaker, a one-time database readiness probe and
 * a 30-second cold-start window must all pass before the heartbeat, the master lease duties and
 * StartAsync run. StartAsync finishes any scheduler self-update and lifts automatic maintenance
 * mode. It then returns a lazy sequence from ScheduleTasks that grabs due schedules one at a time
 * under a lock, starts each as a thread and recurses until none is left. Maintenance mode picks
 * the branch, manual tasks get their own threads through RunBackgroundTask, and StopAllTasks sets
 * the stopping flag that the entry points check.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.Upgrade;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace TalleRex.EnterpriseServer.Code.Scheduling;

/// <summary>
/// Holds per-process polling state: readiness and cold-start flags, the heartbeat throttle, a
/// per-task count of threads started in this cycle, and the server lists carried from the update
/// check to the maintenance switch-off.
/// </summary>
public sealed class Scheduler
{
    /// <summary>
    /// Deferred controllers are built only when .Value is read, which WarmUpDependencies does on
    /// purpose during the cold-start window.
    /// </summary>
    public Scheduler(
        SecurityContext securityContext,
        Defer<ISchedulerController> schedulerController,
        Defer<ISystemController> systemController,
        Defer<ITaskController> taskController,
        Defer<IPackageController> packageController,
        Defer<IServiceScopeFactory> serviceScopeFactory,
        ITaskManager taskManager,
        ITaskInterruptionSingleton taskInterruptionSingleton,
        SchedulerCircuitBreaker circuitBreaker,
        SchedulerHeartbeat heartbeat)
    {
        _taskInterruptionSingleton = taskInterruptionSingleton;
        _securityContext = securityContext;
        _schedulerController = schedulerController;
        _systemController = systemController;
        _taskController = taskController;
        _packageController = packageController;
        _serviceScopeFactory = serviceScopeFactory;
        _taskManager = taskManager;
        _circuitBreaker = circuitBreaker;
        _heartbeat = heartbeat;
    }

    #region PublicMethods

    public void Start()
    {
        // Circuit breaker: if open, skip this poll cycle entirely to avoid
        // hammering a dead database.
        if (!_circuitBreaker.AllowRequest())
        {
            // The breaker decides whether this skip is logged; when it says no, the cycle is
            // dropped silently.
            if (_circuitBreaker.ShouldLogWarning())
            {
                WriteWarningEventLog(
                    $"Scheduler circuit breaker is open (state: {_circuitBreaker.State}). " +
                    $"Skipping poll cycle. Will retry after recovery timeout.");
            }
            return;
        }

        // Failures below, thrown or from the readiness probe, are recorded on the breaker, and
        // only a cycle that gets through scheduling records success. The grace-period returns
        // record neither, so they do not move the breaker.
        try
        {
            // Wait for database readiness on first run (service boot).
            // Only set _databaseReady = true when the DB is confirmed accessible.
            // If WaitForDatabaseReady times out, quit this poll cycle and retry on the next poll.
            if (!_databaseReady)
            {
                // WaitForDatabaseReady blocks this thread for up to 60 attempts with a 5-second
                // sleep after each failure, so about 300 seconds plus probe time before it gives
                // up. Once it succeeds, _databaseReady stays true and later cycles skip the probe.
                if (!WaitForDatabaseReady())
                {
                    _circuitBreaker.RecordFailure();
                    WriteWarningEventLog("Scheduler could not start - database not ready after timeout period.");
                    return; // DB not ready — quit, retry next poll cycle
                }

                _databaseReady = true;
            }

            // Cold-start grace period: right after a service restart, the database and
            // other services may not be fully initialized. Warm up all injected
            // dependencies first, then wait before enabling task execution.
            if (!_coldStartCompleted)
            {
                // _serviceStartTime is set when this object is built, so the window counts from
                // construction, and time spent in the readiness wait above counts toward it.
                // Example: a poll 12 s after construction logs 18s remaining and returns; the
                // first poll at or after 30 s goes on.
                var timeSinceStart = DateTimeOffset.UtcNow - _serviceStartTime;
                if (timeSinceStart < ColdStartGracePeriod)
                {
                    // Still in grace period — warm up dependencies but skip task execution
                    WarmUpDependencies();
                    WriteWarningEventLog(
                        $"Scheduler cold-start grace period: " +
                        $"{(ColdStartGracePeriod - timeSinceStart).TotalSeconds:F0}s remaining. " +
                        $"Skipping task execution until infrastructure is ready.");
                    return;
                }

                // Grace period complete — warm up dependencies one last time
                WarmUpDependencies();
                // Once set, later cycles skip the grace check and the warm-up entirely.
                _coldStartCompleted = true;
                WriteWarningEventLog("Scheduler cold-start grace period complete. Task execution enabled.");
            }

            // Heartbeat and master duties run on every poll cycle.
            PerformHeartbeatAndMasterDuties();

            // Schedule recurring tasks. Null threads are filtered out in StartAsync.
            _ = StartAsync().ToArray();

            // Success is recorded only after ToArray has enumerated StartAsync's sequence. That
            // enumeration is what actually grabs and starts schedules, because ScheduleTasks is a
            // lazy iterator.
            _circuitBreaker.RecordSuccess();
        }
        catch (Exception ex)
        {
            _circuitBreaker.RecordFailure();
            // Logs the inner exception first, then the outer one, to the Windows event log or the
            // console.
            WriteEventLog(
                $"Scheduler error (Start). {ex.InnerException?.Message}. {ex.InnerException?.StackTrace}. " +
                $"{ex.Message}. {ex.StackTrace}.", EventLogEntryType.Error);
        }
    }

    #endregion

    #region Inner methods

    /// <summary>
    /// Writes a heartbeat for this instance and, if this instance holds the master
    /// lease, performs master duties (dead instance recovery, reclaiming tasks).
    /// Writes are throttled by the heartbeat interval.
    /// </summary>
    private void PerformHeartbeatAndMasterDuties()
    {
        // _lastHeartbeatWrite starts at DateTime.MinValue, so the first call always passes. It is
        // updated before the write is tried, so a failing write is not tried again until a full
        // interval later.
        if (DateTime.UtcNow - _lastHeartbeatWrite < _heartbeat.HeartbeatInterval)
        {
            return; // Too soon — skip heartbeat write
        }
        _lastHeartbeatWrite = DateTime.UtcNow;

        try
        {
            // Every instance writes its heartbeat; only the one holding the master lease goes on
            // to recovery and purge work.
            _heartbeat.WriteHeartbeat(InstanceId);

            if (_heartbeat.TryAcquireMasterLease(InstanceId))
            {
                // This instance is the master — check for dead instances
                var deadInstances = _heartbeat.GetDeadInstances(InstanceId);
                // Dead instances are handled one by one. A throw here skips the remaining
                // instances, the stale-lock reclaim and the purge until the next interval, because
                // the catch is outside the loop.
                foreach (var deadInstanceId in deadInstances)
                {
                    _taskManager.WriteWarning(
                        $"Master scheduler detected dead instance {deadInstanceId}. Reclaiming tasks.");
                    _heartbeat.ReclaimTasksFromDeadInstance(deadInstanceId);
                }

                // Reclaim stale locks on schedules and tasks
                _heartbeat.ReclaimStaleLocks();

                // Purge completed tasks
                _taskManager.PurgeCompletedTasks();
            }
        }
        catch (Exception ex)
        {
            // Errors are logged and swallowed, so scheduling still runs in this cycle.
            _taskManager.WriteError(ex, "Error during heartbeat/master duties");
        }
    }

    public IEnumerable<Thread> StartAsync(bool isUnitTestScheduler = false)
    {
        // After StopAllTasks no new cycle starts, and the empty array lets Start's ToArray finish
        // at once.
        if (_isStopping)
        {
            return [];
        }

        // The scheduler's own security context is initialized with the fixed id 1 on every cycle;
        // background tasks instead get their owner's id in a scope of their own (see
        // RunBackgroundTask).
        _securityContext.Initialize(1);
        _isUnitTestScheduler = isUnitTestScheduler;
        // The counters are per cycle, so the in-memory additions only cover threads started within
        // this cycle, and the database count covers everything older.
        _runningTasksTemporaryCounters.Clear();

        // Order matters. CheckIfSchedulerUpdated clears the updating flag, deletes the update
        // schedule, stops upgrade tasks and fills the pending server lists, which can let
        // AutoDisableMaintenance's guards pass and switch maintenance off in the same cycle.
        CheckIfSchedulerUpdated();
        AutoDisableMaintenance();

        // The steps above run at once, but ScheduleTasks is an iterator, so no schedule is grabbed
        // until the caller enumerates the result.
        var threads = ScheduleTasks();

        // Filter out null threads — no thread is returned when no schedule task has started.
        var activeThreads = threads.Where(t => t != null);

        return activeThreads;
    }

    /// <summary>
    /// True while the task manager lists an active task for this schedule id; RunSchedule uses the
    /// same map to avoid starting a schedule twice.
    /// </summary>
    public bool IsScheduleActive(int scheduleId)
    {
        return _taskManager.GetActiveScheduledTasks().ContainsKey(scheduleId);
    }

    /// <summary>
    /// Schedule long tasks
    /// </summary>
    public IEnumerable<Thread> ScheduleTasks()
    {
        // Starts with no excluded schedules and with manual tasks enabled.
        return ScheduleTasks([], true);
    }

    /// <summary>
    /// Iterator that grabs one due schedule at a time and recurses until nothing more can be
    /// started. The lock is held across each yield and through the recursion. Monitor is reentrant,
    /// so the recursive call on the same thread takes it again without blocking. Manual tasks are
    /// started by the first call of a cycle only, not by its recursive calls.
    /// </summary>
    private IEnumerable<Thread> ScheduleTasks(int[] excludedSchedules, bool runManualTasks)
    {
        // Checked again on every recursion, so a stop takes effect between grabs.
        if (_isStopping)
        {
            yield break;
        }

        // Runs before the mode switch, so stopping, faulted and paused tasks are handled in every
        // maintenance mode and on every recursive call.
        StopManualTasks();

        // Read afresh on each call, so a mode change takes effect at the next recursion.
        var maintenanceMode = _systemController.Value.GetMaintenanceMode();

        switch (maintenanceMode)
        {
            case MaintenanceMode.Off:
                if (runManualTasks)
                {
                    // Manual tasks are started outside the lock; each gets its own thread, and
                    // those threads are not returned to the caller.
                    RunManualTasks();
                }
                lock (_lockObject)
                {
                    var recursive = false;
                    // GrabNextSchedule claims a due schedule for this instance in the database,
                    // skipping the excluded ids, and GetNextSchedule reads back what was claimed.
                    // The finally block releases the claim once the iterator moves past the yield,
                    // before the recursive call grabs the next one.
                    if (_schedulerController.Value.GrabNextSchedule(InstanceId, DateTimeOffset.Now, excludedSchedules))
                    {
                        try
                        {
                            NextSchedule = _schedulerController.Value.GetNextSchedule(InstanceId);
                            // A claimed schedule whose NextRun is still ahead is released without
                            // running, and recursive stays false, so the cycle ends.
                            if (NextSchedule != null && NextSchedule.ScheduleInfo.NextRun <= DateTimeOffset.Now)
                            {
                                // -1 marks an unlimited task. With MaxNumberOfSimultaneousTasks of
                                // 0 the test below is -1 < 0, so the schedule runs and no counter
                                // is kept.
                                int runningTasksCount = -1;

                                if (NextSchedule.Task.MaxNumberOfSimultaneousTasks > 0)
                                {
                                    runningTasksCount = _taskController.Value.GetActiveScheduleTasks(NextSchedule.Task.TaskId).Count;
                                    // The database count can lag behind threads started moments
                                    // ago. The in-memory counter adds them. For example, with a
                                    // limit of 3 and 1 active in the database, the first grab
                                    // stores 0, runs and raises it to 1. The next grab sees 1 + 1
                                    // = 2, which is below 3, so it runs.
                                    if (_runningTasksTemporaryCounters.TryGetValue(NextSchedule.Task.TaskId, out int innerCount))
                                    {
                                        runningTasksCount += innerCount;
                                    }
                                    else
                                    {
                                        // The first grab of a task in this cycle seeds its counter
                                        // at 0, so later grabs in the same cycle add to the
                                        // database count.
                                        _runningTasksTemporaryCounters[NextSchedule.Task.TaskId] = 0;
                                    }
                                }

                                if (runningTasksCount < NextSchedule.Task.MaxNumberOfSimultaneousTasks)
                                {
                                    var thread = RunNextSchedule(null);
                                    // Only limited tasks are counted. The counter is raised before
                                    // the thread is handed out, so the next recursion already sees
                                    // it.
                                    if (runningTasksCount >= 0)
                                    {
                                        _runningTasksTemporaryCounters[NextSchedule.Task.TaskId]++;
                                    }
                                    yield return thread;
                                    // A null thread (schedule already active, update failed or
                                    // error) ends the cycle here instead of recursing.
                                    if (thread != null)
                                    {
                                        recursive = true;
                                    }
                                }
                                else
                                {
                                    // At its limit the schedule joins the exclusion list and the
                                    // recursion tries the next due one. Example: with a limit of 2
                                    // and 2 active in the database, schedule 7 is excluded and
                                    // later grabs skip it for the rest of this cycle.
                                    Array.Resize(ref excludedSchedules, excludedSchedules.Length + 1);
                                    excludedSchedules[^1] = NextSchedule.ScheduleInfo.ScheduleId;
                                    recursive = true;
                                }
                            }
                        }
                        finally
                        {
                            _schedulerController.Value.ReleaseSchedule(InstanceId);
                        }
                    }
                    // The recursive call passes false so manual tasks are not started again, and
                    // passes the exclusions on, so they only grow within a cycle.
                    if (recursive)
                    {
                        foreach (var thread in ScheduleTasks(excludedSchedules, false))
                        {
                            yield return thread;
                        }
                    }
                }

                break;
            case MaintenanceMode.On:
                // In On mode every running task is stopped on each poll. Once no task is running,
                // faulted, stopping, paused or resuming, the mode moves to Idle. No schedule is
                // grabbed in this mode.
                StopAllRunningTasks();
                if (!_taskController.Value.GetProcessTasks(BackgroundTaskStatus.Running)
                                           .Union(_taskController.Value.GetProcessTasks(BackgroundTaskStatus.Faulted))
                                           .Union(_taskController.Value.GetProcessTasks(BackgroundTaskStatus.Stopping))
                                           .Union(_taskController.Value.GetProcessTasks(BackgroundTaskStatus.Paused))
                                           .Union(_taskController.Value.GetProcessTasks(BackgroundTaskStatus.Resuming)).Any())
                {
                    _systemController.Value.SetMaintenanceMode(MaintenanceMode.Idle);
                }
                // Yields a single null, which StartAsync filters out, so the caller gets no
                // threads.
                yield return null;

                break;
            case MaintenanceMode.Idle:
                lock (_lockObject)
                {
                    var recursive = false;
                    // Idle mode grabs without an exclusion list and runs only the two update and
                    // encrypt schedule tasks. Any other due schedule is released without running,
                    // and since no thread started, the cycle ends there.
                    if (_schedulerController.Value.GrabNextSchedule(InstanceId, DateTimeOffset.Now))
                    {
                        try
                        {
                            NextSchedule = _schedulerController.Value.GetNextSchedule(InstanceId);
                            if (NextSchedule != null && NextSchedule.ScheduleInfo.NextRun <= DateTimeOffset.Now &&
                                (NextSchedule.ScheduleInfo.TaskId == "SCHEDULE_TASK_UPDATE_SERVERS" ||
                                 NextSchedule.ScheduleInfo.TaskId == "SCHEDULE_TASK_ENCRYPT_DATABASE"))
                            {
                                var thread = RunNextSchedule(null);

                                yield return thread;
                                if (thread != null)
                                {
                                    recursive = true;
                                }
                            }
                        }
                        finally
                        {
                            _schedulerController.Value.ReleaseSchedule(InstanceId);
                        }
                    }
                    if (recursive)
                    {
                        // Recursion goes through the public overload, which starts with an empty
                        // exclusion list and rereads the mode, so a switch to Off in between
                        // resumes normal scheduling.
                        foreach (var thread in ScheduleTasks())
                        {
                            yield return thread;
                        }
                    }
                }

                break;
            default:
                // A mode outside the three handled ones throws during enumeration, which happens
                // inside Start's try, so it is logged and recorded as a breaker failure.
                throw new ArgumentOutOfRangeException();
        }
    }

    private void CheckIfSchedulerUpdated()
    {
        try
        {
            // The updating flag is a string. Anything other than "1" means no update is in
            // progress, and nothing else in this method runs.
            if (_systemController.Value.GetIsSchedulerUpdating() != "1")
            {
                return;
            }

            var availableVersion = UpgradeHelper.GetLatestCynedexVersionNumber(_systemController.Value.GetProxySettings());
            var currentVersion = UpgradeHelper.GetCurrentVersion();

            _taskManager.Write($"Waiting for Scheduler ({currentVersion}) that is updating to latest ({availableVersion})");

            // When the available version equals the running one, the update completes unless a
            // remote component still reports another version. The unit-test scheduler skips both
            // the version match and that component check.
            if (availableVersion == currentVersion || _isUnitTestScheduler)
            {
                // Version number match (or unit test) — but check if any remote component
                // is still on a different version.
                if (!_isUnitTestScheduler && _systemController.Value.AnyComponentDifferentVersion())
                {
                    _taskManager.Write($"ES updated to {currentVersion}, waiting for remote servers to complete their updates.");
                    return; // Don't remove upgrade tasks yet
                }
            }
            else
            {
                // Chocolatey reports a different version. Keep waiting while remote
                // components differ or the scheduler is still on its start version;
                // otherwise treat the update as complete.
                string? startVersion = _systemController.Value.GetSchedulerUpdateStartVersion();
                // isStillInFlight is true when no start version is recorded or the running version
                // differs from it, and only then does the mismatch branch treat the update as
                // complete. Example: with start A, running A and available B it waits; with start
                // A, running B, available C and all components in sync it completes.
                bool isStillInFlight = string.IsNullOrEmpty(startVersion) || currentVersion != startVersion;

                if (_systemController.Value.AnyComponentDifferentVersion())
                {
                    _taskManager.Write($"Remote servers still finishing their updates (ES: {currentVersion}, Chocolatey: {availableVersion}) — waiting.");
                    return;
                }

                if (!isStillInFlight)
                {
                    _taskManager.Write($"Chocolatey reports {availableVersion} but scheduler is still on {currentVersion} (update in progress) — waiting.");
                    return;
                }

                _taskManager.Write($"Chocolatey reports {availableVersion} but all components are in sync on {currentVersion} — treating update as complete.");
            }

            // On completion, running UPDATE_SERVER_WITH_SCHEDULER tasks each get a success line
            // and are stopped first.
            var updateServerWithSchedulerTasks =
                _taskController.Value.GetProcessTasks(BackgroundTaskStatus.Running)
                    .Where(t => t.TaskName == "UPDATE_SERVER_WITH_SCHEDULER");
            foreach (var task in updateServerWithSchedulerTasks)
            {
                _taskManager.Write(task.Guid, "Scheduler successfully updated");
                _taskManager.StopTask(task.TaskId);
            }

            // The upgrade tasks are listed before the schedule and flags change. They are stopped
            // at the end of the method, after their log lines are written.
            List<BackgroundTask> currentUpgradeTasks = _taskController.Value.GetProcessTasks(BackgroundTaskStatus.Running)
                .Where(t => UpgradeTaskNames.IsUpgradeTask(t.ItemName) == true).ToList();

            ScheduleInfo? updateServersSchedule = _schedulerController.Value.GetSchedulerByTask("SCHEDULE_TASK_UPDATE_SERVERS");
            if (updateServersSchedule != null)
            {
                _schedulerController.Value.DeleteSchedule(updateServersSchedule.ScheduleId);
            }

            // Clearing the updating flag lets AutoDisableMaintenance act on a later call; it
            // returns early while the flag is "1".
            _systemController.Value.SetIsSchedulerUpdating("0");
            _systemController.Value.SetNeedUpdateDashboard("1");

            // The servers are split by UpdateUnavailable into the two lists that
            // AutoDisableMaintenance passes when it switches maintenance off. A null array from
            // the controller gives two empty lists.
            ServerMachine[]? serverMachines = _systemController.Value.GetServerMachines(null, true);

            _pendingSuccessServers = serverMachines?.Where(m => m.UpdateUnavailable == false).ToList() ?? [];
            _pendingFailedServers = serverMachines?.Where(m => m.UpdateUnavailable == true).ToList() ?? [];

            foreach (var task in currentUpgradeTasks)
            {
                // Read for each task, so while the auto-disable flag is "1", every upgrade task
                // log gets the unreachable servers and then the maintenance-off line.
                if (_systemController.Value.GetIsMaintenanceAutoDisabled() == "1")
                {
                    // Push the failed server list onto the task log before the
                    // maintenance message, so the missing server(s) are visible.
                    if (_pendingFailedServers.Count > 0)
                    {
                        // A server with no components, or with a null components list, shows as
                        // Unknown.
                        var failedNames = string.Join(", ",
                            _pendingFailedServers.Select(s => s.Components?.FirstOrDefault()?.Name ?? "Unknown"));
                        _taskManager.Write(task.Guid,
                            $"Post-update check: {_pendingFailedServers.Count} server(s) unreachable after update: {failedNames}");
                    }

                    _taskManager.Write(task.Guid, "Maintenance Mode - Off");
                }
                // Update servers tasks close with End UpgradeServers, and every other upgrade task
                // closes with End UpgradeServerByScheduledTimeTask.
                _taskManager.Write(task.Guid, task.ItemName == "Update servers" ? "End UpgradeServers" : "End UpgradeServerByScheduledTimeTask");
                _taskManager.StopTask(task.TaskId);
            }
        }
        catch (Exception ex)
        {
            // Errors are logged and swallowed, so the cycle still goes on to
            // AutoDisableMaintenance and scheduling.
            _taskManager.WriteError(ex: ex, methodName: "Error when CheckIfSchedulerUpdated");
        }
    }

    /// <summary>
    /// AutoDisables maintenance mode and creates necessary tasks
    /// </summary>
    private void AutoDisableMaintenance()
    {
        try
        {
            // Only if the flag is set
            if (_systemController.Value.GetIsMaintenanceAutoDisabled() == "0")
            {
                return;
            }

            // Don't act while the scheduler is actively updating
            if (_systemController.Value.GetIsSchedulerUpdating() == "1") { return; }

            // Guard: don't act while upgrade schedule or tasks still exist
            ScheduleInfo? upgradeSchedule = _schedulerController.Value.GetSchedulerByTask("SCHEDULE_TASK_UPDATE_SERVERS");
            // A remaining update schedule or running upgrade task means the update is not
            // finished, so the flag stays set and the check repeats on the next cycle.
            if (upgradeSchedule != null) { return; }
            if (_taskController.Value.GetProcessTasks(BackgroundTaskStatus.Running).Exists(t => UpgradeTaskNames.IsUpgradeTask(t.ItemName))) { return; }

            // Only Idle is switched off here. In Off mode the leftover lists and the flag are
            // cleared; in On mode nothing changes, and the flag waits until the mode reaches Idle.
            var currentMaintenanceMode = _systemController.Value.GetMaintenanceMode();
            if (currentMaintenanceMode != MaintenanceMode.Idle)
            {
                // Maintenance already off — just clear the pending state and the flag
                if (currentMaintenanceMode == MaintenanceMode.Off)
                {
                    _pendingSuccessServers = null;
                    _pendingFailedServers = null;
                    _systemController.Value.SetIsMaintenanceAutoDisabled("0");
                }
                return;
            }

            // Switch maintenance off with the collected server results
            _systemController.Value.SetMaintenanceMode(MaintenanceMode.Off, _pendingSuccessServers, _pendingFailedServers);
            // The lists passed above are null when CheckIfSchedulerUpdated has not filled them
            // since this object was created. They are cleared after use so a later switch does not
            // report them again.
            _pendingSuccessServers = null;
            _pendingFailedServers = null;
            _systemController.Value.SetIsMaintenanceAutoDisabled("0");
            _systemController.Value.SetNeedUpdateDashboard("1");
        }
        catch (Exception ex)
        {
            // Errors are logged and swallowed; the flag stays as it was, so the next cycle tries
            // again.
            _taskManager.WriteError(ex: ex, methodName: "Error when AutoDisableMaintenance");
        }
    }

    private void StopManualTasks()
    {
        // Stopping and faulted tasks are stopped with both extra flags set; paused tasks go
        // through PauseTask instead.
        var cancelTasks =
            _taskController.Value.GetProcessTasks(BackgroundTaskStatus.Stopping)
                .Union(_taskController.Value.GetProcessTasks(BackgroundTaskStatus.Paused))
                .Union(_taskController.Value.GetProcessTasks(BackgroundTaskStatus.Faulted));
        foreach (BackgroundTask backgroundTask in cancelTasks)
        {
            if (backgroundTask.Status == BackgroundTaskStatus.Paused)
            {
                _taskManager.PauseTask(backgroundTask.TaskId);
            }
            else
            {
                _taskManager.StopTask(backgroundTask.TaskId, true, true);
            }
        }
    }

    private void StopAllRunningTasks()
    {
        var runningTasks = _taskController.Value.GetProcessTasks(BackgroundTaskStatus.Running);
        foreach (BackgroundTask backgroundTask in runningTasks)
        {
            // Unlike StopManualTasks, this passes only one extra flag to StopTask.
            _taskManager.StopTask(backgroundTask.TaskId, true);
        }
    }

    private void RunManualTasks()
    {
        // Tasks in Starting state form the queue, including those reset by RestartAllRunTasks
        // after a restart.
        var manualTasks = _taskController.Value.GetProcessTasks(BackgroundTaskStatus.Starting);
        foreach (BackgroundTask task in manualTasks)
        {
            // Each task runs on a dedicated highest-priority thread that is neither tracked nor
            // joined here.
            Thread thread = new(() =>
            {
                // The async-local Guid is set inside the new thread, so RunBackgroundTask reads
                // this thread's Guid and stores it on the task.
                _taskManager.InitAsyncLocalGuid(true);
                _taskManager.AddTaskThread();
                RunBackgroundTask(task);
            }) { Priority = ThreadPriority.Highest };
            thread.Start();
        }
    }

    private void RunBackgroundTask(BackgroundTask backgroundTask)
    {
        bool stopped = false;
        SchedulerJob? objSchedulerJob = null;
        try
        {
            // With no package owner or no schedule the method returns at once, but the finally
            // block still marks the task complete.
            var userId = _packageController.Value.GetPackageOwner(backgroundTask.PackageId)?.UserId;
            if (!userId.HasValue)
            {
                return;
            }

            objSchedulerJob = _schedulerController.Value.GetScheduleComplete(backgroundTask.ScheduleId);
            if (objSchedulerJob == null)
            {
                return;
            }

            // The task is stored as Running with this thread's Guid before any work starts.
            backgroundTask.Guid = _taskManager.AsyncLocalGuid;
            backgroundTask.Status = BackgroundTaskStatus.Running;
            _taskController.Value.UpdateTaskAndRemoveIfNeed(backgroundTask, true);

            // A fresh scope per run gives the task its own SecurityContext, initialized with the
            // package owner's id, plus its own scoped services; the scope is disposed when the
            // method ends.
            using var scope = _serviceScopeFactory.Value.CreateScope();
            scope.ServiceProvider.GetService<SecurityContext>().Initialize(userId.Value);

            // The task type comes from the schedule's task definition and is built through the
            // scope's provider, so its constructor dependencies come from that scope.
            SchedulerTask objTask = (SchedulerTask)scope.ServiceProvider.CreateInstance(objSchedulerJob.Task.TaskType);

            // The telemetry operation is named after the schedule's task id, or the item name when
            // there is no task; it ends when the method returns.
            using var operation = scope.ServiceProvider.GetService<TelemetryClient>()
                .StartOperation<RequestTelemetry>(objSchedulerJob.Task?.TaskId ?? backgroundTask.ItemName);

            // Wrap task execution in retry loop for infrastructure resilience.
            // If DB/SQL/network drops mid-run, the task retries from scratch
            // instead of dying and abandoning all subsequent servers.
            InfrastructureRetryHelper.ExecuteWithRetry(
                () =>
            {
                // Each attempt runs DoWorkAsync from the start and blocks this thread until it
                // finishes. There are at most 10 attempts, and the warning text below repeats that
                // limit, so both change together.
                objTask.DoWorkAsync().GetAwaiter().GetResult();
            },
                maxAttempts: 10,
                onRetry: (ex, attempt) =>
                {
                    _taskManager.WriteWarning(
                        $"Background task '{backgroundTask.ItemName}' infrastructure failure " +
                        $"(attempt {attempt}/{10}): {ex.GetType().Name} — {ex.Message}. Retrying...");
                });
        }
        catch (OperationCanceledException)
        {
            // Cancellation is caught first so it is not logged as an error or rescheduled.
            stopped = true;
        }
        catch (Exception ex) when (InfrastructureRetryHelper.IsInfrastructureFailure(ex))
        {
            // Retries exhausted — reschedule and let the background scheduler pick it up later
            _taskManager.WriteError(ex,
                "Infrastructure failure during background task — retries exhausted, will reschedule");
            // objSchedulerJob is still null if the failure came before it was loaded, and
            // TryRescheduleAfterFailure then does nothing.
            TryRescheduleAfterFailure(objSchedulerJob);
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex: ex, methodName: "Error executing scheduled task RunBackgroundTask");
        }
        finally
        {
            // The task is left uncompleted only when it was cancelled while the scheduler is
            // stopping. It stays as it is in the database, where RestartAllRunTasks can reset it
            // on the next start if it is still Running or Waiting.
            if (!stopped || !_isStopping)
            {
                _taskManager.CompleteTask(backgroundTask);
            }
        }
    }

    private Thread RunNextSchedule(object obj)
    {
        // Reads the shared NextSchedule field that ScheduleTasks set under the lock; a null field
        // yields no thread.
        if (NextSchedule != null)
        {
            return RunSchedule(NextSchedule);
        }
        else
        {
            return null;
        }
    }

    private Thread RunSchedule(SchedulerJob schedule)
    {
        try
        {
            // A one-time schedule is disabled before it runs so it is not grabbed again;
            // TryRescheduleAfterFailure enables it again after an infrastructure failure.
            if (schedule.ScheduleInfo.ScheduleType == ScheduleType.OneTime)
            {
                schedule.ScheduleInfo.Enabled = false;
            }

            // LastRun is stamped only when no task for this schedule is active.
            if (!_taskManager.GetActiveScheduledTasks().ContainsKey(schedule.ScheduleInfo.ScheduleId))
            {
                schedule.ScheduleInfo.LastRun = DateTime.Now;
            }

            bool updateFailed = false;
            // updateFailed is set for a negative result or after the retries run out. A negative
            // result sets the flag without throwing, so it is not retried; transient SQL errors
            // only log a warning and retry.
            SqlRetryHelper.ExecuteWithRetry(
                () =>
                {
                    int updateResult = _schedulerController.Value.UpdateSchedule(schedule.ScheduleInfo, true);
                    if (updateResult < 0)
                    {
                        string result = $"Scheduler '{schedule.ScheduleInfo.ScheduleId}' was not updated due to error:{updateResult}.";
                        _taskManager.WriteError(result);
                        updateFailed = true;
                    }
                },
                onRetry: (ex, attempt) =>
                    _taskManager.WriteWarning(
                        $"Transient SQL error updating schedule {schedule.ScheduleInfo.ScheduleId}, retry {attempt}: {ex.Message}"),
                onPermanentFailure: ex =>
                {
                    _taskManager.WriteError($"Permanent SQL error updating schedule {schedule.ScheduleInfo.ScheduleId}: {ex.Message}");
                    updateFailed = true;
                });

            if (updateFailed)
            {
                _taskManager.WriteError("Schedule was not run. " + schedule.Task?.TaskId);
                return null;
            }

            // Checked again after the update, so a schedule that became active in between is not
            // started twice, and null is returned instead.
            if (!_taskManager.GetActiveScheduledTasks().ContainsKey(schedule.ScheduleInfo.ScheduleId))
            {
                // Every run gets the same semaphore of 50 permits and a callback that reads
                // _isStopping, so a stop requested later can be seen by the running schedule.
                schedule.GlobalTaskSemaphore = _globalTaskSemaphore;
                return schedule.Run(() => _isStopping);
            }
        }
        catch (Exception ex)
        {
            try
            {
                // Logging is wrapped as well, so a failing logger cannot throw out of RunSchedule.
                _taskManager.WriteError($"RunSchedule Error : {ex.Message}");
            }
            catch (Exception)
            {
                // Ignored
            }
        }

        return null;
    }

    public void RestartAllRunTasks()
    {
        try
        {
            // Uses the same blocking probe as Start, but does not set _databaseReady or touch the
            // circuit breaker.
            if (!WaitForDatabaseReady())
            {
                WriteWarningEventLog("RestartAllRunTasks skipped - database not ready after timeout period.");
                return;
            }

            // ToList takes the set once, so the child lookup below searches the same snapshot
            // while its entries are being changed.
            var runningTasks =
                _taskController.Value.GetProcessTasks(BackgroundTaskStatus.Running)
                    .Union(_taskController.Value.GetProcessTasks(BackgroundTaskStatus.Waiting)).ToList();
            foreach (var backgroundTask in runningTasks)
            {
                // Update tasks and tasks with no schedule are not restarted. Every other task goes
                // back to Starting, which RunManualTasks picks up on the next cycle in Off mode.
                if (backgroundTask.TaskName != "UPDATE_SERVER_WITH_SCHEDULER" &&
                    backgroundTask.ItemName != "UpgradeServerByScheduledTimeTask" &&
                    backgroundTask.ItemName != "Update servers" &&
                    backgroundTask.ScheduleId > 0)
                {
                    backgroundTask.Status = BackgroundTaskStatus.Starting;
                    try
                    {
                        // Child rows share the parent's Guid and have ScheduleId 0; they are
                        // deleted so the restarted parent begins without them. A delete error is
                        // logged, and the parent is still reset.
                        foreach (var childTask in runningTasks.Where(o => o.Guid == backgroundTask.Guid && o.ScheduleId == 0))
                        {
                            _taskController.Value.DeleteBackgroundTask(childTask.Id);
                        }
                    }
                    catch (Exception ex)
                    {
                        WriteWarningEventLog($"DeleteChildTasks error. {ex}");
                    }
                    _taskController.Value.UpdateTaskAndRemoveIfNeed(backgroundTask, true);
                }
            }
        }
        catch (Exception ex)
        {
            // Any error ends the whole pass, so tasks after the failing one stay as they were.
            WriteWarningEventLog($"RestartAllRunTasks error. {ex?.InnerException?.Message}. {ex?.InnerException?.StackTrace}. {ex?.Message}. {ex?.StackTrace}.");
        }
    }

    private void WriteWarningEventLog(string message) => WriteEventLog(message, EventLogEntryType.Warning);

    // Where the event log cannot be written (off Windows there is none), the entry goes to the console.
    private static void WriteEventLog(string message, EventLogEntryType type)
    {
        try
        {
            using EventLog eventLog = new("TalleRex") { Source = "TalleRex" };
            // Each call opens and disposes its own EventLog handle; if writing fails for any
            // reason, the catch sends the entry to the console.
            eventLog.WriteEntry(message, type);
        }
        catch
        {
            Console.WriteLine($"{type}: {message}");
        }
    }

    #endregion

    #region Dependencies

    private readonly ITaskInterruptionSingleton _taskInterruptionSingleton;
    private readonly Defer<IPackageController> _packageController;
    private readonly Defer<ISchedulerController> _schedulerController;
    private readonly SecurityContext _securityContext;
    private readonly Defer<IServiceScopeFactory> _serviceScopeFactory;
    private readonly Defer<ISystemController> _systemController;
    private readonly Defer<ITaskController> _taskController;
    private readonly ITaskManager _taskManager;
    private readonly SchedulerCircuitBreaker _circuitBreaker;
    private readonly SchedulerHeartbeat _heartbeat;

    // Multi-server: Instance ID is resolved lazily on first use, not in the constructor.
    private readonly object _lockObject = new();
    /// <summary>
    /// _instanceId stays null until InstanceId is read, and StopAllTasks uses that to tell whether
    /// this object ever resolved its id.
    /// </summary>
    private int? _instanceId;

    /// <summary>
    /// Attempts to reschedule a schedule after an infrastructure failure.
    /// Sets the next run to 10 minutes from now so it gets picked up on a later poll cycle.
    /// </summary>
    private void TryRescheduleAfterFailure(SchedulerJob schedule)
    {
        // A null job means the failure happened before the schedule was loaded, so there is
        // nothing to reschedule.
        if (schedule == null)
        {
            return;
        }

        try
        {
            if (schedule.ScheduleInfo.ScheduleType == ScheduleType.OneTime)
            {
                schedule.ScheduleInfo.Enabled = true;
            }

            // Example: a failure at time T sets NextRun to T plus 10 minutes, local time.
            // UpdateSchedule is called with false here, whereas RunSchedule passes true.
            schedule.ScheduleInfo.NextRun = DateTime.Now.AddMinutes(10);
            _schedulerController.Value.UpdateSchedule(schedule.ScheduleInfo, false);

            _taskManager.WriteWarning(
                $"Schedule '{schedule.ScheduleInfo.ScheduleName}' rescheduled to {schedule.ScheduleInfo.NextRun:G} after infrastructure failure.");
        }
        catch (Exception rescheduleEx)
        {
            // If rescheduling itself fails, the error is only logged and the schedule is left as
            // RunSchedule stored it.
            _taskManager.WriteError(rescheduleEx,
                $"Failed to reschedule '{schedule.ScheduleInfo.ScheduleName}' after infrastructure failure. " +
                "Task will be recovered on next service restart.");
        }
    }

    /// <summary>
    /// Resolved on first read from the scheduler controller and cached for the object's lifetime;
    /// if the call throws, the next read tries again.
    /// </summary>
    private int InstanceId => _instanceId ??= _schedulerController.Value.GetSchedulerInstanceId();

    #endregion

    #region Properties

    /// <summary>
    /// Shared between ScheduleTasks, which sets it under the lock, and RunNextSchedule, which reads
    /// it.
    /// </summary>
    public SchedulerJob NextSchedule;
    /// <summary>
    /// Set only by StopAllTasks and never cleared in this class, so a stopped scheduler stays
    /// stopped.
    /// </summary>
    private bool _isStopping;
    private bool _isUnitTestScheduler;
    private bool _databaseReady;
    private DateTimeOffset _serviceStartTime = DateTimeOffset.UtcNow;
    private bool _coldStartCompleted;
    private DateTime _lastHeartbeatWrite = DateTime.MinValue; // Initialize to min so first heartbeat fires immediately

    /// <summary>
    /// Grace period after service start before the scheduler begins executing tasks.
    /// During this window, dependencies are warmed up and infrastructure is stabilizing.
    /// </summary>
    private static readonly TimeSpan ColdStartGracePeriod = TimeSpan.FromSeconds(30);

    private readonly SemaphoreSlim _globalTaskSemaphore = new(50, 50); // 50 max scheduled tasks in parallel
    /// <summary>
    /// Maps a task id to the threads started for it in this cycle; StartAsync clears it at the
    /// start of each cycle.
    /// </summary>
    private Dictionary<string, int> _runningTasksTemporaryCounters = new();

    /// <summary>
    /// Server results collected after an update.
    /// Populated in CheckIfSchedulerUpdated(), consumed in AutoDisableMaintenance().
    /// Empty list = no servers in that group.
    /// </summary>
    private IReadOnlyList<ServerMachine>? _pendingSuccessServers;
    private IReadOnlyList<ServerMachine>? _pendingFailedServers;

    #endregion

    private bool WaitForDatabaseReady()
    {
        const int maxAttempts = 60;
        const int sleepMilliseconds = 5000;

        const int targetMigrationVersion = 3399;
        // Any exception fails the attempt, including the migration check's own throw, and is
        // followed by a 5-second sleep; success returns at once.
        for (int attempt = 0; attempt < maxAttempts; attempt++)
        {
            try
            {
                using (var scope = _serviceScopeFactory.Value.CreateScope())
                {
                    var configuration = scope.ServiceProvider.GetService<IConfiguration>();
                    // AzureConnection wins over EnterpriseServer, and when it is missing or empty,
                    // the EnterpriseServer string is used.
                    var connectionString = configuration?.GetConnectionString("AzureConnection")
                                        ?? configuration?.GetConnectionString("EnterpriseServer");

                    // Probe dbo.Versions.MAX(Version)
                    long currentVersion;
                    using (var connection = new SqlConnection(!string.IsNullOrEmpty(connectionString)
                                                                ? connectionString
                                                                : configuration?.GetConnectionString("EnterpriseServer")))
                    {
                        connection.Open();
                        using var cmd = connection.CreateCommand();
                        cmd.CommandText = "SELECT ISNULL(MAX([Version]),0) FROM dbo.Versions";
                        var val = cmd.ExecuteScalar();
                        // ISNULL already turns an empty table into 0, and a null or DBNull result
                        // is also read as 0, which then fails the check below.
                        currentVersion = (val == null || val == DBNull.Value) ? 0L : Convert.ToInt64(val);
                    }

                    // Determine target migration from disk
                    var fromDisk = GetLatestMigrationVersion();

                    // Require migrations to be complete enough before scheduler starts
                    if (currentVersion < targetMigrationVersion)
                    {
                        // Throwing here routes into the catch, so a database below the target
                        // version counts as a failed attempt.
                        throw new Exception($"Migrations not yet at {targetMigrationVersion} (current {currentVersion})");
                    }

                    // If we know the latest on disk and we're behind it, give MigrationManager more time
                    if (fromDisk > 0 && currentVersion < fromDisk)
                    {
                        // Being behind the highest migration found on disk costs one extra
                        // 30-second wait, after which the method still returns true. A 0 from
                        // GetLatestMigrationVersion skips this wait.
                        Thread.Sleep(TimeSpan.FromSeconds(30));
                    }
                }

                if (attempt > 0)
                {
                    // Counts only the sleeps: success on the fourth attempt (attempt 3) logs 15
                    // seconds.
                    WriteWarningEventLog($"Scheduler database ready after {attempt * 5} seconds.");
                }

                return true;
            }
            catch (Exception ex)
            {
                if (attempt == 0)
                {
                    // Only the first failure is logged, so a long wait writes one entry, not one
                    // per attempt.
                    WriteWarningEventLog($"Scheduler waiting for database to be ready... ({ex.Message})");
                }

                Thread.Sleep(sleepMilliseconds);
            }
        }

        // 60 attempts times 5 seconds gives the 300 seconds in this message.
        WriteWarningEventLog($"Scheduler timeout waiting for database after {maxAttempts * 5} seconds.");
        return false;
    }

    // Finds the highest migration number via reflection without creating
    // a hard dependency. Returns 0 if unavailable.
    private static long GetLatestMigrationVersion()
    {
        try
        {
            // Looks the type up by assembly-qualified name. A missing type, a missing method or
            // any throw gives 0.
            var t = Type.GetType("TalleRex.EnterpriseServer.DataBase.MigrationManager, TalleRex.EnterpriseServer.DataBase", throwOnError: false);
            if (t == null) return 0L;
            var m = t.GetMethod("GetLatestMigrationNumber", BindingFlags.Public | BindingFlags.Static);
            if (m == null) return 0L;
            var res = m.Invoke(null, null);
            // A result that is not a long is converted, and if the conversion fails, the catch
            // returns 0.
            return res is long l ? l : Convert.ToInt64(res);
        }
        catch
        {
            return 0L;
        }
    }

    public void StopAllTasks()
    {
        // Set first, so StartAsync and ScheduleTasks stop producing work and the callbacks given
        // to running schedules see the stop.
        _isStopping = true;

        // Gracefully release master lease so another instance can take over immediately
        // instead of waiting for lease expiry
        try
        {
            // Skipped when the id was never resolved. TryAcquireMasterLease resolves it, so an
            // unresolved id means this object never tried for the lease.
            if (_instanceId.HasValue)
            {
                _heartbeat.ReleaseMasterLease(_instanceId.Value);
            }
        }
        catch (Exception ex)
        {
            // Best effort — stale lease will expire anyway
            WriteWarningEventLog("Error releasing master lease during shutdown: " + ex.Message);
        }

        // Cancel all running tasks cooperatively, giving them up to 5 seconds to exit.
        if (!_taskInterruptionSingleton.CancelAll(TimeSpan.FromSeconds(5)))
        {
            // CancelAll returns false when tasks are still running after 5 seconds; they are left
            // as they are.
            WriteWarningEventLog("CancellAllTasks: Tasks didn't complete within 5s — will be recovered on restart.");
        }
    }

    /// <summary>
    /// Pre-warms all injected dependencies to trigger lazy initialization
    /// while the scheduler is in its cold-start grace period.
    /// </summary>
    private void WarmUpDependencies()
    {
        try
        {
            // Materialize all injected dependencies to force their lazy construction
            _ = _schedulerController.Value;
            _ = _taskController.Value;
            _ = _systemController.Value;
            _ = _packageController.Value;
            _ = _serviceScopeFactory.Value;
        }
        catch (Exception ex)
        {
            WriteWarningEventLog("Scheduler dependency warmup incomplete: " + ex.Message);
        }
    }
}
