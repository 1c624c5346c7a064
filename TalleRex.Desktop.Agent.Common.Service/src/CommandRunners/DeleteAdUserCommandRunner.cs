using TalleRex.Desktop.Agent.Common.Service.Services.AdSync;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands.ADSync;

namespace TalleRex.Desktop.Agent.Common.Service.CommandRunners {
    /// <summary>
    /// Runs a server command that deletes a directory user identified by principal name and user
    /// data.
    /// </summary>
    [CommandRunner(typeof(DeleteAdUserCommand))]
    public class DeleteAdUserCommandRunner : CommandRunnerBase, ICommandRunner {
        /// <summary>
        /// The cast throws InvalidCastException when the command is not a DeleteAdUserCommand.
        /// </summary>
        public void Execute(object command) {
            DeleteAdUserCommand cmd = (DeleteAdUserCommand)command;
            AdSyncService.Inst.DeleteAdUser(cmd.UserPrincipalName, cmd.UserData);
        }

        public bool IsLongRunning => false;
    }
}
