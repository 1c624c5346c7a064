/*
 * Coordinates several scheduler instances that share one database. Each instance stamps its own
 * heartbeat row and competes for a single time-limited master lease, and peers find instances
 * whose heartbeat has lapsed and release the schedule locks those instances held. A sweeper
 * separately frees schedule locks held past a threshold when no task is active for them in this
 * process, and a shutdown path drops the master lease. Each method opens its own short-lived
 * context from the factory, so no entity state carries between calls; the only shared state is the
 * four timing settings read once in the constructor. Each method other than the constructor
 * catches remaining exceptions, logs them through the task manager and returns a neutral result
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.Scheduling;

/// <summary>
/// Manages distributed scheduler heartbeating for HA mode.
/// Handles heartbeat updates, master lease negotiation, dead instance detection,
/// task reclamation, and stale lock cleanup.
/// </summary>
public class SchedulerHeartbeat
{
    private readonly IDbContextFactory _dbContextFactory;
    private readonly ITaskManager _taskManager;
    private readonly ITaskInterruptionSingleton _taskInterruptionSingleton;

    public TimeSpan HeartbeatInterval { get; }
    public TimeSpan DeadThreshold { get; }
    public TimeSpan MasterLeaseDuration { get; }
    public TimeSpan StaleLockThreshold { get; }

    public SchedulerHeartbeat(
        IDbContextFactory dbContextFactory,
        ITaskManager taskManager,
        ITaskInterruptionSingleton taskInterruptionSingleton,
        IConfiguration configuration)
    {
        _dbContextFactory = dbContextFactory;
        _taskManager = taskManager;
        _taskInterruptionSingleton = taskInterruptionSingleton;
        // A null configuration or an absent key gives null here, and each setting then falls back
        // to its default; reading nullable ints lets a missing key differ from an explicit zero.
        var section = configuration?.GetSection("Scheduler:Heartbeat");
        var intervalSeconds = section?.GetValue<int?>("IntervalSeconds") ?? 60;
        var deadThresholdSeconds = section?.GetValue<int?>("DeadThresholdSeconds") ?? 180;
        var masterLeaseSeconds = section?.GetValue<int?>("MasterLeaseSeconds") ?? 300;
        // The stale-lock threshold is in minutes while the other three are in seconds; with
        // defaults a peer counts as dead after 180 seconds, three heartbeat intervals, and a
        // master lease lasts 300 seconds.
        var staleLockMinutes = section?.GetValue<int?>("StaleLockMinutes") ?? 5;

        HeartbeatInterval = TimeSpan.FromSeconds(intervalSeconds);
        DeadThreshold = TimeSpan.FromSeconds(deadThresholdSeconds);
        MasterLeaseDuration = TimeSpan.FromSeconds(masterLeaseSeconds);
        StaleLockThreshold = TimeSpan.FromMinutes(staleLockMinutes);
    }

    #region Heartbeat Writer

    /// <summary>
    /// Updates the heartbeat timestamp for the specified instance.
    /// </summary>
    public void WriteHeartbeat(int instanceId)
    {
        // The outer catch handles anything that escapes the retry helper, so a failed heartbeat is
        // logged and never reaches the caller.
        try
        {
            SqlRetryHelper.ExecuteWithRetry(
                () =>
                {
                    using var dbContext = _dbContextFactory.Create();
                    // An id with no row is silently ignored; no row is created here, so the
                    // instance must already be registered.
                    var instance = dbContext.SchedulerInstances.Find(instanceId);
                    if (instance != null)
                    {
                        // GetDeadInstances compares this stamp against the calling host's clock,
                        // so clock skew between hosts shifts the effective dead threshold.
                        instance.LastHeartbeat = DateTimeOffset.Now;
                        dbContext.SaveChanges();
                    }
                },
                (ex, attempt) => _taskManager.WriteWarning(
                    $"Transient SQL error writing heartbeat for instance {instanceId}, retry {attempt}: {ex.Message}"),
                ex => _taskManager.WriteError(ex, $"Permanent SQL error writing heartbeat for instance {instanceId}"));
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex, $"Error writing heartbeat for instance {instanceId}");
        }
    }

    #endregion

    #region Master Lease Negotiation

    /// <summary>
    /// Attempts to acquire or renew the master lease for the specified instance.
    /// Returns true if this instance is (or becomes) the master.
    /// </summary>
    public bool TryAcquireMasterLease(int instanceId)
    {
        try
        {
            return SqlRetryHelper.ExecuteWithRetry(
                () =>
                {
                    using var dbContext = _dbContextFactory.Create();
                    // RepeatableRead keeps the rows read by this transaction stable until commit,
                    // so another instance cannot change the master rows between the check below
                    // and this instance's write.
                    using var transaction = dbContext.Database.BeginTransaction(
                        global::System.Data.IsolationLevel.RepeatableRead);

                    var now = DateTimeOffset.Now;
                    var instance = dbContext.SchedulerInstances.Find(instanceId);
                    // Returning without commit disposes the transaction at the end of the using
                    // scope, which rolls it back.
                    if (instance == null) return false;

                    // Renewal path: a master with an unexpired lease extends it to now plus
                    // MasterLeaseDuration, 300 seconds from this call by default, without touching
                    // other rows.
                    if (instance.IsMaster && instance.MasterLeaseExpiry > now)
                    {
                        instance.MasterLeaseExpiry = now + MasterLeaseDuration;
                        dbContext.SaveChanges();
                        transaction.Commit();
                        return true;
                    }

                    // Only an unexpired lease counts; a row still flagged master whose expiry has
                    // passed or is null is treated as free.
                    var currentMaster = dbContext.SchedulerInstances
                        .FirstOrDefault(i => i.IsMaster && i.MasterLeaseExpiry > now);

                    // Another instance holds a live lease, so this one stays a follower; the
                    // commit only ends a transaction that wrote nothing.
                    if (currentMaster != null && currentMaster.Id != instanceId)
                    {
                        transaction.Commit();
                        return false;
                    }

                    // Clears every master flag, expired ones and this instance's own stale flag
                    // included, so after the save only this row is master.
                    foreach (var entity in dbContext.SchedulerInstances.Where(i => i.IsMaster).ToList())
                    {
                        entity.IsMaster = false;
                        entity.MasterLeaseExpiry = null;
                    }

                    // Example: if instance A's lease expired ten seconds ago and B calls, B finds
                    // no live master, clears A's flag and holds the lease until now plus 300
                    // seconds.
                    instance.IsMaster = true;
                    instance.MasterLeaseExpiry = now + MasterLeaseDuration;
                    dbContext.SaveChanges();
                    transaction.Commit();

                    return true;
                },
                (ex, attempt) => _taskManager.WriteWarning(
                    $"Transient SQL error acquiring master lease for instance {instanceId}, retry {attempt}: {ex.Message}"),
                ex => _taskManager.WriteError(ex, $"Permanent SQL error acquiring master lease for instance {instanceId}"));
        }
        catch (Exception ex)
        {
            // Any error yields false, so a caller treats an unreachable database as not being
            // master.
            _taskManager.WriteError(ex, $"Error acquiring master lease for instance {instanceId}");
            return false;
        }
    }

    #endregion

    #region Dead Instance Detection & Task Reclamation

    /// <summary>
    /// Detects instances whose last heartbeat is older than the dead threshold.
    /// </summary>
    public List<int> GetDeadInstances(int callingInstanceId)
    {
        try
        {
            // This query runs once without the retry helper; on error the empty list means no dead
            // peers are reported.
            using var dbContext = _dbContextFactory.Create();
            // With the default 180 seconds, a peer last seen 181 seconds ago is returned and one
            // seen 179 seconds ago is not; a peer with no heartbeat at all also counts as dead.
            var cutoff = DateTimeOffset.Now - DeadThreshold;

            // The caller is excluded, so an instance never reports itself dead even when its own
            // heartbeat writes have been failing.
            return dbContext.SchedulerInstances
                .Where(i => i.Id != callingInstanceId &&
                           (i.LastHeartbeat == null || i.LastHeartbeat < cutoff))
                .Select(i => i.Id)
                .ToList();
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex, "Error getting dead scheduler instances");
            return new List<int>();
        }
    }

    /// <summary>
    /// Reclaims all tasks assigned to a dead instance.
    /// For schedules that have a running task on this instance: cancels the task and resets for restart.
    /// For schedules with no running task: simply unlocks for re-assignment.
    /// </summary>
    public void ReclaimTasksFromDeadInstance(int deadInstanceId)
    {
        try
        {
            using var dbContext = _dbContextFactory.Create();
            // Takes every schedule owned by the dead instance, whatever its ScheduleGrabbedAt.
            var lockedSchedules = dbContext.Schedule
                .Where(s => s.SchedulerInstanceId == deadInstanceId)
                .ToList();

            if (lockedSchedules.Count == 0) return;

            // Active tasks are looked up by ScheduleID in this process's task manager, which
            // decides between cancelling and plain unlocking.
            var activeTasks = _taskManager.GetActiveScheduledTasks();
            int unlocked = 0, cancelled = 0;

            foreach (var schedule in lockedSchedules)
            {
                if (activeTasks.ContainsKey(schedule.ScheduleID))
                {
                    cancelled++;
                    var task = activeTasks[schedule.ScheduleID];
                    // The cancellation is registered by task Guid with a callback that logs a
                    // warning, and the lock is cleared in the same pass so the schedule can be
                    // picked up again.
                    _taskInterruptionSingleton.SetCancellationForTask(task.Guid, () =>
                    {
                        _taskManager.WriteWarning(
                            $"Cancelling running task '{schedule.ScheduleName}' (Schedule: {schedule.ScheduleID}) " +
                            $"from dead instance {deadInstanceId} for restart.");
                    });

                    // Both branches clear the owner and grab time; they differ only in the
                    // cancellation request and which counter goes up.
                    schedule.SchedulerInstanceId = null;
                    schedule.ScheduleGrabbedAt = null;
                }
                else
                {
                    unlocked++;
                    schedule.SchedulerInstanceId = null;
                    schedule.ScheduleGrabbedAt = null;
                }
            }

            // One save covers all schedules; if it throws, no release persists, although the
            // cancellation requests above have already been made.
            dbContext.SaveChanges();

            _taskManager.WriteWarning(
                $"Reclaimed tasks from dead instance {deadInstanceId}: " +
                $"{unlocked} un-started task(s) unlocked, {cancelled} running task(s) cancelled for restart.");
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex, $"Error reclaiming tasks from dead instance {deadInstanceId}");
        }
    }

    #endregion

    #region Safety Sweeper

    /// <summary>
    /// Reclaims stale schedule locks using the configured threshold.
    /// </summary>
    public void ReclaimStaleLocks()
    {
        try
        {
            using var dbContext = _dbContextFactory.Create();
            // With the default five minutes, a schedule grabbed six minutes ago is a candidate and
            // one grabbed four minutes ago is not; rows with a null grab time are never selected,
            // even if they have an owner.
            var cutoff = DateTimeOffset.Now - StaleLockThreshold;

            var lockedSchedules = dbContext.Schedule
                .Where(s => s.SchedulerInstanceId != null &&
                           s.ScheduleGrabbedAt != null &&
                           s.ScheduleGrabbedAt < cutoff)
                .ToList();

            if (lockedSchedules.Count == 0) return;

            var activeTasks = _taskManager.GetActiveScheduledTasks();
            var reclaimedMessages = new List<string>();
            int skippedDueToActiveTask = 0;

            foreach (var schedule in lockedSchedules)
            {
                // A lock whose task is still active here stays in place regardless of age and is
                // only counted for the summary warning.
                if (activeTasks.ContainsKey(schedule.ScheduleID))
                {
                    skippedDueToActiveTask++;
                    continue;
                }

                    // The message is built before the fields are cleared, so it still shows the
                    // previous owner and grab time.
                    reclaimedMessages.Add(
                        $"Reclaimed stale schedule lock: '{schedule.ScheduleName}' (Schedule: {schedule.ScheduleID}) " +
                        $"had been locked by instance {schedule.SchedulerInstanceId} since {schedule.ScheduleGrabbedAt:O} " +
                        $"with no active task, exceeding the stale-lock threshold. Released so it can be picked up again.");

                schedule.SchedulerInstanceId = null;
                schedule.ScheduleGrabbedAt = null;
            }

            // Saves only when at least one lock was released; the warnings follow the save, so a
            // failed save logs only the error from the catch.
            if (reclaimedMessages.Count > 0)
                dbContext.SaveChanges();

            foreach (var msg in reclaimedMessages)
                _taskManager.WriteWarning(msg);

            if (skippedDueToActiveTask > 0)
                _taskManager.WriteWarning(
                    $"Left {skippedDueToActiveTask} stale schedule lock(s) in place because their tasks are still active.");
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex, "Error reclaiming stale schedule locks");
        }
    }

    #endregion

    #region Graceful Shutdown

    /// <summary>
    /// Releases the master lease on graceful shutdown so another instance can promote quickly.
    /// </summary>
    public void ReleaseMasterLease(int instanceId)
    {
        try
        {
            SqlRetryHelper.ExecuteWithRetry(
                () =>
                {
                    using var dbContext = _dbContextFactory.Create();
                    var instance = dbContext.SchedulerInstances.Find(instanceId);
                    // Only a row currently flagged master changes; clearing the expiry lets
                    // another instance's TryAcquireMasterLease take over on its next call instead
                    // of waiting out the lease.
                    if (instance != null && instance.IsMaster)
                    {
                        instance.IsMaster = false;
                        instance.MasterLeaseExpiry = null;
                        dbContext.SaveChanges();
                    }
                },
                (ex, attempt) => _taskManager.WriteWarning(
                    $"Transient SQL error releasing master lease for instance {instanceId}, retry {attempt}: {ex.Message}"),
                ex => _taskManager.WriteError(ex, $"Permanent SQL error releasing master lease for instance {instanceId}"));
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex, $"Error releasing master lease for instance {instanceId}");
        }
    }

    #endregion
}
