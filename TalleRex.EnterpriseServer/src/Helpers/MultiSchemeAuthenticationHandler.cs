using TalleRex.Base.Access;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Auth;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.Users.AiApiKey;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.Tokens;
using System;
using System.Linq;
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Text;
using System.Text.Encodings.Web;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Helpers;

public class MultiSchemeAuthenticationHandler : AuthenticationHandler<AuthenticationSchemeOptions>
{
  private readonly SecurityContext _securityContext;
  private readonly IUserController _userController;
  private readonly IJwtTokenService _jwtTokenService;
  private readonly IDbContextFactory _dbContextFactory;
  private readonly IMemoryCache _memoryCache;

  /// <summary>Custom header for AI API key authentication.</summary>
  public const string AiApiKeyHeader = "X-API-Key";

  /// <summary>AuthenticationType stamped on the security context for AI API key requests.</summary>
  public const string AiApiKeyAuthenticationType = "AiApiKeyAuthentication";

  public MultiSchemeAuthenticationHandler(
    IOptionsMonitor<AuthenticationSchemeOptions> options,
    ILoggerFactory logger,
    UrlEncoder encoder,
    SecurityContext securityContext,
    IUserController userController,
    IJwtTokenService jwtTokenService,
    IDbContextFactory dbContextFactory,
    IMemoryCache memoryCache)
    : base(options, logger, encoder)
  {
    _securityContext = securityContext;
    _userController = userController;
    _jwtTokenService = jwtTokenService;
    _dbContextFactory = dbContextFactory;
    _memoryCache = memoryCache;
  }

  /// <summary>
  /// The X-API-Key header is checked first. When it is present, the Authorization header is never
  /// looked at, even if the key fails.
  /// </summary>
  protected override Task<AuthenticateResult> HandleAuthenticateAsync()
  {
    // AI API key authentication (holder-bound MCP client credentials)
    if (Request.Headers.TryGetValue(AiApiKeyHeader, out var aiApiKeyHeader))
    {
      var rawKey = aiApiKeyHeader.ToString();
      // An empty or whitespace-only key fails instead of falling through to the Authorization
      // header. The context is reset the same way as on every other failure path.
      if (string.IsNullOrWhiteSpace(rawKey))
      {
        _securityContext.Initialize(
          1,
          null,
          null,
          false,
          null);
        return Task.FromResult(AuthenticateResult.Fail("Empty X-API-Key header"));
      }

      return Task.FromResult(HandleAiApiKeyAuth(rawKey));
    }

    // With no credentials at all, NoResult lets anonymous endpoints proceed. Endpoints that
    // require a user get the challenge below instead.
    if (!Request.Headers.ContainsKey("Authorization"))
    {
      _securityContext.Initialize(
        1,
        null,
        null,
        false,
        null);
      // No auth header present — return NoResult so auth doesn't fail
      return Task.FromResult(AuthenticateResult.NoResult());
    }

    try
    {
      // Parse throws on a malformed header, and the catch turns that into a failure. The scheme
      // match ignores case, so "BEARER" and "bearer" behave alike.
      var headerValue = AuthenticationHeaderValue.Parse(Request.Headers["Authorization"]);

      return headerValue.Scheme.ToLowerInvariant() switch
      {
        "basic" => Task.FromResult(HandleBasicAuth(headerValue.Parameter)),
        "bearer" => Task.FromResult(HandleBearerAuth(headerValue.Parameter)),
        _ => Task.FromResult(AuthenticateResult.Fail("Unsupported authentication scheme: " + headerValue.Scheme))
      };
    }
    catch (Exception ex)
    {
      _securityContext.Initialize(
        1,
        null,
        null,
        false,
        null);
      return Task.FromResult(AuthenticateResult.Fail("Invalid Authorization Header: " + ex.Message));
    }
  }

  /// <summary>
  /// Every challenge is a 401 whose WWW-Authenticate header points to
  /// {base}/.well-known/oauth-protected-resource, where MCP clients discover how to start OAuth.
  /// </summary>
  protected override Task HandleChallengeAsync(AuthenticationProperties properties)
  {
    // Emit OAuth discovery header
    // This tells MCP clients (VS Code, Claude Desktop, ChatGPT) how to initiate OAuth
    Response.StatusCode = 401;
    var publicBaseUrl = PublicBaseUrl.Resolve(
      Request,
      Context.RequestServices.GetService(typeof(IConfiguration)) as IConfiguration);
    Response.Headers.Append("WWW-Authenticate",
      $"Bearer resource_metadata=\"{publicBaseUrl}/.well-known/oauth-protected-resource\"");
    return Task.CompletedTask;
  }

  private AuthenticateResult HandleBasicAuth(string credentials)
  {
    UserInfo user = null;
    try
    {
      // Invalid base64 throws here and is reported through the catch below.
      var credentialBytes = Convert.FromBase64String(credentials);
      var credentialString = Encoding.UTF8.GetString(credentialBytes);
      // The split happens at the first colon only, so passwords may contain colons. For example,
      // "u:a:b" gives username "u" and password "a:b".
      var separatorIndex = credentialString.IndexOf(':');

      if (separatorIndex < 0)
      {
        _securityContext.Initialize(
          1,
          null,
          null,
          false,
          null);
        return AuthenticateResult.Fail("Invalid Basic credentials format");
      }

      var username = credentialString.Substring(0, separatorIndex);
      var password = credentialString.Substring(separatorIndex + 1);

      // The lookup runs inside ExecuteBehalf, as on the bearer and key paths, before the context
      // is initialized for the resolved user.
      _securityContext.ExecuteBehalf(1, () =>
      {
        var ipAddress = Context.Connection.RemoteIpAddress;
        // IPv4-mapped IPv6 addresses are reduced to plain IPv4, so ::ffff:a.b.c.d is passed on as
        // a.b.c.d.
        if (ipAddress != null && ipAddress.IsIPv4MappedToIPv6)
        {
          ipAddress = ipAddress.MapToIPv4();
        }

        var ipAddressString = ipAddress?.ToString();

        user = _userController.GetUserByUsernamePassword(username, password, ipAddressString);
      });
    }
    catch (Exception ex)
    {
      _securityContext.Initialize(
        1,
        null,
        null,
        false,
        null);
      return AuthenticateResult.Fail("Invalid Basic Authorization Header: " + ex.Message);
    }

    if (user == null)
    {
      _securityContext.Initialize(
        1,
        null,
        null,
        false,
        null); // reset context
      return AuthenticateResult.Fail("Invalid Username or Password");
    }

    // Initialize must run before the ticket is built, because the ticket takes its principal from
    // _securityContext.User.
    _securityContext.Initialize(null, user, null, true);
    var ticket = new AuthenticationTicket(_securityContext.User, "BasicAuthentication");
    return AuthenticateResult.Success(ticket);
  }

  private AuthenticateResult HandleBearerAuth(string token)
  {
    if (!_jwtTokenService.IsEnabled)
    {
      _securityContext.Initialize(
        1,
        null,
        null,
        false,
        null);
      return AuthenticateResult.Fail("JWT authentication is not enabled");
    }

    try
    {
      var principal = _jwtTokenService.ValidateToken(token);

      // Extract user ID from the "sub" claim
      var subClaim = principal.FindFirst("sub") ?? principal.FindFirst(ClaimTypes.NameIdentifier);

      if (subClaim == null || !int.TryParse(subClaim.Value, out var userId))
      {
        _securityContext.Initialize(
          1,
          null,
          null,
          false,
          null);
        return AuthenticateResult.Fail("Invalid token: missing or invalid user ID claim");
      }

      UserInfo user = null;
      _securityContext.ExecuteBehalf(1, () =>
      {
        user = _userController.GetUserInternally(userId);
      });

      if (user == null)
      {
        _securityContext.Initialize(
          1,
          null,
          null,
          false,
          null);
        return AuthenticateResult.Fail("User not found");
      }

      // Status and login status are re-read on every request, so disabling an account or its login
      // stops tokens that are still within their lifetime.
      if (user.Status != UserStatus.Active)
      {
        _securityContext.Initialize(
          1,
          null,
          null,
          false,
          null);
        return AuthenticateResult.Fail($"User account is not active (status: {user.Status})");
      }

      // Check if login is disabled (revoked tokens)
      if (user.LoginStatus != UserLoginStatus.Enabled)
      {
        _securityContext.Initialize(
          1,
          null,
          null,
          false,
          null);
        return AuthenticateResult.Fail("User login is disabled");
      }

      // A desktop agent's token (AuthController.RequestAgentToken) names its device: it serves the
      // agent's api/v2 routes only, which read the device, organization and login from its claims.
      bool agentToken = principal.FindFirst(AuthController.AgentDeviceGuidClaim) != null;
      if (agentToken && !Request.Path.StartsWithSegments("/api/v2"))
      {
        _securityContext.Initialize(
          1,
          null,
          null,
          false,
          null);
        return AuthenticateResult.Fail("A desktop agent token serves the agent's routes only");
      }

      _securityContext.Initialize(null, user, null, true);
      if (agentToken)
      {
        _securityContext.User.AddIdentity(new ClaimsIdentity(principal.Claims));
      }

      // Preserve client_id from token for audit purposes
      var clientIdClaim = principal.FindFirst("clientId")?.Value;
      // ClientId is set after Initialize, which replaces User. It is null when the token has no
      // clientId claim.
      _securityContext.User.ClientId = clientIdClaim;

      var ticket = new AuthenticationTicket(_securityContext.User, "JwtAuthentication");
      return AuthenticateResult.Success(ticket);
    }
    catch (SecurityTokenExpiredException)
    {
      _securityContext.Initialize(
        1,
        null,
        null,
        false,
        null);
      return AuthenticateResult.Fail("Token has expired");
    }
    catch (SecurityTokenException ex)
    {
      _securityContext.Initialize(
        1,
        null,
        null,
        false,
        null);
      return AuthenticateResult.Fail("Token validation failed: " + ex.Message);
    }
    catch (Exception ex)
    {
      _securityContext.Initialize(
        1,
        null,
        null,
        false,
        null);
      return AuthenticateResult.Fail("JWT authentication failed: " + ex.Message);
    }
  }

  /// <summary>
  /// Authenticate a request that carries a raw AI API key (X-API-Key header).
  /// The key prefix narrows the lookup to the candidate users; their
  /// hash+salt is verified. Holder policy and the peer-role capability
  /// are then re-enforced, so role changes and user disable revoke keys without
  /// any cache flush.
  /// </summary>
  private AuthenticateResult HandleAiApiKeyAuth(string rawKey)
  {
    int? userId;
    try
    {
      // Database or hashing exceptions during lookup become an authentication failure instead of
      // propagating.
      userId = AuthenticateRawAiKey(rawKey);
    }
    catch (Exception ex)
    {
      _securityContext.Initialize(
        1,
        null,
        null,
        false,
        null);
      return AuthenticateResult.Fail("AI API key authentication failed: " + ex.Message);
    }

    if (!userId.HasValue)
    {
      _securityContext.Initialize(
        1,
        null,
        null,
        false,
        null);
      return AuthenticateResult.Fail("Invalid or expired AI API key");
    }

    UserInfo user = null;
    _securityContext.ExecuteBehalf(1, () =>
    {
      user = _userController.GetUserInternally(userId.Value);
    });

    if (user == null)
    {
      _securityContext.Initialize(
        1,
        null,
        null,
        false,
        null);
      return AuthenticateResult.Fail("AI API key references unknown user");
    }

    // Holder policy runs on every request, so a role or status change takes effect without
    // touching the key.
    var refusal = AiApiKeyHolderRefusal(_securityContext, user);
    if (refusal != null)
    {
      _securityContext.Initialize(
        1,
        null,
        null,
        false,
        null);
      return AuthenticateResult.Fail(refusal);
    }

    // Initialize for the user; the key stays usable for repeated requests
    // until it expires.
    _securityContext.Initialize(null, user, null, true, AiApiKeyAuthenticationType);

    var ticket = new AuthenticationTicket(_securityContext.User, AiApiKeyAuthenticationType);
    return AuthenticateResult.Success(ticket);
  }

  /// <summary>
  /// Policy checks for a holder-bound key: the same active-status /
  /// login-status refusal as Basic and JWT auth, plus the USER_API_KEY peer
  /// capability re-checked against the holder's current peer role.
  /// Returns a refusal message, or null when the holder may use the key.
  /// </summary>
  public static string AiApiKeyHolderRefusal(SecurityContext securityContext, UserInfo user)
  {
    if (user.Status != UserStatus.Active)
    {
      return $"User account is not active (status: {user.Status})";
    }

    if (user.LoginStatus != UserLoginStatus.Enabled)
    {
      return "User login is disabled";
    }

    // The holder's current peer role only needs the USER_API_KEY permission to exist.
    if (!securityContext.HasPeerPerm(
          user,
          PeerPerm.USER_API_KEY,
          PeerRoles.RoleAccessType.Exists))
    {
      return "AI API keys are not allowed for this user's peer role";
    }

    return null;
  }

  /// <summary>
  /// Identify the user behind a raw X-API-Key value. The prefix narrows the
  /// lookup to the matching candidate rows before the key hash is verified.
  /// </summary>
  private int? AuthenticateRawAiKey(string rawKey)
  {
    // Keys whose prefix cannot be parsed are rejected before any database query.
    var prefix = AiApiKeyHelper.TryParsePrefix(rawKey);
    if (prefix == null)
    {
      return null;
    }

    using var context = _dbContextFactory.Create();
    // Several users can share a prefix, so each matching row is hash-verified. Rows missing a hash
    // or salt are never candidates.
    var candidates = context.Users
      .Where(u => u.AiKeyPrefix == prefix
                  && u.AiKeyHash != null
                  && u.AiKeySalt != null)
      .Select(u => new { u.UserID, u.AiKeyHash, u.AiKeySalt, u.AiKeyValidTo })
      .ToList();

    foreach (var row in candidates)
    {
      // A null AiKeyValidTo never expires. Expired rows are skipped before the costly hash check.
      // Times are compared in UTC.
      if (row.AiKeyValidTo.HasValue && row.AiKeyValidTo.Value < DateTime.UtcNow)
      {
        continue;
      }

      // The first row whose hash verifies wins, and the remaining candidates are not checked.
      if (CryptoUtils.VerifyPassword(rawKey, row.AiKeyHash, row.AiKeySalt, _memoryCache))
      {
        // ExecuteUpdate writes the last-used time straight to the database without loading or
        // tracking the entity.
        context.Users
          .Where(u => u.UserID == row.UserID)
          .ExecuteUpdate(s => s.SetProperty(
            u => u.AiKeyLastUsedAt,
            DateTime.UtcNow));

        return row.UserID;
      }
    }

    return null;
  }
}

/// <summary>
/// Resolves the public server URL used in OAuth discovery metadata.
///
/// When the PublicBaseUrl configuration key holds an absolute http(s) URL
/// without user info, it is used verbatim — this is the only safe option behind
/// a TLS-terminating proxy, where the inbound HTTP request carries scheme=http.
/// Otherwise the URL is derived from the request.
/// </summary>
public static class PublicBaseUrl
{
  public const string Setting = "PublicBaseUrl";

  public static string Resolve(HttpRequest request, IConfiguration configuration)
  {
    var configured = configuration?[Setting]?.Trim().TrimEnd('/');
    // A configured value that is not absolute, not http(s), or carries user info is ignored rather
    // than rejected.
    if (!string.IsNullOrEmpty(configured)
        && Uri.TryCreate(configured, UriKind.Absolute, out var uri)
        && (uri.Scheme == Uri.UriSchemeHttps || uri.Scheme == Uri.UriSchemeHttp)
        && string.IsNullOrEmpty(uri.UserInfo))
    {
      return configured;
    }

    // The fallback uses the request's scheme and host, including any port.
    return $"{request.Scheme}://{request.Host}";
  }
}
