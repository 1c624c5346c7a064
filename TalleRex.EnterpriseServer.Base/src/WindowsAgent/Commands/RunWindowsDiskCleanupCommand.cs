/*
 * Wraps one CleanupSettings object and adds nothing else.
 */
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Commands
{
    public class RunWindowsDiskCleanupCommand
    {
        public CleanupSettings CleanupSettings { get; set; }
    }
}
