/*
 * An IAdSyncCommand payload with the same four properties as SyncAdUserCommand; only the type
 * tells the two requests apart.
 */
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Commands.ADSync
{
    public class DeleteAdUserCommand : IAdSyncCommand
    {
        public AdSyncUser UserData { get; set; }

        public int AccountId { get; set; }

        public int RemoteAdUserId { get; set; }

        public string UserPrincipalName { get; set; }
    }
}
