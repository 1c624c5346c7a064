using TalleRex.Desktop.Agent.Common.Service.Services.Intall;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands;

namespace TalleRex.Desktop.Agent.Common.Service.CommandRunners {
    [CommandRunner(typeof(ReinstallScreenConnectClientCommand))]
    public class ReinstallScreenConnectClientCommandRunner : CommandRunnerBase, ICommandRunner {
        public void Execute(object command) {
            // Passing true makes the service reinstall the remote-support client.
            ScreenConnectService.Inst.InstallOrRemoveIfNeed(true);
        }

        public bool IsLongRunning => false;
    }
}
