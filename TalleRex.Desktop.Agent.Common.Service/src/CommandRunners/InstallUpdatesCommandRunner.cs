using TalleRex.Desktop.Agent.Common.Service.Services;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands;

namespace TalleRex.Desktop.Agent.Common.Service.CommandRunners {
    [CommandRunner(typeof(InstallUpdatesCommand))]
    public class InstallUpdatesCommandRunner : CommandRunnerBase, ICommandRunner {
        /// <summary>
        /// Long running because installing updates can take a while; the command carries no
        /// parameters used here.
        /// </summary>
        public void Execute(object command) {
            WindowsService.Inst.InstallUpdates();
        }

        public bool IsLongRunning => true;
    }
}
