/*
 * Names a local group and a user as two plain strings.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Commands.LocalGroup
{
	public class AddUserToLocalGroupCommand
	{
		public string GroupName { get; set; }
		public string UserName { get; set; }
	}
}
