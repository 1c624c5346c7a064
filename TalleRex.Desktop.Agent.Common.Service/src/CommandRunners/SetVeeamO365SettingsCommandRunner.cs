/*
 * Copies the URL, login and password carried by a SetVeeamO365SettingsCommand into the shared
 * DeviceSettings singleton under three separate keys, overwriting earlier values; the cast throws
 * if another command type is passed.
 */
using TalleRex.Desktop.Agent.Common.Service.Setting;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands;

namespace TalleRex.Desktop.Agent.Common.Service.CommandRunners
{
    [CommandRunner(typeof(SetVeeamO365SettingsCommand))]
    public class SetVeeamO365SettingsCommandRunner : CommandRunnerBase, ICommandRunner
    {
        public void Execute(object command)
        {
            var typedCommand = (SetVeeamO365SettingsCommand)command;
            Singleton<DeviceSettings>.Inst[DeviceSettingKeys.VeeamO365Url] = typedCommand.Url;
            Singleton<DeviceSettings>.Inst[DeviceSettingKeys.VeeamO365Login] = typedCommand.Login;
            Singleton<DeviceSettings>.Inst[DeviceSettingKeys.VeeamO365Pass] = typedCommand.Password;
        }

        public bool IsLongRunning => false;
    }
}
