/*
 * Scheduler task that calls the ecommerce controller's Suspend operation and takes no parameters
 * of its own. DoWorkAsync fetches the running task's schedule first, runs the suspend inside a try
 * block that logs any exception, and in finally writes the end marker. A one-time schedule is then
 * deleted.
 */
using System;
using TalleRex.Base.Defer;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Ecommerce;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks.Ecommerce
{
    public class EcommerceSuspendTask : SchedulerTask
    {
        public const string TaskId = "SCHEDULE_TASK_ECOMMERCE_SUSPEND";
        public const string ScheduleName = "Ecommerce Subscriptions Suspend Task";

        private readonly Defer<IEcommerceController> _ecommerceController;
        private readonly Defer<ISchedulerController> _schedulerController;
        private readonly ITaskManager _taskManager;

        public EcommerceSuspendTask(Defer<ISchedulerController> schedulerController,
            ITaskManager taskManager, Defer<IEcommerceController> ecommerceController)
        {
            _schedulerController = schedulerController;
            _taskManager = taskManager;
            _ecommerceController = ecommerceController;
        }

        public override async Task DoWorkAsync()
        {
            await Task.CompletedTask;

            _taskManager.Write("Start EcommerceSuspendTask");

            // Read before the try block so finally can check the schedule type; if this lookup
            // throws, neither the error log nor the cleanup runs.
            var schedule = _schedulerController.Value.GetSchedule(_taskManager.TopTask.ScheduleId);

            try
            {
                _ecommerceController.Value.Suspend();
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }
            finally
            {
                _taskManager.Write("End EcommerceSuspendTask");
                // Recurring schedules are left in place for their next run; only one-time
                // schedules are removed.
                if (schedule.ScheduleType == ScheduleType.OneTime)
                {
                    _schedulerController.Value.DeleteSchedule(schedule.ScheduleId);
                }
            }
        }
    }
}
