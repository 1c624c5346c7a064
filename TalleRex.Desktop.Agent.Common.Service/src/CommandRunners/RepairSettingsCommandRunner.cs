using TalleRex.Desktop.Agent.Common.Service.Services;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands;
using System;

namespace TalleRex.Desktop.Agent.Common.Service.CommandRunners {
    [CommandRunner(typeof(RepairSettingsCommand))]
    public class RepairSettingsCommandRunner : CommandRunnerBase, ICommandRunner {
        public void Execute(object command) {
            // No interactive user => run the repair engine here in the Service host.
            if (ProcessStarter.GetCurrentUserToken() == IntPtr.Zero) {
                new ServiceManager().RepairSettings();
            }
            else {
                SystemProcessService.Inst.InvokeInUserScope("RepairSettingsForced", null, true);
            }

            // settings must be applied in all cases
            SystemSettingsService.Inst.ResetOrgDeviceSettings(() => {
                return (command as RepairSettingsCommand).Settings;
            });
        }

        public bool IsLongRunning => false;
    }
}
