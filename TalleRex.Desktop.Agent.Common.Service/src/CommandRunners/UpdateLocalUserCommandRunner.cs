using TalleRex.Desktop.Agent.Common.Service.Services;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands.LocalUser;

namespace TalleRex.Desktop.Agent.Common.Service.CommandRunners {
    [CommandRunner(typeof(UpdateLocalUserCommand))]
    public class UpdateLocalUserCommandRunner : CommandRunnerBase, ICommandRunner {
        /// <summary>
        /// Applies the command's changes to an existing local user.
        /// </summary>
        public void Execute(object command) {
            UpdateLocalUserCommand cmd = (UpdateLocalUserCommand)command;
            LocalUsersService.Inst.UpdateLocalUser(cmd);
        }

        public bool IsLongRunning => false;
    }
}
