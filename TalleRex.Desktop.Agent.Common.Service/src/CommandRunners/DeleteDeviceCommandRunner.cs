using TalleRex.Desktop.Agent.Common.Service.Services;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands;
using System;

namespace TalleRex.Desktop.Agent.Common.Service.CommandRunners {
    [CommandRunner(typeof(DeleteDeviceCommand))]
    public class DeleteDeviceCommandRunner : CommandRunnerBase, ICommandRunner {
        /// <summary>
        /// Cleans the device first, then signals completion before the agent removes itself.
        /// </summary>
        public void Execute(object command) {
            CleanupService.Inst.CleanUpDevice(false, true);
            // Completion is raised before removal, since removing the agent may end this process.
            OnCompleted();

            // remove agent and reset device
            try {
                CleanupService.Inst.RemoveAzureIoT();
                WindowsService.Inst.ForceRemoveApplication();
            }
            catch (Exception e) {
                this.Log.Error(e, $"{nameof(DeleteDeviceCommandRunner)} error");
            }
        }

        public bool IsLongRunning => false;
    }
}
