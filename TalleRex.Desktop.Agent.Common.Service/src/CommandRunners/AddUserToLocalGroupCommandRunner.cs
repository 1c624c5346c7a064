using TalleRex.Desktop.Agent.Common.Service.Services;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands.LocalGroup;

namespace TalleRex.Desktop.Agent.Common.Service.CommandRunners {
    [CommandRunner(typeof(AddUserToLocalGroupCommand))]
    public class AddUserToLocalGroupCommandRunner : CommandRunnerBase, ICommandRunner {
        /// <summary>
        /// Adds the user in the command to a local group.
        /// </summary>
        public void Execute(object command) {
            AddUserToLocalGroupCommand cmd = (AddUserToLocalGroupCommand)command;
            LocalUsersService.Inst.AddUserToLocalGroup(cmd);
        }

        public bool IsLongRunning => false;
    }
}
