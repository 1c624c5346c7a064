/*
 * Carries one API key string and nothing else.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Commands
{
    public class UserlessRegistredCommand
    {
        public string ApiKey { get; set; }
    }
}
