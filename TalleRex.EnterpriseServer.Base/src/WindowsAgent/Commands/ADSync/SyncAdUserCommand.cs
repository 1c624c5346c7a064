using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Commands.ADSync
{
    /// <summary>
    /// An IAdSyncCommand payload carrying full AdSyncUser data alongside the account id, remote
    /// user id and principal name.
    /// </summary>
    public class SyncAdUserCommand : IAdSyncCommand
    {
        public AdSyncUser UserData { get; set; }

        public int AccountId { get; set; }

        public int RemoteAdUserId { get; set; }

        public string UserPrincipalName { get; set; }
    }
}
