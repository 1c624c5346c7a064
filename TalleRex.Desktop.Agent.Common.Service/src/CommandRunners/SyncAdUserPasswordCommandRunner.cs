/*
 * Forwards the user principal name and new password of a SyncAdUserPasswordCommand to the shared
 * AdSyncService; the runner catches nothing, so any exception from that call reaches the caller.
 */
using TalleRex.Desktop.Agent.Common.Service.Services.AdSync;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands.ADSync;

namespace TalleRex.Desktop.Agent.Common.Service.CommandRunners
{
    [CommandRunner(typeof(SyncAdUserPasswordCommand))]
    public class SyncAdUserPasswordCommandRunner : CommandRunnerBase, ICommandRunner
    {
        public void Execute(object command)
        {
            var typedCommand = (SyncAdUserPasswordCommand)command;
            Singleton<AdSyncService>.Inst.SyncAdUserPassword(typedCommand.UserPrincipalName, typedCommand.NewPassword);
        }

        public bool IsLongRunning => false;
    }
}
