/*
 * Members every AD sync command exposes: user principal name plus two ids.
 */
namespace TalleRex.Providers.WinAgent.Commands.ADSync
{
    public interface IAdSyncCommand
    {
        string UserPrincipalName { get; set; }
        int RemoteAdUserId { get; set; }
        int AccountId { get; set; }
    }
}
