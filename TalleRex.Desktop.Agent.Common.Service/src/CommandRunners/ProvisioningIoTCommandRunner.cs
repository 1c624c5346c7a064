using TalleRex.Desktop.Agent.Common.Service.Services;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands;

namespace TalleRex.Desktop.Agent.Common.Service.CommandRunners {
    [CommandRunner(typeof(ProvisioningIoTCommand))]
    public class ProvisioningIoTCommandRunner : CommandRunnerBase, ICommandRunner {
        public void Execute(object command) {
            ProvisioningIoTCommand cmd = (ProvisioningIoTCommand)command;
            // Only the first 60 characters of the connection string are logged, so the full string
            // stays out of the log.
            this.Log.Info("Set connection string: " + global::TalleRex.Desktop.Agent.Common.Log.Ellipsis(cmd.ConnectionString, 60));
            AzureIoTService.Inst.SetIoTConnectionString(cmd.ConnectionString);
        }

        public bool IsLongRunning => false;
    }
}
