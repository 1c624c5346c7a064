/*
 * Holds one FirewallCommand value as its entire payload.
 */
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Commands
{
    public class SetFirewallStatusCommand
    {
        public FirewallCommand Command { get; set; }
    }
}
