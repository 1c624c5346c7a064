/*
 * Handles a repair-settings command by calling RepairService.Run; nothing from the command or its
 * id reaches it.
 */
using TalleRex.Providers.WinAgent.Commands;
using TalleRex.Desktop.Agent.Common.Attributes;
using TalleRex.Desktop.Agent.Common.Services;

namespace TalleRex.Desktop.Agent.Common.CommandRunners
{
    [CommandRunner(typeof(RepairSettingsCommand))]
    public class RepairSettingsRunner : ICommandRunner
    {
        public void Execute(object command, int commandId)
        {
            RepairService.Run();
        }
    }
}
