/*
 * Settable account id, remote user id and principal name that AD sync commands share.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Commands.ADSync
{
    public interface IAdSyncCommand
    {
        int AccountId { get; set; }
        int RemoteAdUserId { get; set; }
        string UserPrincipalName { get; set; }
    }
}
