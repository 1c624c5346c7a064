/*
 * Typed extension methods over IUserSettings that fix the key type to UserSettingKeys and delegate
 * to the generic helpers in Common.Settings. The credential methods are plain Get and Set with
 * CredentialModel, so credentials are stored under a key like any other value. The Set variants
 * return whatever SettingsHelper.Set returns.
 */
using TalleRex.Desktop.Agent.Common.Model;

namespace TalleRex.Desktop.Agent.Common.User.Setting
{
    using Common.Settings;

    public static class UserSettingsHelper
    {
        public static T Get<T>(this IUserSettings settings, UserSettingKeys key)
        {
            return settings.Get<T, UserSettingKeys>(key);
        }

        public static T Set<T>(this IUserSettings settings, UserSettingKeys key, T value)
        {
            return SettingsHelper.Set<T, UserSettingKeys>(settings, key, value);
        }

        public static CredentialModel GetCredentials(this IUserSettings settings, UserSettingKeys key)
        {
            return Get<CredentialModel>(settings, key);
        }

        public static CredentialModel SetCredentials(this IUserSettings settings, UserSettingKeys key, CredentialModel value)
        {
            return Set(settings, key, value);
        }

        public static CredentialModel SetCredentials(this IUserSettings settings, UserSettingKeys key, string userName, string password)
        {
            // Builds a new CredentialModel from the name and password before storing it under the
            // given key.
            return Set(settings, key, new CredentialModel(userName, password));

        }
    }
}
