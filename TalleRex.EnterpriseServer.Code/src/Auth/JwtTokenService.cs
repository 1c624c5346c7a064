/*
 * Issues and checks HMAC-SHA256 signed JWT access tokens and creates random refresh tokens for
 * users, including peer accounts. The signing secret, issuer, audience and lifetimes come from the
 * JWT policy settings stored for user ID 1, held in the memory cache for five minutes. IsEnabled,
 * GenerateAccessToken and ValidateToken each read those cached options, so a policy change takes
 * effect for all of them once the cache entry expires. GetUserIdFromToken only parses the token
 * and does not check its signature.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.IdentityModel.Tokens;
using TalleRex.EnterpriseServer.Base.Auth;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Code.Auth
{
    /// <summary>
    /// Service for generating and validating JWT tokens.
    /// Supports authentication with peer accounts.
    /// </summary>
    public class JwtTokenService: IJwtTokenService
    {
        private readonly IUserController _userController;
        private readonly IMemoryCache _memoryCache;
        /// <summary>
        /// Built once per service instance and reused for creating, writing, reading and validating
        /// tokens.
        /// </summary>
        private readonly JwtSecurityTokenHandler _tokenHandler;

        /// <summary>
        /// Shared cache key for every instance, so all instances that share the cache see the same
        /// options until it expires.
        /// </summary>
        private const string JwtSettingsCacheKey = "JwtAuthPolicy_Settings";
        /// <summary>
        /// Absolute expiry, so a changed secret or issuer is picked up at most five minutes later,
        /// and tokens signed with an old secret then stop validating.
        /// </summary>
        private static readonly TimeSpan CacheExpiration = TimeSpan.FromMinutes(5);

        public JwtTokenService(
            IUserController userController,
            IMemoryCache memoryCache)
        {
            _userController = userController;
            _memoryCache = memoryCache;
            _tokenHandler = new JwtSecurityTokenHandler
            {
                MapInboundClaims = false // Preserve original claim names
            };
        }

        /// <summary>
        /// Retrieves JWT options from cache or the settings of user ID 1
        /// </summary>
        private JwtOptions GetJwtOptions()
        {
            return _memoryCache.GetOrCreate(JwtSettingsCacheKey, entry =>
            {
                entry.AbsoluteExpirationRelativeToNow = CacheExpiration;
                
                // The policy is always read from the settings of user ID 1, whichever user the
                // token is for.
                var userSettings = _userController.GetUserSettingsBehalfOfUser(1, UserSettings.JWT_AUTH_POLICY);
                
                if (userSettings == null)
                {
                    // Return default options (disabled)
                    return new JwtOptions { Enabled = false };
                }

                return new JwtOptions
                {
                    Enabled = userSettings.GetBoolOrDefault(UserSettings.JWT_AUTH_POLICY_ENABLED, false),
                    SecretKey = userSettings[UserSettings.JWT_AUTH_POLICY_SECRET_KEY] ?? string.Empty,
                    Issuer = userSettings[UserSettings.JWT_AUTH_POLICY_ISSUER] ?? "TalleRex.EnterpriseServer",
                    Audience = userSettings[UserSettings.JWT_AUTH_POLICY_AUDIENCE] ?? "TalleRex.Clients",
                    AccessTokenExpirationMinutes = userSettings.GetInt(UserSettings.JWT_AUTH_POLICY_ACCESS_TOKEN_EXPIRATION_MINUTES, 360),
                    RefreshTokenExpirationDays = userSettings.GetInt(UserSettings.JWT_AUTH_POLICY_REFRESH_TOKEN_EXPIRATION_DAYS, 90)
                };
            })!;
        }

        /// <summary>
        /// Checks if JWT authentication is enabled
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                var options = GetJwtOptions();
                // Applies the same three conditions that GenerateAccessToken enforces, so callers
                // can check first instead of catching its exceptions.
                return options.Enabled && !string.IsNullOrEmpty(options.SecretKey) && options.SecretKey.Length >= 32;
            }
        }

        /// <summary>
        /// Generates an access token for the specified user
        /// </summary>
        public string GenerateAccessToken(UserInfo user, IEnumerable<Claim>? extraClaims = null)
        {
            var options = GetJwtOptions();
            
            if (!options.Enabled || string.IsNullOrEmpty(options.SecretKey))
            {
                throw new InvalidOperationException("JWT authentication is not enabled or configured.");
            }

            // Validate secret key length
            if (options.SecretKey.Length < 32)
            {
                throw new InvalidOperationException("JWT secret key must be at least 32 characters long.");
            }

            // Determine effective user ID (for peers, use ownerId for shared access)
            var effectiveUserId = user.IsPeer ? user.OwnerId : user.UserId;

            var claims = new List<Claim>
            {
                new(JwtRegisteredClaimNames.Sub, user.UserId.ToString()),
                new("name", user.Username ?? string.Empty),
                new("email", user.Email ?? string.Empty),
                new("role", user.Role.ToString()),
                new("isPeer", user.IsPeer.ToString().ToLowerInvariant()),
                new("ownerId", user.OwnerId.ToString()),
                new("peerRoleId", user.PeerRoleId.ToString()),
                new("effectiveUserId", effectiveUserId.ToString()),
                new(JwtRegisteredClaimNames.Jti, Guid.NewGuid().ToString()),
                new(JwtRegisteredClaimNames.Iat, DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString(), ClaimValueTypes.Integer64)
            };

            // Add extra claims if provided
            if (extraClaims != null)
            {
                // Appended after the built-in claims, so they add to the standard set rather than
                // replace it.
                claims.AddRange(extraClaims);
            }

            var key = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(options.SecretKey));
            var creds = new SigningCredentials(key, SecurityAlgorithms.HmacSha256);

            var tokenDescriptor = new SecurityTokenDescriptor
            {
                Subject = new ClaimsIdentity(claims),
                Expires = DateTime.UtcNow.AddMinutes(options.AccessTokenExpirationMinutes),
                Issuer = options.Issuer,
                Audience = options.Audience,
                SigningCredentials = creds
            };

            var token = _tokenHandler.CreateToken(tokenDescriptor);
            return _tokenHandler.WriteToken(token);
        }

        /// <summary>
        /// Generates a cryptographically secure refresh token
        /// </summary>
        public string GenerateRefreshToken()
        {
            var randomBytes = new byte[64]; // 512 bits
            using var rng = RandomNumberGenerator.Create();
            rng.GetBytes(randomBytes);
            // 64 bytes encode to an 88-character Base64 string. The token is only returned here
            // and is not stored or linked to a user by this method.
            return Convert.ToBase64String(randomBytes);
        }

        /// <summary>
        /// Validates a JWT token and returns the claims principal
        /// </summary>
        /// <exception cref="SecurityTokenExpiredException">Token has expired</exception>
        /// <exception cref="SecurityTokenInvalidSignatureException">Token signature is invalid</exception>
        /// <exception cref="SecurityTokenException">Token validation failed</exception>
        public ClaimsPrincipal ValidateToken(string token)
        {
            var options = GetJwtOptions();
            
            // Unlike GenerateAccessToken, only Enabled and a non-empty secret are checked here,
            // not the 32-character minimum.
            if (!options.Enabled || string.IsNullOrEmpty(options.SecretKey))
            {
                throw new InvalidOperationException("JWT authentication is not enabled or configured.");
            }

            var key = Encoding.UTF8.GetBytes(options.SecretKey);
            
            var validationParameters = new TokenValidationParameters
            {
                ValidateIssuerSigningKey = true,
                IssuerSigningKey = new SymmetricSecurityKey(key),
                ValidateIssuer = true,
                ValidIssuer = options.Issuer,
                ValidateAudience = true,
                ValidAudience = options.Audience,
                ValidateLifetime = true,
                ClockSkew = TimeSpan.Zero // No tolerance for token expiration
            };

            // Throws on a bad signature, issuer, audience or lifetime, and otherwise returns the
            // principal with the claim names kept as issued.
            return _tokenHandler.ValidateToken(token, validationParameters, out _);
        }

        /// <summary>
        /// Extracts user ID from a JWT token (without full validation)
        /// </summary>
        public int? GetUserIdFromToken(string token)
        {
            try
            {
                // ReadJwtToken only decodes the token, so the returned ID is unverified and may
                // come from a forged or expired token.
                var jwtToken = _tokenHandler.ReadJwtToken(token);
                var subClaim = jwtToken.Payload.Sub;
                
                if (!string.IsNullOrEmpty(subClaim) && int.TryParse(subClaim, out var userId))
                {
                    return userId;
                }
            }
            catch
            {
                // Token parsing failed
            }
            
            // Reached when parsing throws, sub is missing, or sub is not an integer.
            return null;
        }
    }
}
