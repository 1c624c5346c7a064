/*
 * Hands the user principal name and user data from a SyncAdUserCommand to the shared
 * AdSyncService, which does the synchronization; this runner only casts the command and forwards
 * the two values.
 */
using TalleRex.Desktop.Agent.Common.Service.Services.AdSync;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands.ADSync;

namespace TalleRex.Desktop.Agent.Common.Service.CommandRunners
{
    [CommandRunner(typeof(SyncAdUserCommand))]
    public class SyncAdUserCommandRunner : CommandRunnerBase, ICommandRunner
    {
        public void Execute(object command)
        {
            var typedCommand = (SyncAdUserCommand)command;
            Singleton<AdSyncService>.Inst.SyncAdUser(typedCommand.UserPrincipalName, typedCommand.UserData);
        }

        public bool IsLongRunning => false;
    }
}
