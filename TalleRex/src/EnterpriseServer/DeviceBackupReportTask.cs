/*
 * Generates device backup reports for a run of days counting back from a start date. Reports cover
 * all devices, or one device and object named in OBJECT_ID. The start date, day count and target
 * come from task parameters, with defaults of now, 1 and all devices. The schedule is fetched
 * first so that the finally block can complete and delete a one-time schedule whether generation
 * succeeded or not.
 */
using System;
using TalleRex.CoreEnterpriseServer;

namespace TalleRex.EnterpriseServer
{
    public class DeviceBackupReportTask : SchedulerTask
    {
        public const string TaskId = "SCHEDULE_TASK_DEVICE_BACKUP_REPORT";
        public const string ScheduleName = "Generate Veeam Report (for VM)";

        public const string CREATION_DATE = "CREATION_DATE";
        public const string DAYS_COUNT = "DAYS_COUNT";
        public const string OBJECT_ID = "OBJECT_ID";

        private readonly Lazy<ISchedulerController> _schedulerController;
        private readonly Lazy<IWindowsAgentController> _windowsAgentController;
        private readonly Lazy<ITaskManager> _taskManager;

        public DeviceBackupReportTask(Lazy<ISchedulerController> schedulerController, Lazy<IWindowsAgentController> windowsAgentController, Lazy<ITaskManager> taskManager)
        {
            _taskManager = taskManager;
            _schedulerController = schedulerController;
            _windowsAgentController = windowsAgentController;
        }

        public override void DoWork()
        {
            _taskManager.Value.Write("Start DeviceBackupReportTask");

            ScheduleInfo schedule = _schedulerController.Value.GetSchedule(_taskManager.Value.TopTask.ScheduleId);

            try
            {
                // An empty or missing CREATION_DATE means now, and an empty or missing DAYS_COUNT
                // means one day.
                DateTime creationDate = string.IsNullOrEmpty(_taskManager.Value.TopTask.GetParamValue(CREATION_DATE)?.ToString()) ? DateTime.Now : Convert.ToDateTime(_taskManager.Value.TopTask.GetParamValue(CREATION_DATE));
                int daysCount = string.IsNullOrEmpty(_taskManager.Value.TopTask.GetParamValue(DAYS_COUNT)?.ToString()) ? 1 : Convert.ToInt32(_taskManager.Value.TopTask.GetParamValue(DAYS_COUNT));

                // OBJECT_ID holds a device id and a GUID separated by "|". The two lines split it
                // the same way, so both values are either set or null together. A value without
                // "|" throws on the GUID part, and the catch below logs it.
                int? deviceId = string.IsNullOrEmpty(_taskManager.Value.TopTask.GetParamValue(OBJECT_ID)?.ToString()) ? (int?)null : int.Parse((_taskManager.Value.TopTask.GetParamValue(OBJECT_ID)).ToString().Split('|')[0]);
                Guid? objectId = string.IsNullOrEmpty(_taskManager.Value.TopTask.GetParamValue(OBJECT_ID)?.ToString()) ? (Guid?)null : Guid.Parse((_taskManager.Value.TopTask.GetParamValue(OBJECT_ID)).ToString().Split('|')[1]);

                _taskManager.Value.Write(String.Format("CreationDate: {0}, DaysCount: {1}, DeviceId: {2}, ObjectId: {3}",
                    creationDate, daysCount, deviceId, objectId));

                // A future start date is clamped to now.
                if (creationDate > DateTime.Now)
                {
                    creationDate = DateTime.Now;
                }

                // With start date D and a day count of 3, reports are generated for D, D-1 and
                // D-2. A count of 0 or less generates nothing.
                while (daysCount >= 1)
                {
                    // deviceId is set whenever objectId is, so checking objectId alone makes
                    // deviceId.Value below valid.
                    if (!objectId.HasValue)
                    {
                        _windowsAgentController.Value.GenerateDeviceBackupReport(creationDate);
                    }
                    else
                    {
                        _windowsAgentController.Value.GenerateDeviceBackupReport(deviceId.Value, objectId.Value, creationDate);
                    }
                    creationDate = creationDate.AddDays(-1);
                    daysCount--;
                }
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.Write("End DeviceBackupReportTask");

                if (schedule.ScheduleType == ScheduleType.RunOnce)
                {
                    _taskManager.Value.CompleteResultTask();
                    _schedulerController.Value.DeleteSchedule(schedule.ScheduleId);
                }
            }
        }
    }
}
