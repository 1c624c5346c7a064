/*
 * Renews the product license as a scheduled task. It fetches a new key from the system controller,
 * verifies it and then applies it. A negative result from either step throws into the catch block.
 * That block logs the error and moves the next run of each in-progress license-update schedule one
 * day ahead.
 */
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    public class UpdateLicenseTask : SchedulerTask
    {
        private readonly Defer<ISchedulerController> _schedulerController;

        private readonly Defer<ISystemController> _systemController;

        private readonly Defer<ITaskController> _taskController;
        private readonly ITaskManager _taskManager;

        public UpdateLicenseTask(
            ITaskManager taskManager,
            Defer<ISystemController> systemController,
            Defer<ITaskController> taskController,
            Defer<ISchedulerController> schedulerController)
        {
            _taskManager = taskManager;
            _systemController = systemController;
            _taskController = taskController;
            _schedulerController = schedulerController;
        }

        public override async Task DoWorkAsync()
        {
            // The UpdateLicense call below is blocked on synchronously, so this await of an
            // already finished task is the method's only await.
            await Task.CompletedTask;
            _taskManager.Write("Start UpdateLicenseTask");

            try
            {
                string newLicenseKey = _systemController.Value.UpdateLicense().GetAwaiter().GetResult();
                // Only a negative result counts as failure, so zero or any positive value is
                // accepted.
                if (_systemController.Value.VerifyLicense(newLicenseKey) < 0)
                {
                    _taskManager.WriteError("Can't verify new license.");
                    // The bare exception sends both failure paths into the same catch block, so
                    // each one is logged and triggers the one-day reschedule.
                    throw new Exception();
                }

                if (_systemController.Value.SetLicense(newLicenseKey) < 0)
                {
                    _taskManager.WriteError("Can't set new license.");
                    throw new Exception();
                }

                _taskManager.Write("License update successfully");
            }
            catch (Exception ex)
            {
                _taskManager.WriteError("Error on UpdateLicenseTask. It will be repeated the next day.");
                _taskManager.WriteError(ex);
                // If case of any error set task to repeat in 1 day
                SetRepeatInADays(1);
            }

            // This line runs after the catch block, so it is logged on success and after a handled
            // failure alike.
            _taskManager.Write("End UpdateLicenseTask");
        }

        /// <summary>
        /// Walks every in-progress process task and loads its schedule. Only schedules whose TaskId
        /// is "SCHEDULE_TASK_UPDATE_LICENSE" are updated, and null schedules are skipped. NextRun
        /// is set from local time, so days = 1 at 10:00 gives 10:00 the next day.
        /// </summary>
        private void SetRepeatInADays(int days)
        {
            var tasks = _taskController.Value.GetProcessTasks(BackgroundTaskStatus.InProgress);
            foreach (var taskInfo in tasks)
            {
                var scheduleByTask = _schedulerController.Value.GetSchedule(taskInfo.ScheduleId);
                if (scheduleByTask != null && scheduleByTask.TaskId == "SCHEDULE_TASK_UPDATE_LICENSE")
                {
                    scheduleByTask.NextRun = DateTime.Now.AddDays(days);
                    _schedulerController.Value.UpdateSchedule(scheduleByTask, false);
                }
            }
        }
    }
}
