using TalleRex.Desktop.Agent.Common.Service.Services;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands;

namespace TalleRex.Desktop.Agent.Common.Service.CommandRunners
{
    /// <summary>
    /// Drops the backup sync's time mark, so its next run sends the whole history.
    /// </summary>
    [CommandRunner(typeof(ResetVeeamCheckpointCommand))]
    public class ResetVeeamCheckpointCommandRunner : CommandRunnerBase, ICommandRunner
    {
        public void Execute(object command)
        {
            VeeamSyncService.Inst.ResetTimeMark();
        }

        public bool IsLongRunning => false;
    }
}
