using Microsoft.Win32;
using TalleRex.Desktop.Agent.Common.Configuration;
using TalleRex.Desktop.Agent.Common.Model;
using TalleRex.Desktop.Agent.Common.Service.Setting;
using TalleRex.Desktop.Agent.Common.Services;

namespace TalleRex.Desktop.Agent.Common.Service.Services
{
    /// <summary>
    /// Takes the agent's traces off the device when the portal deletes it.
    /// </summary>
    public class CleanupService : Singleton<CleanupService>
    {
        private CleanupService()
        {
        }

        /// <param name="keepApiKey">False removes the stored API key, so the agent no longer talks to the server.</param>
        /// <param name="removeDeviceSettings">True deletes the device settings key (HKLM\SOFTWARE\TalleRex\DeviceSettings).</param>
        public void CleanUpDevice(bool keepApiKey, bool removeDeviceSettings)
        {
            Log.Info($"CleanUpDevice: keepApiKey {keepApiKey}, removeDeviceSettings {removeDeviceSettings}");
            HeartbeatService.Inst.ResetCache();
            if (!keepApiKey)
            {
                DeviceSettingsHelper.SetCredentials(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.ApiKey, null);
                AuthenticationService.Inst.InvalidateToken();
            }
            if (removeDeviceSettings)
            {
                Registry.LocalMachine.DeleteSubKeyTree(ProjectConfiguration.DeviceSettingsRegistryPath, false);
            }
        }

        /// <summary>
        /// Disconnects from the IoT hub and forgets its connection string.
        /// </summary>
        public void RemoveAzureIoT()
        {
            AzureIoTService.Inst.Stop();
            Singleton<CredentialService>.Inst.Delete(AzureIoTService.TalleRexIoTConnectionString, CredentialTypeModel.Generic);
        }
    }
}
