/*
 * An empty class with no attributes; its type alone names the request.
 */
using TalleRex.Providers.WinAgent.Commands;

namespace TalleRex.Providers.WinAgent.Commands
{
    public class ReinstallScreenConnectClientCommand
    {
    }
}
