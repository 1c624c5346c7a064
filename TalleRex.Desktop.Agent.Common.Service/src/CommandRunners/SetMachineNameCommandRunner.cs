using TalleRex.Desktop.Agent.Common.Service.Services;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands;

namespace TalleRex.Desktop.Agent.Common.Service.CommandRunners {
    [CommandRunner(typeof(SetMachineNameCommand))]
    public class SetMachineNameCommandRunner : CommandRunnerBase, ICommandRunner {
        public void Execute(object command) {
            SetMachineNameCommand renameCmd = (SetMachineNameCommand)command;
            // Reboots only when the rename reports success, because a new name takes effect only
            // after restart.
            if (WindowsService.Inst.SetMachineName(renameCmd.Name)) {
                WindowsService.Inst.RebootSystem();
            }
        }

        public bool IsLongRunning => false;
    }
}
