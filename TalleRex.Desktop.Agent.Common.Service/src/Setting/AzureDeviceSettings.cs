/*
 * Device settings kept in the Azure device twin, each key stored under a property name prefixed
 * with DS_.
 */
namespace TalleRex.Desktop.Agent.Common.Service.Setting
{
    public class AzureDeviceSettings : AzureSettingsBase<DeviceSettingKeys>, IDeviceSettings
    {
        protected override string GetReportedPropertyName(DeviceSettingKeys key)
        {
            return string.Format("DS_{0}", key);
        }
    }
}
