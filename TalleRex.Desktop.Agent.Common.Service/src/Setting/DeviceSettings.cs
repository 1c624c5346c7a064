/*
 * Single shared device-settings object that forwards every read, write and Enabled check to one
 * container built from the local store and the Azure device-twin store.
 */
namespace TalleRex.Desktop.Agent.Common.Service.Setting
{
    using Common.Settings;

    public class DeviceSettings : Singleton<DeviceSettings>, IDeviceSettings
    {
        private readonly ISettings<DeviceSettingKeys> _settings = new TwoSettingContainer<DeviceSettingKeys>(new LocalDeviceSettings(), new AzureDeviceSettings());

        private DeviceSettings()
        {
        }

        public string this[DeviceSettingKeys key]
        {
            get => _settings[key];
            set => _settings[key] = value;
        }

        public bool Enabled => _settings.Enabled;
    }
}
