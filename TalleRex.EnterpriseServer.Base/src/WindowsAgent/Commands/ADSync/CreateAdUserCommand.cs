/*
 * Data holder pairing an AdSyncUser with a password, two integer ids and a principal name;
 * implementing IAdSyncCommand lets it go wherever that interface is accepted.
 */
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands.ADSync;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Commands.ADSync
{
    public class CreateAdUserCommand : IAdSyncCommand
    {
        public AdSyncUser UserData { get; set; }
        public string Password { get; set; }
        public int AccountId { get; set; }
        public int RemoteAdUserId { get; set; }
        public string UserPrincipalName { get; set; }
    }
}
