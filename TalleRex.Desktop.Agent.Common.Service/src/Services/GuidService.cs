using System;
using TalleRex.Desktop.Agent.Common.Service.Setting;
using DeviceSettings = TalleRex.Desktop.Agent.Common.Service.Setting.DeviceSettings;

namespace TalleRex.Desktop.Agent.Common.Service.Services
{
    /// <summary>
    /// The device's identity towards the server: made once and kept in the device settings.
    /// </summary>
    public class GuidService : Singleton<GuidService>
    {
        private readonly object _lock = new object();

        private GuidService()
        {
        }

        public Guid GetDeviceGuid()
        {
            lock (_lock)
            {
                var guid = DeviceSettingsHelper.Get<Guid?>(DeviceSettings.Inst, DeviceSettingKeys.DeviceGuid);
                if (guid.HasValue && guid.Value != Guid.Empty)
                    return guid.Value;

                var newGuid = Guid.NewGuid();
                Log.Info($"Set new guid: {newGuid} for the device");
                DeviceSettingsHelper.Set(DeviceSettings.Inst, DeviceSettingKeys.DeviceGuid, newGuid);
                return newGuid;
            }
        }
    }
}
