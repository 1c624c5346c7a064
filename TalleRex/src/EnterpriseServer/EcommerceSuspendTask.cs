/*
 * Scheduled job that calls the ecommerce controller's Suspend routine and logs start, end and any
 * exception through the task manager. The schedule record is read before the work. In the finally
 * block, a one-time schedule has its result task completed and is deleted, while a recurring
 * schedule is left in place for its next run.
 */
using System;
using TalleRex.CoreEnterpriseServer;

namespace TalleRex.EnterpriseServer
{
    public class EcommerceSuspendTask : SchedulerTask
    {

        public const string TaskId = "SCHEDULE_TASK_ECOMMERCE_SUSPEND";
        public const string ScheduleName = "Ecommerce Subscriptions Suspend Task";

        private readonly Lazy<ISchedulerController> _schedulerController;
        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<IEcommerceController> _ecommerceController;

        public EcommerceSuspendTask(Lazy<ISchedulerController> schedulerController, Lazy<ITaskManager> taskManager, Lazy<IEcommerceController> ecommerceController)
        {
            _schedulerController = schedulerController;
            _taskManager = taskManager;
            _ecommerceController = ecommerceController;
        }

        public override void DoWork()
        {
            _taskManager.Value.Write("Start EcommerceSuspendTask");
            // This is fetched outside the try, so a failure here skips both the suspend and the
            // schedule cleanup.
            var scheduleInfo = _schedulerController.Value.GetSchedule(_taskManager.Value.TopTask.ScheduleId);
            try
            {
                _ecommerceController.Value.Suspend();
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.Write("End EcommerceSuspendTask");
                if (scheduleInfo.ScheduleType == ScheduleType.Once)
                {
                    _taskManager.Value.CompleteResultTask();
                    _schedulerController.Value.DeleteSchedule(scheduleInfo.ScheduleId);
                }

            }
        }
    }
}
