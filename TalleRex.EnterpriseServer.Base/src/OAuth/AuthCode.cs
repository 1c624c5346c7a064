/*
 * Carries a user id, client id and redirect URI together.
 */
namespace TalleRex.EnterpriseServer.Base.OAuth
{
	public class AuthCode
	{
		public int UserId { get; set; }
		public string ClientId { get; set; }
		public string RedirectUri { get; set; }

	}
}
