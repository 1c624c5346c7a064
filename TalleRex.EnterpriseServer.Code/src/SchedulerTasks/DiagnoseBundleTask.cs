/*
 * Runs a queued AI root-cause diagnosis for one diagnostic bundle as a scheduled job and then
 * removes its own schedule. DoWorkAsync reads the BUNDLE_ID parameter and loads the bundle's
 * delivery details. If the details exist, it passes the bundle guid, ids, requester and complaint
 * to the Windows agent controller, which diagnoses and notifies. Failures other than cancellation
 * are logged rather than thrown. The schedule is deleted in every case, including an early return.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks;

/// <summary>
/// One-time scheduled task that runs the AI root-cause diagnosis (with notification) for a diagnostic
/// bundle outside the agent's HTTP request, under a server scheduler job.
/// </summary>
public class DiagnoseBundleTask : SchedulerTask
{
    public const string TaskId = "SCHEDULE_TASK_DIAGNOSE_BUNDLE";
    public const string BundleIdParam = "BUNDLE_ID";

    /// <summary>
    /// Execution safety cap.
    /// </summary>
    public const int MaxExecutionSeconds = 1800; // 30 min

    private readonly Defer<IWindowsAgentController> _windowsAgent;
    private readonly Defer<IDeviceDiagnosticBundleService> _bundles;
    private readonly Defer<TalleRex.EnterpriseServer.Code.Scheduling.ISchedulerController> _schedulerController;
    private readonly ITaskManager _taskManager;

    public DiagnoseBundleTask(Defer<IWindowsAgentController> windowsAgent,
        Defer<IDeviceDiagnosticBundleService> bundles,
        Defer<TalleRex.EnterpriseServer.Code.Scheduling.ISchedulerController> schedulerController,
        ITaskManager taskManager)
    {
        _windowsAgent = windowsAgent;
        _bundles = bundles;
        _schedulerController = schedulerController;
        _taskManager = taskManager;
    }

    public override async Task DoWorkAsync()
    {
        BackgroundTask topTask = _taskManager.TopTask;

        try
        {
            // Convert.ToInt32 turns a null parameter into 0. A non-numeric value throws, which is
            // logged below, and the schedule is still deleted.
            int bundleId = Convert.ToInt32(topTask.GetParamValue(BundleIdParam), CultureInfo.InvariantCulture);
            _taskManager.WriteParameter("BundleId", bundleId);

            DiagnosticBundleDelivery delivery = await _bundles.Value.GetDeliveryAsync(bundleId);
            if (delivery == null)
            {
                // The bundle row is missing, so there is nothing left to diagnose.
                _taskManager.WriteWarning(
                    "Diagnostic bundle {0} is no longer available; no diagnosis was run.",
                    bundleId.ToString(CultureInfo.InvariantCulture));
                // Returning from inside the try still runs the finally block, so the schedule is
                // removed even when there is nothing to diagnose.
                return;
            }

            await _windowsAgent.Value.DiagnoseAndNotifyDiagnosticBundleBackgroundTask(
                delivery.BundleGuid, delivery.BundleId, delivery.DeviceId, delivery.OrgItemId,
                delivery.RequestedByUserId, delivery.Complaint);
        }
        catch (OperationCanceledException)
        {
            throw;
        }
        catch (Exception ex)
        {
            // The error is logged with a fixed message and no format arguments, and the method
            // then ends normally.
            _taskManager.WriteError(ex, "Queued bundle diagnosis failed.", Array.Empty<string>());
        }
        finally
        {
            // One-time run: this exact schedule is spent.
            try
            {
                // Deletion has its own try, so a failure here is only logged as a warning. It
                // cannot replace an exception already leaving the method, such as a rethrown
                // cancellation.
                _schedulerController.Value.DeleteSchedule(topTask.ScheduleId);
            }
            catch (Exception deleteEx)
            {
                _taskManager.WriteWarning(deleteEx,
                    "Could not delete the one-time diagnosis schedule {0}.",
                    topTask.ScheduleId.ToString(CultureInfo.InvariantCulture));
            }
        }
    }
}
