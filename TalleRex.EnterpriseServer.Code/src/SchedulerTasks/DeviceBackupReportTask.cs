/*
 * Generates device backup reports for a run of days counting back from a start date, either for
 * every device or for the one device and object named by the OBJECT_ID parameter. Old reports are
 * cleared first, and a failure there is logged only as a warning. Errors other than cancellation
 * are logged, and a one-time schedule is deleted in the finally block whatever the outcome.
 */
using System;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using TalleRex.EnterpriseServer.Base.Scheduling;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
	public class DeviceBackupReportTask : SchedulerTask
	{
        public const string TaskId = "SCHEDULE_TASK_DEVICE_BACKUP_REPORT";
        public const string ScheduleName = "Generate Veeam Report (for VM)";

        /// <summary>
        /// Names of the task parameters read in DoWorkAsync.
        /// </summary>
        public const string CREATION_DATE = "CREATION_DATE";
        public const string DAYS_COUNT = "DAYS_COUNT";
        public const string OBJECT_ID = "OBJECT_ID";
        

        private readonly Defer<ISchedulerController> _schedulerController;
		private readonly ITaskManager _taskManager;
		private readonly Defer<IWindowsAgentController> _windowsAgentController;

        public DeviceBackupReportTask(
			Defer<ISchedulerController> schedulerController,
			Defer<IWindowsAgentController> windowsAgentController,
			ITaskManager taskManager)
		{
			_taskManager = taskManager;
			_schedulerController = schedulerController;
			_windowsAgentController = windowsAgentController;
		}

		public override async Task DoWorkAsync()
		{
			_taskManager.Write("Start DeviceBackupReportTask");

			// Fetched outside the try, so a failure here skips the finally block and leaves the
			// schedule in place.
			var schedule = _schedulerController.Value.GetSchedule(_taskManager.TopTask.ScheduleId);

			try
			{
				// A missing or empty CREATION_DATE means now; DAYS_COUNT likewise defaults to one
				// day.
				var creationDate = string.IsNullOrEmpty(_taskManager.TopTask.GetParamValue(CREATION_DATE)?.ToString()) ? DateTime.Now : Convert.ToDateTime(_taskManager.TopTask.GetParamValue(CREATION_DATE));
				var daysCount = string.IsNullOrEmpty(_taskManager.TopTask.GetParamValue(DAYS_COUNT)?.ToString()) ? 1 : Convert.ToInt32(_taskManager.TopTask.GetParamValue(DAYS_COUNT));
				// OBJECT_ID is split on '|': for "42|<guid>" the device id is 42 and the object id
				// is the Guid after the bar, so both are set or both are null.
				int? deviceId = string.IsNullOrEmpty(_taskManager.TopTask.GetParamValue(OBJECT_ID)?.ToString()) ? null : int.Parse(_taskManager.TopTask.GetParamValue(OBJECT_ID).ToString().Split('|')[0]);
				Guid? objectId = string.IsNullOrEmpty(_taskManager.TopTask.GetParamValue(OBJECT_ID)?.ToString()) ? null : Guid.Parse(_taskManager.TopTask.GetParamValue(OBJECT_ID).ToString().Split('|')[1]);
				_taskManager.Write($"CreationDate: {creationDate}, DaysCount: {daysCount}, DeviceId: {deviceId}, ObjectId: {objectId}");

				// A future start date is clamped to now.
				if (creationDate > DateTime.Now)
				{
					creationDate = DateTime.Now;
				}
				
                try
                {
                    _windowsAgentController.Value.ClearOldDeviceBackupReports();
                }
                catch (Exception ex)
                {
                    _taskManager.WriteWarning("ClearOldDeviceBackupReports: " + ex);
                }



                // With a start on the 10th and DaysCount 3, the loop reports the 10th, 9th and
                // 8th; a DaysCount below 1 produces no report.
                while (daysCount >= 1)
				{
					_taskManager.InterruptionPoint();

					if (!objectId.HasValue)
					{
						await _windowsAgentController.Value.GenerateDeviceBackupReport(creationDate);
					}
					else
					{
						_windowsAgentController.Value.GenerateDeviceBackupReport(deviceId.Value, objectId.Value, creationDate);
					}
					creationDate = creationDate.AddDays(-1);
					daysCount--;
				}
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
				_taskManager.Write("End DeviceBackupReportTask");

				//Removing single execute schedule
				if (schedule.ScheduleType== ScheduleType.OneTime)
					_schedulerController.Value.DeleteSchedule(schedule.ScheduleId);
			}
		}
	}
}
