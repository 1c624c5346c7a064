/*
 * Plain pair of a user name and a password, with no checks.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Commands
{
    public class ChangeCredentialsCommand
    {
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}
