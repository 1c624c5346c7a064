/*
 * Handles an agent update command by asking the service manager to update the application, doing
 * nothing when no manager is available.
 */
using TalleRex.Providers.WinAgent.Commands;
using TalleRex.Desktop.Agent.Common.Attributes;
using TalleRex.Desktop.Agent.Common.Helpers;

namespace TalleRex.Desktop.Agent.Common.CommandRunners
{
    [CommandRunner(typeof(UpdateAgentCommand))]
    public class UpdateAgentRunner : ICommandRunner
    {
        public void Execute(object command, int commandId)
        {
            AppHelper.GetServiceManager()?.UpdateAppliction();
        }
    }
}
