/*
 * Holds an access token, a refresh token and an expiry count as plain settable values.
 */
namespace TalleRex.EnterpriseServer.Base.ManageEngine
{
	public class ManageEngineSdpAccessToken
	{
		public string AccessToken { get; set; }

		public string RefreshToken { get; set; }

		public long ExpiresIn { get; set; }
	}
}
