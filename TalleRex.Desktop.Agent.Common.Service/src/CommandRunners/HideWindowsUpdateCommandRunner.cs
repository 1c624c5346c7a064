using TalleRex.Desktop.Agent.Common.Service.Services;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands;
using System;

namespace TalleRex.Desktop.Agent.Common.Service.CommandRunners {
    [CommandRunner(typeof(HideWindowsUpdateCommand))]
    public class HideWindowsUpdateCommandRunner : CommandRunnerBase, ICommandRunner {
        /// <summary>
        /// Hides one update by title, then refreshes the heartbeat so the new count is reported.
        /// </summary>
        public void Execute(object command) {
            HideWindowsUpdateCommand cmd = (HideWindowsUpdateCommand)command;
            WindowsUpdateService.Inst.HideUpdate(cmd.UpdateTitle);
            // The heartbeat cache would otherwise hold the old missing-updates count.
            // Drop it and send a fresh (user-context) heartbeat right away.
            HeartbeatService.Inst.ResetCache();
            // A failed heartbeat must not fail the hide, which has already been applied.
            try {
                SystemProcessService.Inst.InvokeInUserScope("FullHeartbeat", null, true);
            }
            catch (Exception ex) {
                this.Log.Warn(ex, $"{nameof(HideWindowsUpdateCommandRunner)}: post-hide heartbeat failed (non-fatal).");
            }
            // Completion is raised only after the heartbeat attempt, whether it succeeded or not.
            OnCompleted();
        }

        public bool IsLongRunning => true;
    }
}
