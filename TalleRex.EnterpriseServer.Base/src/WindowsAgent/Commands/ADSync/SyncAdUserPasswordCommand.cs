/*
 * An IAdSyncCommand payload that carries a new password string instead of AdSyncUser data, plus
 * the same identifying fields.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Commands.ADSync
{
    public class SyncAdUserPasswordCommand : IAdSyncCommand
    {
        public string NewPassword { get; set; }

        public int AccountId { get; set; }

        public int RemoteAdUserId { get; set; }

        public string UserPrincipalName { get; set; }
    }
}
