/*
 * Handles a delete-device command by running three removal helpers in order: the remote app
 * connection, then the integration, then the application.
 */
using TalleRex.Providers.WinAgent.Commands;
using TalleRex.Desktop.Agent.Common.Attributes;
using TalleRex.Desktop.Agent.Common.Helpers;
using TalleRex.Desktop.Agent.Common.Services;

namespace TalleRex.Desktop.Agent.Common.CommandRunners
{
    [CommandRunner(typeof(DeleteDeviceCommand))]
    public class DeleteDeviceCommandRunner : ICommandRunner
    {
        public void Execute(object command, int commandId)
        {
            RemoteAppHelper.RemoveConnection();
            ScreenConnectIntegration.RemoveScreenConnect();
            // Runs last, after the connection and integration removals.
            AppHelper.ForceRemoveApplication();
        }
    }
}
