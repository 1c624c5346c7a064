/*
 * Adds a Description string to the Name and SID that the delete command carries, under
 * ILocalGroupCommand.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Commands.LocalGroup
{
	public class UpdateLocalGroupCommand : ILocalGroupCommand
    {
        public string Name { get; set; }
        public string SID { get; set; }
        public string Description { get; set; }
    }
}
