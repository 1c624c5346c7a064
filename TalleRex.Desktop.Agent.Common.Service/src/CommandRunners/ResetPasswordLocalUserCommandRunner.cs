using TalleRex.Desktop.Agent.Common.Service.Services;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands.LocalUser;

namespace TalleRex.Desktop.Agent.Common.Service.CommandRunners {
    [CommandRunner(typeof(ResetPasswordLocalUserCommand))]
    public class ResetPasswordLocalUserCommandRunner : CommandRunnerBase, ICommandRunner {
        /// <summary>
        /// Sets a new password for the named local user; the password itself is never logged here.
        /// </summary>
        public void Execute(object command) {
            ResetPasswordLocalUserCommand cmd = (ResetPasswordLocalUserCommand)command;
            LocalUsersService.Inst.ResetPasswordLocalUser(cmd.Name, cmd.NewPassword);
        }

        public bool IsLongRunning => false;
    }
}
