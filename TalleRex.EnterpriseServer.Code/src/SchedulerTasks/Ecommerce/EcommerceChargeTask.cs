/*
 * Runs a scheduled billing job. It reads the BILL_THRU_DAYS parameter from the top task, with 0
 * supplied as the fallback, and passes it to the ecommerce controller's Charge with a null first
 * argument. The schedule is loaded first so the finally block can delete a Once schedule after its
 * run. Exceptions from Charge are logged rather than rethrown. Both the schedule lookup and the
 * parameter read happen outside the try.
 */
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Ecommerce;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks.Ecommerce;

public class EcommerceChargeTask : SchedulerTask
{
    public const string TaskId = "SCHEDULE_TASK_ECOMMERCE_CHARGE";
    public const string BillThruDaysParameter = "BILL_THRU_DAYS";
    public const string ScheduleName = "Ecommerce Charge Task";

    private readonly Defer<IEcommerceController> _ecommerceController;
    private readonly Defer<ISchedulerController> _schedulerController;
    private readonly ITaskManager _taskManager;

    public EcommerceChargeTask(
        Defer<ISchedulerController> schedulerController,
        ITaskManager taskManager,
        Defer<IEcommerceController> ecommerceController)
    {
        _taskManager = taskManager;
        _ecommerceController = ecommerceController;
        _schedulerController = schedulerController;
    }

    public override async Task DoWorkAsync()
    {
        await Task.CompletedTask;
        _taskManager.Write("Start EcommerceChargeTask");
        ScheduleInfo scheduleInDb = _schedulerController.Value.GetSchedule(_taskManager.TopTask.ScheduleId);

        // The parameter is read from the running top task, and the value 0 is handed to the helper
        // as the fallback.
        int billThroughDays = ScheduleTaskParametersHelper.GetIntParameter(_taskManager.TopTask,
            BillThruDaysParameter, _taskManager, 0);

        try
        {
            // The first argument is null and the bill-through day count is passed exactly as read.
            _ecommerceController.Value.Charge(null, billThroughDays);
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex);
        }
        finally
        {
            _taskManager.Write("End EcommerceChargeTask");
            // Deletion of a Once schedule happens whether or not Charge threw.
            if (scheduleInDb.ScheduleType == ScheduleType.Once)
            {
                _schedulerController.Value.DeleteSchedule(scheduleInDb.ScheduleId);
            }
        }
    }
}
