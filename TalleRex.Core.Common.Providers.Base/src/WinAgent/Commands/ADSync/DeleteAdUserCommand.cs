/*
 * Same identifying fields and profile as the create command but without a password; both ids are 0
 * when unset.
 */
using TalleRex.Core.Common.HostedSolution;

namespace TalleRex.Core.Common.Providers.Base.WinAgent.Commands.ADSync
{
    public class DeleteAdUserCommand : IAdSyncCommand
    {
        public int AccountId { get; set; }
        public int RemoteAdUserId { get; set; }
        public string UserPrincipalName { get; set; }
        public OrganizationUser UserData { get; set; }
    }
}
