using TalleRex.Desktop.Agent.Common.Service.Services.AdSync;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands.ADSync;

namespace TalleRex.Desktop.Agent.Common.Service.CommandRunners {
    /// <summary>
    /// Runs a server command that creates a directory user from the principal name, user data and
    /// password.
    /// </summary>
    [CommandRunner(typeof(CreateAdUserCommand))]
    public class CreateAdUserCommandRunner : CommandRunnerBase, ICommandRunner {
        /// <summary>
        /// The cast throws InvalidCastException if the dispatcher passes a command of another type.
        /// </summary>
        public void Execute(object command) {
            CreateAdUserCommand cmd = (CreateAdUserCommand)command;
            AdSyncService.Inst.CreateAdUser(cmd.UserPrincipalName, cmd.UserData, cmd.Password);
        }

        public bool IsLongRunning => false;
    }
}
