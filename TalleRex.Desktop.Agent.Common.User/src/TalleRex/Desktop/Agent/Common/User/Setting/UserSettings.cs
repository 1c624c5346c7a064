/*
 * Wraps a LocalUserSettings created along with this object and forwards the string indexer and the
 * read-only Enabled flag to it. Callers reach it as Singleton<UserSettings>.Inst and through the
 * UserSettingsHelper extensions.
 */
using TalleRex.Desktop.Agent.Common.Settings;

namespace TalleRex.Desktop.Agent.Common.User.Setting
{
    public class UserSettings : Singleton<UserSettings>, IUserSettings
    {
        private readonly ISettings<UserSettingKeys> _settings = new LocalUserSettings();

        private UserSettings()
        {
        }

        public string this[UserSettingKeys key]
        {
            get { return _settings[key]; }
            set { _settings[key] = value; }
        }

        public bool Enabled
        {
            get { return _settings.Enabled; }
        }
    }
}
