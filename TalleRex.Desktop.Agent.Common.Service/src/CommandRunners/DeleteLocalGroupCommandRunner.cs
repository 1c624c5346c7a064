using TalleRex.Desktop.Agent.Common.Service.Services;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands.LocalGroup;

namespace TalleRex.Desktop.Agent.Common.Service.CommandRunners {
    [CommandRunner(typeof(DeleteLocalGroupCommand))]
    public class DeleteLocalGroupCommandRunner : CommandRunnerBase, ICommandRunner {
        /// <summary>
        /// Deletes the local group named in the command.
        /// </summary>
        public void Execute(object command) {
            DeleteLocalGroupCommand cmd = (DeleteLocalGroupCommand)command;
            LocalUsersService.Inst.DeleteLocalGroup(cmd.Name);
        }

        public bool IsLongRunning => false;
    }
}
