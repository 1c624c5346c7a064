using TalleRex.Desktop.Agent.Common.Settings;

namespace TalleRex.Desktop.Agent.Common.User.Setting
{
    /// <summary>
    /// The signed-in user's settings, keyed by UserSettingKeys.
    /// </summary>
    public interface IUserSettings : ISettings<UserSettingKeys>
    {
    }
}
