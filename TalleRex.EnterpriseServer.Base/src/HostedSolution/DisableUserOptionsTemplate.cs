/*
 * Pairs selected and locked DisableUserOption arrays with admin and set-password flags.
 */
namespace TalleRex.EnterpriseServer.Base.HostedSolution
{
    public class DisableUserOptionsTemplate
    {
        public bool IsAdmin { get; set; }
        public bool CanSetPassword { get; set; }
        public DisableUserOption[] SelectedOptions { get; set; }
        public DisableUserOption[] LockedOptions { get; set; }
    }
}
