/*
 * Adds a NewPassword string to the Name and SID that ILocalUserCommand types carry.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Commands.LocalUser
{
	public class ResetPasswordLocalUserCommand : ILocalUserCommand
	{
		public string NewPassword { get; set; }
        public string Name { get; set; }
        public string SID { get; set; }
    }
}
