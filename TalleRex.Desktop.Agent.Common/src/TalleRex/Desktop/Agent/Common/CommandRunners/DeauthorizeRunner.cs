/*
 * Handles a deauthorize command by unmapping drives first and then deleting the stored credential
 * that InstallUpdatesCommandRunner reads under the same name.
 */
using TalleRex.Providers.WinAgent.Commands;
using TalleRex.Desktop.Agent.Common.Attributes;
using TalleRex.Desktop.Agent.Common.Services;

namespace TalleRex.Desktop.Agent.Common.CommandRunners
{
    [CommandRunner(typeof(DeauthorizeCommand))]
    public class DeauthorizeRunner : ICommandRunner
    {
        public void Execute(object command, int commandId)
        {
            var deauthorizeCommand = (DeauthorizeCommand)command;

            Log.For(typeof(DeauthorizeRunner)).Info("Unmap for Deauthorization");
            MapDriveService.Unmap();

            Log.For(typeof(DeauthorizeRunner)).Info("Clear credentials for Deauthorization");
            // Once this is deleted, InstallUpdatesCommandRunner finds no credential and does not
            // launch its update process.
            new CredentialService().Delete("SyteraMapDriveClient");
        }
    }
}
