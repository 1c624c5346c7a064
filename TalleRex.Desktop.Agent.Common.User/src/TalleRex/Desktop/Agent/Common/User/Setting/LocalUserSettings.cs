/*
 * Local store for UserSettingKeys values, with all behaviour inherited from LocalSettingsBase.
 */
namespace TalleRex.Desktop.Agent.Common.User.Setting
{
    using Common.Settings.Local;

    public class LocalUserSettings : LocalSettingsBase<UserSettingKeys>, IUserSettings
    {
        public LocalUserSettings()
        {
        }
    }
}
