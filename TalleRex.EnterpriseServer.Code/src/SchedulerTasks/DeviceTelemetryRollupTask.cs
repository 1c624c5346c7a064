using System;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.WindowsAgent.DeviceHealth;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks;

/// <summary>
/// Recomputes the per-device telemetry rollup and fleet benchmarks for one organization (or every
/// organization of the package when ORGANIZATION_ID is unset/0), for the current UTC day plus a
/// number of prior days (BACKFILL_DAYS). Does not send any email.
/// </summary>
public class DeviceTelemetryRollupTask : SchedulerTask
{
    public const string ScheduleTaskId = "SCHEDULE_TASK_DEVICE_TELEMETRY_ROLLUP";
    public const string OrganizationIdParam = "ORGANIZATION_ID";
    public const string BackfillDaysParam = "BACKFILL_DAYS";

    /// <summary>
    /// How many UTC days a run recomputes when BACKFILL_DAYS isn't set — the current day plus
    /// this many prior days.
    /// </summary>
    private const int DefaultRollupDays = 2;

    /// <summary>Upper bound on a single run's backfill window so a mistyped parameter can't trigger an oversized query.</summary>
    private const int MaxBackfillDays = 60;

    private readonly Defer<IDeviceStatsService> _deviceStatsService;
    private readonly Defer<IDeviceAutoDeepDiveService> _autoDeepDive;
    private readonly Defer<IOrganizationController> _organizationController;
    private readonly ITaskManager _taskManager;

    public DeviceTelemetryRollupTask(Defer<IDeviceStatsService> deviceStatsService,
        Defer<IOrganizationController> organizationController, ITaskManager taskManager,
        Defer<IDeviceAutoDeepDiveService> autoDeepDive)
    {
        _deviceStatsService = deviceStatsService;
        _autoDeepDive = autoDeepDive;
        _organizationController = organizationController;
        _taskManager = taskManager;
    }

    public override async Task DoWorkAsync()
    {
        _taskManager.Write("DeviceTelemetryRollupTask started...");
        BackgroundTask topTask = _taskManager.TopTask;
        // Captured before any work so ReportCappedRun covers the whole run, including failed ones.
        var runStartedUtc = DateTime.UtcNow;

        try
        {
            // A missing or non-numeric ORGANIZATION_ID parses to 0. Any value of 0 or less selects
            // every organization of the package, recursively.
            _ = int.TryParse(topTask.GetParamValue(OrganizationIdParam)?.ToString(), out int organizationId);
            _taskManager.WriteParameter(OrganizationIdParam, organizationId);

            int[] orgItemIds;
            if (organizationId > 0)
            {
                orgItemIds = new[] { organizationId };
            }
            else
            {
                orgItemIds = _organizationController.Value.GetOrganizations(topTask.PackageId, recursive: true)
                    .Select(o => o.Id)
                    .ToArray();
            }

            int rollupDays = ResolveRollupDays(topTask.GetParamValue(BackfillDaysParam)?.ToString());
            _taskManager.WriteParameter(BackfillDaysParam, rollupDays);

            var today = DateTime.UtcNow.Date;
            // The window starts rollupDays days before the current UTC midnight. With the default
            // of 2 it starts two days before today.
            var ingestFrom = today.AddDays(-rollupDays);
            // The longer-run note is written only when the window exceeds the default.
            if (rollupDays > DefaultRollupDays)
            {
                _taskManager.Write($"Backfill run: recomputing {rollupDays} day(s) from {ingestFrom:yyyy-MM-dd}. The ingest read scales with this " +
                    $"window, so expect a proportionally longer run.");
            }

            await _deviceStatsService.Value.AggregateFleetAsync(orgItemIds, ingestFrom, today, _taskManager);
        }
        catch (OperationCanceledException)
        {
            throw;
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex);
        }
        finally
        {
            // Runs on success, failure and cancellation, so the one-time schedule is removed even
            // when the rollup throws.
            _autoDeepDive.Value.ReportCappedRun(runStartedUtc);
            // One-time run: remove the spent schedule.
            _taskManager.TryDeleteOneTimeSchedule(topTask);
        }
    }

    /// <summary>
    /// Resolves the rollup window (in UTC days) from the BACKFILL_DAYS task parameter: the
    /// default window when it isn't a positive number, otherwise the parsed value capped
    /// at MaxBackfillDays.
    /// </summary>
    internal static int ResolveRollupDays(string rawValue)
    {
        // Examples: "abc", "0" or "-5" give 2; "10" gives 10; "500" is capped to 60.
        if (!string.IsNullOrWhiteSpace(rawValue) && int.TryParse(rawValue, out int parsed) && parsed > 0)
        {
            return parsed > MaxBackfillDays ? MaxBackfillDays : parsed;
        }
        return DefaultRollupDays;
    }
}
