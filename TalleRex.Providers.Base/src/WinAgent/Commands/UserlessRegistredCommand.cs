/*
 * A plain class carrying a single API key string.
 */
namespace TalleRex.Providers.WinAgent.Commands
{
   
    public class UserlessRegistredCommand
    {
        public string ApiKey { get; set; }
    }
}
