/*
 * Result codes for JWT authentication, numbered 0 to 9 in declared order with Success as the
 * default, and the claim type strings used in those tokens.
 */
namespace TalleRex.EnterpriseServer.Base.Auth
{
    public enum JwtAuthResultCode
    {
        Success,
        InvalidCredentials,
        AccountLocked,
        AccountNotActive,
        TwoFactorRequired,
        InvalidTwoFactor,
        InvalidRefreshToken,
        TokenExpired,
        JwtNotEnabled,
        UserNotFound
    }

    /// <summary>
    /// Constants compile into each caller, so callers must be rebuilt if a value changes.
    /// </summary>
    public static class JwtClaimNames
    {
        public const string Role = "role";
        public const string IsPeer = "isPeer";
        public const string OwnerId = "ownerId";
        public const string PeerRoleId = "peerRoleId";
        public const string EffectiveUserId = "effectiveUserId";
        public const string ClientId = "clientId";
    }
}
