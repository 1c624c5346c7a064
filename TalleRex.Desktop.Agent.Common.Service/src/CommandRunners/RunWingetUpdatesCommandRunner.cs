using TalleRex.Desktop.Agent.Common.Service.Services;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands;

namespace TalleRex.Desktop.Agent.Common.Service.CommandRunners {
    [CommandRunner(typeof(RunWingetCommand))]
    public class RunWingetUpdatesCommandRunner : CommandRunnerBase, ICommandRunner {
        public bool IsLongRunning => true;

        /// <summary>
        /// Runs app updates with the supplied settings; long running, since updates can take a
        /// while.
        /// </summary>
        public void Execute(object command) {
            var cmd = (RunWingetCommand)command;
            ApplicationsUpdateService.Inst.RunWingetUpdates(cmd.WingetSettings);
        }
    }
}
