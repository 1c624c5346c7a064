using TalleRex.Desktop.Agent.Common.Services;

namespace TalleRex.Desktop.Agent.Common.Settings
{
    /// <summary>
    /// The device's common settings as the user-session programs see them: each read asks the agent
    /// service over its local WCF endpoint.
    /// </summary>
    public class CommonSettings : Singleton<CommonSettings>, ICommonSettings
    {
        private CommonSettings()
        {
        }

        public string this[CommonSettingKeys key] => ServiceManagerProxy.Inst.GetCommonSettings(key);
    }

    /// <summary>
    /// The common settings' read-only view, as the user-session services name it.
    /// </summary>
    public interface ICommonSettings : IReadOnlySettings<CommonSettingKeys>
    {
    }
}
