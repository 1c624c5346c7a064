/*
 * Pairs a password restore type with the address it uses.
 */
namespace TalleRex.EnterpriseServer.Base.Users
{
	public class UserPasswordRestoreTypeAddress
	{
		public UserPasswordRestoreType Type { get; set; }

		public string Address { get; set; }
	}
}
