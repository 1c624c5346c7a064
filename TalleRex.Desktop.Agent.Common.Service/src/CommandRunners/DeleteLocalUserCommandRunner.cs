using TalleRex.Desktop.Agent.Common.Service.Services;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands.LocalUser;

namespace TalleRex.Desktop.Agent.Common.Service.CommandRunners {
    [CommandRunner(typeof(DeleteLocalUserCommand))]
    public class DeleteLocalUserCommandRunner : CommandRunnerBase, ICommandRunner {
        /// <summary>
        /// Deletes the local user named in the command.
        /// </summary>
        public void Execute(object command) {
            DeleteLocalUserCommand cmd = (DeleteLocalUserCommand)command;
            LocalUsersService.Inst.DeleteLocalUser(cmd.Name);
        }

        public bool IsLongRunning => false;
    }
}
