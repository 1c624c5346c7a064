/*
 * Holds a user name and password pair, both plain strings.
 */
namespace TalleRex.Core.Common.Providers.Base.WinAgent.Commands
{
    public class ChangeCredentialsCommand
    {
        public string UserName { get; set; }

        public string Password { get; set; }
    }
}
