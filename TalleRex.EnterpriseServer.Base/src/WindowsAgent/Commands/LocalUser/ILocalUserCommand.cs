/*
 * Settable name and SID pair for local user commands.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Commands.LocalUser
{
    public interface ILocalUserCommand
    {
        string Name { get; set; }
        string SID { get; set; }
    }
}
