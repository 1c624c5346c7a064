using System;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.WindowsAgent;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    /// <summary>
    /// Scheduled job (SCHEDULE_TASK_SEND_ORG_DEVICE_SETTINGS_CHANGED_COMMANDS, TalleRex.EnterpriseServer.DataBase Migration3388) that
    /// WindowsAgentController.AddSendOrgDeviceSettingsChangedCommandsSchedule adds when Windows agent settings change:
    /// it sends the devices of the setting's organizations their new settings through
    /// IWindowsAgentController.SendOrgDeviceSettingsChangedCommands(SETTING_ID).
    /// </summary>
    public class SendOrgDeviceSettingsChangedCommandsTask : SchedulerTask
    {
        private readonly Defer<IWindowsAgentController> _windowsAgentController;
        private readonly ITaskManager _taskManager;

        public SendOrgDeviceSettingsChangedCommandsTask(Defer<IWindowsAgentController> windowsAgentController, ITaskManager taskManager)
        {
            _windowsAgentController = windowsAgentController;
            _taskManager = taskManager;
        }

        public override Task DoWorkAsync()
        {
            _taskManager.Write("Start SendOrgDeviceSettingsChangedCommandsTask");

            int settingId = EsCodeCommonUtils.ParseInt(_taskManager.TopTask.GetParamValue("SETTING_ID")?.ToString());
            _taskManager.WriteParameter("settingId", settingId);

            // The controller logs its failures (an unknown setting, each device's command) and does not throw.
            _windowsAgentController.Value.SendOrgDeviceSettingsChangedCommands(settingId);

            _taskManager.Write("End SendOrgDeviceSettingsChangedCommandsTask");
            return Task.CompletedTask;
        }
    }
}
