using TalleRex.Desktop.Agent.Common.Service.Setting;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;

namespace TalleRex.Desktop.Agent.Common.Service.Services
{
    /// <summary>
    /// Follows the organization's Autopilot enrollment setting. Enrollment itself (the hardware
    /// hash upload) is done by the server from the heartbeat's device data; the agent records
    /// whether the device is meant to be enrolled.
    /// </summary>
    public class WindowsAutopilotService : Singleton<WindowsAutopilotService>
    {
        private WindowsAutopilotService()
        {
        }

        public void Sync(OrganizationDeviceSettings settings)
        {
            var state = settings.EnrollMicrosoftAutopilot ? "Enabled" : "Disabled";
            if (DeviceSettings.Inst[DeviceSettingKeys.WindowsAutopilotState] != state)
            {
                Log.Info($"Autopilot enrollment: {state}");
                DeviceSettings.Inst[DeviceSettingKeys.WindowsAutopilotState] = state;
            }
        }
    }
}
