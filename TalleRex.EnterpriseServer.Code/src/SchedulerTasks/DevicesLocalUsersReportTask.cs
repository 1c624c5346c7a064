/*
 * Runs as a scheduled task that reads a notification address from the current top task and hands
 * it to the local-users report logic, which builds the report and emails it. Start and end markers
 * are written to the task log around the work. The end marker is written even when the work fails
 * or is cancelled.
 */
using System;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Common.Extensions;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Reports;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    public class DevicesLocalUsersReportTask : SchedulerTask
    {
        private readonly Defer<IDevicesLocalUsersReportLogic> _devicesLocalUsersReportLogic;
        private readonly Defer<ISchedulerController> _schedulerController;
        private readonly ITaskManager _taskManager;

        public DevicesLocalUsersReportTask(ITaskManager taskManager, Defer<ISchedulerController> schedulerController,
            Defer<IDevicesLocalUsersReportLogic> devicesLocalUsersReportLogic)
        {
            _taskManager = taskManager;
            _schedulerController = schedulerController;
            _devicesLocalUsersReportLogic = devicesLocalUsersReportLogic;
        }

        public override async Task DoWorkAsync()
        {
            _taskManager.Write("Start DevicesLocalUsersReportTask");
            try
            {
                var topTask = _taskManager.TopTask;

                _schedulerController.Value.GetSchedule(_taskManager.TopTask.ScheduleId);

                _taskManager.TopTask.ItemName.SetItemName(_taskManager);

                // A missing EMAIL_ADDRESS_TO_NOTIFY parameter yields an empty string, which is
                // still logged and passed on to the report logic.
                var emailToNotify = topTask.GetStringParameter("EMAIL_ADDRESS_TO_NOTIFY", _taskManager, string.Empty);
                _taskManager.WriteParameter("EMAIL_ADDRESS_TO_NOTIFY", emailToNotify);

                await _devicesLocalUsersReportLogic.Value.GenerateAllDevicesLocalUsersReportAndSendEmail(emailToNotify);

            }
            catch (OperationCanceledException)
            {
                throw; // Re-throw to allow proper cancellation handling at higher levels
            }
            catch (Exception ex)
            {
                // Other failures are only recorded in the task log and not rethrown, so
                // cancellation is the only exception type that escapes this method.
                _taskManager.WriteError(ex);
            }
            finally
            {
                _taskManager.Write("End DevicesLocalUsersReportTask");
            }
        }
    }
}
