using TalleRex.Desktop.Agent.Common.Service.Services;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands;

namespace TalleRex.Desktop.Agent.Common.Service.CommandRunners {
    /// <summary>
    /// Renews the password of the local admin account given in the command.
    /// </summary>
    [CommandRunner(typeof(RenewLocalAdminPasswordCommand))]
    public class RenewLocalAdminPasswordCommandRunner : CommandRunnerBase, ICommandRunner {
        public bool IsLongRunning => false;

        public void Execute(object command) {
            RenewLocalAdminPasswordCommand cmd = (RenewLocalAdminPasswordCommand)command;
            LocalUsersService.Inst.RenewLocalAdminPassword(cmd.LocalAdmin);
        }
    }
}
