using TalleRex.Desktop.Agent.Common.Service.Services;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands;

namespace TalleRex.Desktop.Agent.Common.Service.CommandRunners {
    [CommandRunner(typeof(RunWindowsDiskCleanupCommand))]
    public class RunWindowsDiskCleanupCommandRunner : CommandRunnerBase, ICommandRunner {
        public bool IsLongRunning => false;

        /// <summary>
        /// Runs disk cleanup with the settings the server sent.
        /// </summary>
        public void Execute(object command) {
            var cmd = (RunWindowsDiskCleanupCommand)command;
            WindowsCleanupService.Inst.RunWindowsDiskCleanup(cmd.CleanupSettings);
        }
    }
}
