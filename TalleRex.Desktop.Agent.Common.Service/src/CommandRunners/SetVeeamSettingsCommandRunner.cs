/*
 * Copies the connection string from a SetVeeamSettingsCommand into the shared DeviceSettings
 * singleton, replacing any stored value; it runs synchronously, so IsLongRunning is false.
 */
using TalleRex.Desktop.Agent.Common.Service.Setting;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands;

namespace TalleRex.Desktop.Agent.Common.Service.CommandRunners
{
    [CommandRunner(typeof(SetVeeamSettingsCommand))]
    public class SetVeeamSettingsCommandRunner : CommandRunnerBase, ICommandRunner
    {
        public void Execute(object command)
        {
            var typedCommand = (SetVeeamSettingsCommand)command;

            Singleton<DeviceSettings>.Inst[DeviceSettingKeys.VeeamConnectionString] = typedCommand.ConnectionString;
        }

        public bool IsLongRunning => false;
    }
}
