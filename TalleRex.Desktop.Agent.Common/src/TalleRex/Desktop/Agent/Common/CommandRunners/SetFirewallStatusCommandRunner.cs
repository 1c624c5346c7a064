/*
 * Applies the firewall status carried in the command through the service manager and then sends an
 * immediate heartbeat, logging any failure instead of rethrowing it.
 */
using System;
using TalleRex.Desktop.Agent.Common.Attributes;
using TalleRex.Desktop.Agent.Common.Helpers;
using TalleRex.Desktop.Agent.Common.Services;
using TalleRex.Providers.WinAgent.Commands;

namespace TalleRex.Desktop.Agent.Common.CommandRunners
{
    [CommandRunner(typeof(SetFirewallStatusCommand))]
    public class SetFirewallStatusCommandRunner : ICommandRunner
    {
        public void Execute(object command, int commandId)
        {
            try
            {
                SetFirewallStatusCommand setFirewallStatusCommand = (SetFirewallStatusCommand)command;
                // With no service manager, the null-conditional call skips the firewall change,
                // but the heartbeat below still runs.
                AppHelper.GetServiceManager()?.SetFirewallStatus(setFirewallStatusCommand.Command);
                CommunicationService.Heartbeat(true);
            }
            catch (Exception exception)
            {
                Log.For(typeof (SetFirewallStatusCommandRunner)).Error("Heartbeat failed.", exception);

            }
        }
    }
}
