/*
 * Handles a reboot command with one call to WindowsService.RebootSystem, passing on nothing from
 * the command.
 */
using TalleRex.Providers.WinAgent.Commands;
using TalleRex.Desktop.Agent.Common.Attributes;
using TalleRex.Desktop.Agent.Common.Services;

namespace TalleRex.Desktop.Agent.Common.CommandRunners
{
    [CommandRunner(typeof(RebootDeviceCommand))]
    public class RebootDeviceRunner : ICommandRunner
    {
        public void Execute(object command, int commandId)
        {
            WindowsService.RebootSystem();
        }
    }
}
