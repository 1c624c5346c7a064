/*
 * Carries only a user id, which is 0 when left unset.
 */
namespace TalleRex.Core.Common.Providers.Base.WinAgent.Commands
{
    public class SendLogsCoommand
    {
        public int UserId { get; set; }
    }
}
