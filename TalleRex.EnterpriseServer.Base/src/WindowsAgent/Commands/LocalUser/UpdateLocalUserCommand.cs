/*
 * Full local-user state: Name and SID, two text fields and four booleans. The booleans are
 * non-nullable, so any flag that is left unset arrives as false.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Commands.LocalUser
{
	public class UpdateLocalUserCommand : ILocalUserCommand
    {
        public string Name { get; set; }
        public string SID { get; set; }
        public string FullName { get; set; }
        public string Description { get; set; }
        public bool PasswordExpired { get; set; }
        public bool PasswordChangeable { get; set; }
        public bool PasswordExpires { get; set; }
        public bool Disabled { get; set; }
    }
}
