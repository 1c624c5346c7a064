using TalleRex.Desktop.Agent.Common.Service.Services;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands;

namespace TalleRex.Desktop.Agent.Common.Service.CommandRunners {
    [CommandRunner(typeof(RebootDeviceCommand))]
    public class RebootDeviceCommandRunner : CommandRunnerBase, ICommandRunner {
        /// <summary>
        /// Reboots immediately and takes no command parameters.
        /// </summary>
        public void Execute(object command) {
            WindowsService.Inst.RebootSystem();
        }

        public bool IsLongRunning => false;
    }
}
