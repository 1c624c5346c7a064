/*
 * Settable name and SID pair for local group commands.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Commands.LocalGroup
{
    public interface ILocalGroupCommand
    {
        string Name { get; set; }
        string SID { get; set; }
    }
}
