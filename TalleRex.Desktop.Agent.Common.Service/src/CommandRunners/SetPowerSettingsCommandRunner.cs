using TalleRex.Desktop.Agent.Common.Service.Services;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands;

namespace TalleRex.Desktop.Agent.Common.Service.CommandRunners {
    [CommandRunner(typeof(SetPowerSettingsCommand))]
    public class SetPowerSettingsCommandRunner : CommandRunnerBase, ICommandRunner {
        public void Execute(object command) {
            SetPowerSettingsCommand cmd = (SetPowerSettingsCommand)command;

            // The second argument picks AC (true) or battery (false) power.
            PowerManagementService.Inst.SetSleepTimeout(cmd.SleepTimeout, true);
            PowerManagementService.Inst.SetSleepTimeout(cmd.SleepTimeoutDCPower, false);
            // Display timeouts, again for AC and then battery.
            PowerManagementService.Inst.SetDisplayTimeout(cmd.DisplayTimeout, true);
            PowerManagementService.Inst.SetDisplayTimeout(cmd.DisplayTimeoutDCPower, false);
        }

        public bool IsLongRunning => false;
    }
}
