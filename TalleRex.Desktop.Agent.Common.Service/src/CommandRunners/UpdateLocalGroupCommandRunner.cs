using TalleRex.Desktop.Agent.Common.Service.Services;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands.LocalGroup;

namespace TalleRex.Desktop.Agent.Common.Service.CommandRunners {
    [CommandRunner(typeof(UpdateLocalGroupCommand))]
    public class UpdateLocalGroupCommandRunner : CommandRunnerBase, ICommandRunner {
        /// <summary>
        /// Applies the command's changes to an existing local group.
        /// </summary>
        public void Execute(object command) {
            UpdateLocalGroupCommand cmd = (UpdateLocalGroupCommand)command;
            LocalUsersService.Inst.UpdateLocalGroup(cmd);
        }

        public bool IsLongRunning => false;
    }
}
