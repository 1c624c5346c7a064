using TalleRex.Desktop.Agent.Common.Service.Services;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands;

namespace TalleRex.Desktop.Agent.Common.Service.CommandRunners
{
    /// <summary>
    /// Checks the Windows Update components and repairs them when they are faulty.
    /// </summary>
    [CommandRunner(typeof(RemediateWindowsUpdateCommand))]
    public class RemediateWindowsUpdateCommandRunner : CommandRunnerBase, ICommandRunner
    {
        public void Execute(object command)
        {
            WindowsUpdateService.Inst.CheckAndRemediateHealth();
        }

        public bool IsLongRunning => true;
    }
}
