using TalleRex.Desktop.Agent.Common.Settings;

namespace TalleRex.Desktop.Agent.Common.Service.Setting
{
    /// <summary>
    /// The device's settings, keyed by DeviceSettingKeys.
    /// </summary>
    public interface IDeviceSettings : ISettings<DeviceSettingKeys>
    {
    }
}
