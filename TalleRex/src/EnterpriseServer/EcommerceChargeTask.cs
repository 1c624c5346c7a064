/*
 * Scheduled job that runs the ecommerce charge routine through the ecommerce controller and logs
 * start, end and any exception to the task manager. The schedule is fetched first. When it is a
 * one-time schedule, the finally block completes the result task and deletes the schedule, so a
 * failed charge still retires it, while a recurring schedule stays for its next run.
 */
using System;
using TalleRex.CoreEnterpriseServer;

namespace TalleRex.EnterpriseServer
{
    public class EcommerceChargeTask : SchedulerTask
    {
        public const string TaskId = "SCHEDULE_TASK_ECOMMERCE_CHARGE";
        public const string ScheduleName = "Ecommerce Charge Task";

        private readonly Lazy<ISchedulerController> _schedulerController;
        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<IEcommerceController> _ecommerceController;

        public EcommerceChargeTask(Lazy<ISchedulerController> schedulerController, Lazy<ITaskManager> taskManager, Lazy<IEcommerceController> ecommerceController)
        {
            _taskManager = taskManager;
            _ecommerceController = ecommerceController;
            _schedulerController = schedulerController;
        }

        public override void DoWork()
        {
            _taskManager.Value.Write("Start EcommerceChargeTask");
            var scheduleInfo = _schedulerController.Value.GetSchedule(_taskManager.Value.TopTask.ScheduleId);
            try
            {
                // The argument is passed as null; the controller alone decides what that means.
                _ecommerceController.Value.Charge(null);
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.Write("End EcommerceChargeTask");
                if (scheduleInfo.ScheduleType == ScheduleType.Once)
                {
                    _taskManager.Value.CompleteResultTask();
                    _schedulerController.Value.DeleteSchedule(scheduleInfo.ScheduleId);
                }
            }
        }
    }
}
