/*
 * Carries only an API key string, null until assigned.
 */
namespace TalleRex.Core.Common.Providers.Base.WinAgent.Commands
{
    public class UserlessRegistredCommand
    {
        public string ApiKey { get; set; }
    }
}
