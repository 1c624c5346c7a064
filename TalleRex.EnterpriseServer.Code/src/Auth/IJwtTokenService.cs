using System.Collections.Generic;
using System.Security.Claims;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Code.Auth
{
	public interface IJwtTokenService
	{
		string GenerateAccessToken(UserInfo user, IEnumerable<Claim>? extraClaims = null);

		string GenerateRefreshToken();

		/// <summary>
		/// Throws when the token does not validate (SecurityTokenExpiredException for an expired
		/// token) instead of returning null.
		/// </summary>
		ClaimsPrincipal? ValidateToken(string token);

		int? GetUserIdFromToken(string token);

		/// <summary>
		/// Token members are meant for use only when this is true.
		/// </summary>
		bool IsEnabled { get; }
	}
}
