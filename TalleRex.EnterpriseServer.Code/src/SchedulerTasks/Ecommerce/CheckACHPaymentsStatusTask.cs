/*
 * Runs a scheduled job that asks the payments controller to check ACH payment status, with start
 * and end logged through the task manager. The schedule record is loaded before the check. This
 * lets the finally block delete a Once schedule after its single run, whether the check succeeded
 * or threw. Exceptions from the check are logged and not rethrown. The schedule lookup itself sits
 * outside the try.
 */
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Ecommerce;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks.Ecommerce;

public class CheckACHPaymentsStatusTask : SchedulerTask
{
    public const string TaskId = "SCHEDULE_TASK_ECOMMERCE_CHECK_ACH_PAYMENTS_STATUS";
    public const string ScheduleName = "Check ACH Payments Status Task";

    private readonly Defer<IEcommerceController> _ecommerceController;
    private readonly Defer<ISchedulerController> _schedulerController;
    private readonly ITaskManager _taskManager;
    private readonly Defer<IWellsFargoController> _wellsFargoController;

    public CheckACHPaymentsStatusTask(
        Defer<ISchedulerController> schedulerController,
        ITaskManager taskManager,
        Defer<IEcommerceController> ecommerceController,
        Defer<IWellsFargoController> wellsFargoController)
    {
        _taskManager = taskManager;
        _ecommerceController = ecommerceController;
        _wellsFargoController = wellsFargoController;
        _schedulerController = schedulerController;
    }

    public override async Task DoWorkAsync()
    {
        // Awaiting an already completed task gives the method an await, but everything after it
        // still runs synchronously on the caller's thread.
        await Task.CompletedTask;
        _taskManager.Write("Start CheckACHPaymentsStatusTask");
        // Loaded before the try so the finally can read the schedule type. The top task's
        // ScheduleId identifies the schedule that triggered this run.
        ScheduleInfo scheduleInDb = _schedulerController.Value.GetSchedule(_taskManager.TopTask.ScheduleId);

        try
        {
            _wellsFargoController.Value.CheckACHPaymentsStatus();
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex);
        }
        finally
        {
            _taskManager.Write("End CheckACHPaymentsStatusTask");
            // A Once schedule removes itself after running, even when the status check threw.
            if (scheduleInDb.ScheduleType == ScheduleType.Once)
            {
                _schedulerController.Value.DeleteSchedule(scheduleInDb.ScheduleId);
            }
        }
    }
}
