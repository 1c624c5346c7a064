using TalleRex.Desktop.Agent.Common.Service.Services;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands.LocalGroup;

namespace TalleRex.Desktop.Agent.Common.Service.CommandRunners {
    [CommandRunner(typeof(DeleteUserFromGroupCommand))]
    public class DeleteUserFromGroupCommandRunner : CommandRunnerBase, ICommandRunner {
        /// <summary>
        /// Removes a user from a local group, as described by the command.
        /// </summary>
        public void Execute(object command) {
            DeleteUserFromGroupCommand cmd = (DeleteUserFromGroupCommand)command;
            LocalUsersService.Inst.DeleteUserFromGroup(cmd);
        }

        public bool IsLongRunning => false;
    }
}
