/*
 * Wraps one WingetSettings object with no other data.
 */
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Commands
{
    public class RunWingetCommand
    {
        public WingetSettings WingetSettings { get; set; }
    }
}
