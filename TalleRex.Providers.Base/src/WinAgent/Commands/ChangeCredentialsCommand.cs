/*
 * A plain pair of user name and password, with no data-contract attributes.
 */
namespace TalleRex.Providers.WinAgent.Commands
{
   
    public class ChangeCredentialsCommand
    {
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}
