/*
 * Starts an update of the agent application through the shared UpdateService when an
 * UpdateAgentCommand arrives; the command object itself is never read.
 */
using TalleRex.Desktop.Agent.Common.Service.Services;
using TalleRex.Desktop.Agent.Common.Services;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands;

namespace TalleRex.Desktop.Agent.Common.Service.CommandRunners
{
    [CommandRunner(typeof(UpdateAgentCommand))]
    public class UpdateAgentCommandRunner : CommandRunnerBase, ICommandRunner
    {
        public void Execute(object command)
        {
            Singleton<UpdateService>.Inst.UpdateApplication();
        }

        public bool IsLongRunning => false;
    }
}
