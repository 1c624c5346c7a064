using TalleRex.Desktop.Agent.Common.Service.Services;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands.ADSync;

namespace TalleRex.Desktop.Agent.Common.Service.CommandRunners {
    /// <summary>
    /// Runs a credential change; it is long running and sends its message back on error.
    /// </summary>
    [CommandRunner(typeof(ChangeCredentialsCommand))]
    public class ChangeCredentialsCommandRunner : CommandRunnerBase, ICommandRunner {
        public void Execute(object command) {
            // The "as" cast passes null on a type mismatch instead of throwing, so the service
            // receives null.
            ChangeCredentialsService.Inst.ChangeCredentials(command as ChangeCredentialsCommand);
        }

        public bool IsLongRunning => true;

        public override bool ReturnMessageBackOnError => true;
    }
}
