using TalleRex.Desktop.Agent.Common.Service.Services;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands;

namespace TalleRex.Desktop.Agent.Common.Service.CommandRunners {
    [CommandRunner(typeof(OrganizationDeviceSettingsChangedCommand))]
    public class OrganizationDeviceSettingsChangedCommandRunner : CommandRunnerBase, ICommandRunner {
        public void Execute(object command) {
            // The settings are supplied lazily, through a delegate that reads them from the
            // command.
            SystemSettingsService.Inst.ResetOrgDeviceSettings(() => {
                return (command as OrganizationDeviceSettingsChangedCommand).Settings;
            });
        }

        public bool IsLongRunning => false;
    }
}
