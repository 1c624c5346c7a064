/*
 * Device-key settings handled entirely by LocalSettingsBase; the class adds no members.
 */
using TalleRex.Desktop.Agent.Common.Settings.Local;

namespace TalleRex.Desktop.Agent.Common.Service.Setting
{
    public class LocalDeviceSettings : LocalSettingsBase<DeviceSettingKeys>, IDeviceSettings
    {
    }
}
