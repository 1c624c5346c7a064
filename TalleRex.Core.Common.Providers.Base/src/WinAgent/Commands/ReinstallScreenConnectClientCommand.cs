/*
 * Has no members, so it carries no data beyond its type.
 */
namespace TalleRex.Core.Common.Providers.Base.WinAgent.Commands
{
    public class ReinstallScreenConnectClientCommand
    {
        
    }
}
