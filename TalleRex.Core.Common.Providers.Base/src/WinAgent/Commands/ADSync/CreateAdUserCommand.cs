/*
 * Data for creating a user in a remote directory sync: account id, remote user id, principal name,
 * profile data and a password.
 */
using TalleRex.Core.Common.HostedSolution;

namespace TalleRex.Core.Common.Providers.Base.WinAgent.Commands.ADSync
{
    public class CreateAdUserCommand : IAdSyncCommand
    {
        public int AccountId { get; set; }
        public int RemoteAdUserId { get; set; }
        public string UserPrincipalName { get; set; }
        public OrganizationUser UserData { get; set; }
        public string Password { get; set; }
    }
}
