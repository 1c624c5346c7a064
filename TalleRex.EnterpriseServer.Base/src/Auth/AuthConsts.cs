/*
 * Fixed lifetimes as static readonly TimeSpans: tokens of 30 and 5 minutes, 60 minute access
 * tokens and 7 day refresh tokens.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.Auth;

public class AuthConsts
{
    public static readonly TimeSpan TokenExpirationTime = TimeSpan.FromMinutes(30);
    public static readonly TimeSpan ExternalTokenExpirationTime = TimeSpan.FromMinutes(5);
    public static readonly TimeSpan JwtAccessTokenExpiration = TimeSpan.FromMinutes(60);
    public static readonly TimeSpan JwtRefreshTokenExpiration = TimeSpan.FromDays(7);
}
