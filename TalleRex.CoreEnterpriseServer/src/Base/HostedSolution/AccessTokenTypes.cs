/*
 * Token purpose types, with PasswordReset as the only member at value 1.
 */
namespace TalleRex.CoreEnterpriseServer.Base.HostedSolution
{
	public enum AccessTokenTypes
	{
		PasswordReset = 0x0001
	}
}
