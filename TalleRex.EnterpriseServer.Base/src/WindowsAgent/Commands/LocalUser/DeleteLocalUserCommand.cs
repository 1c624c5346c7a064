/*
 * Identifies a local user by Name and SID, under ILocalUserCommand.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Commands.LocalUser
{
    public class DeleteLocalUserCommand : ILocalUserCommand
    {
        public string Name { get; set; }
        public string SID { get; set; }
    }
}
