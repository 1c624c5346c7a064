using TalleRex.Desktop.Agent.Common.Service.Services;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands;

namespace TalleRex.Desktop.Agent.Common.Service.CommandRunners
{
    /// <summary>
    /// Runs the backup sync now, without waiting for the six-hour window.
    /// </summary>
    [CommandRunner(typeof(ForceVeeamSyncCommand))]
    public class ForceVeeamSyncCommandRunner : CommandRunnerBase, ICommandRunner
    {
        public void Execute(object command)
        {
            VeeamSyncService.Inst.Run(SystemApiService.Inst.GetAgentAccessModel(), force: true);
        }

        public bool IsLongRunning => true;
    }
}
