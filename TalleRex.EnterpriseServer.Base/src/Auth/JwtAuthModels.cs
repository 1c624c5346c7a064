/*
 * JWT request and response shapes: a username and password request with an optional two-factor
 * code, and a refresh request carrying the refresh token. The response holds a result code, both
 * tokens with their expiry times, the user's identity and an error message.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.Auth;

public class JwtTokenRequest
{
    public string Username { get; set; }
    public string Password { get; set; }
    public string TwoFactorCode { get; set; }
}

public class JwtRefreshRequest
{
    public string RefreshToken { get; set; }
}

public class JwtTokenResponse
{
    public JwtAuthResultCode Result { get; set; }
    public string AccessToken { get; set; }
    public string RefreshToken { get; set; }
    public DateTime AccessTokenExpires { get; set; }
    public DateTime RefreshTokenExpires { get; set; }
    public int UserId { get; set; }
    public string Username { get; set; }
    public string Email { get; set; }
    /// <summary>
    /// Fully qualified because this file does not import the Users namespace.
    /// </summary>
    public Users.UserRole Role { get; set; }
    public bool IsPeer { get; set; }
    public int OwnerId { get; set; }
    public int PeerRoleId { get; set; }
    public int EffectiveUserId { get; set; }
    public string ErrorMessage { get; set; }
}
