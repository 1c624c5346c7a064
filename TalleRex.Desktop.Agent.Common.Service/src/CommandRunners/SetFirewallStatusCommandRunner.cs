using TalleRex.Desktop.Agent.Common.Service.Services;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands;

namespace TalleRex.Desktop.Agent.Common.Service.CommandRunners {
    [CommandRunner(typeof(SetFirewallStatusCommand))]
    public class SetFirewallStatusCommandRunner : CommandRunnerBase, ICommandRunner {
        public void Execute(object command) {
            SetFirewallStatusCommand cmd = (SetFirewallStatusCommand)command;
            // The heartbeat runs after the firewall change so that it reports the new state.
            FirewallService.Inst.SetFirewallStatus(cmd.Command);
            // A fresh heartbeat carries the new firewall state up immediately.
            SystemProcessService.Inst.InvokeInUserScope("Heartbeat", null, true);
        }

        public bool IsLongRunning => false;
    }
}
