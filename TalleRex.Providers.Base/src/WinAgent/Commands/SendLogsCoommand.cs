/*
 * A plain class holding a single UserId, without data-contract attributes.
 */
namespace TalleRex.Providers.WinAgent.Commands
{
    
    public class SendLogsCoommand
    {
        public int UserId { get; set; }
    }
}
