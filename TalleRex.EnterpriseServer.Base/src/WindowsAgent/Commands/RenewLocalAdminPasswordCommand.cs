/*
 * Carries one string naming the local admin account.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Commands
{
    public class RenewLocalAdminPasswordCommand
    {
        public string LocalAdmin { get; set; }
    }
}
