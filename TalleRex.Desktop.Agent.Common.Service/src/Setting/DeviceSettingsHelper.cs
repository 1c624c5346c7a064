/*
 * Extension methods that give IDeviceSettings typed access by forwarding to the generic Get and
 * Set for DeviceSettingKeys. The credential helpers read or write a CredentialModel, and the
 * overload that takes a user name and password builds the model first. Each Set returns whatever
 * the underlying Set returns.
 */
namespace TalleRex.Desktop.Agent.Common.Service.Setting
{
    using Common.Model;
    using Common.Settings;

    public static class DeviceSettingsHelper
    {
        public static T Get<T>(this IDeviceSettings settings, DeviceSettingKeys key)
        {
            return settings.Get<T, DeviceSettingKeys>(key);
        }

        public static T Set<T>(this IDeviceSettings settings, DeviceSettingKeys key, T value)
        {
            return settings.Set<T, DeviceSettingKeys>(key, value);
        }

        public static CredentialModel GetCredentials(this IDeviceSettings settings, DeviceSettingKeys key)
        {
            return Get<CredentialModel>(settings, key);
        }

        public static CredentialModel SetCredentials(this IDeviceSettings settings, DeviceSettingKeys key, CredentialModel value)
        {
            return settings.Set(key, value);
        }

        public static CredentialModel SetCredentials(this IDeviceSettings settings, DeviceSettingKeys key, string userName, string password)
        {
            return Set(settings, key, new CredentialModel(userName, password));
        }
    }
}
