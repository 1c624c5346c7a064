using Microsoft.AspNetCore.Http;
using TalleRex.EnterpriseServer.Code.Common;
using System;

namespace TalleRex.EnterpriseServer.Code.GuardedActions
{
	/// <summary>
	/// The platform side of the guarded-action seam: the caller of the current request and the
	/// organization access check.
	/// </summary>
	public sealed class SecurityContextGuardedActionIdentity : IGuardedActionIdentity
	{
		private SecurityContext securityContext;
		private IHttpContextAccessor httpContextAccessor;

		public SecurityContextGuardedActionIdentity(SecurityContext securityContext, IHttpContextAccessor httpContextAccessor)
		{
			this.securityContext = securityContext;
			this.httpContextAccessor = httpContextAccessor;
		}

		public int UserId => securityContext.User.UserId;

		public bool HasAccessToOrganization(int itemId) => securityContext.HasAccessToOrganization(itemId);

		/// <summary>
		/// The caller the execution row and the approval request are bound to, with the channel
		/// derived from the request path and how the request authenticated, and the client id.
		/// </summary>
		public GuardedActionCaller GetCaller()
		{
			EnterpriseServerPrincipal user = securityContext.User;

			// With no current HTTP request the path is null, so the channel falls back to the
			// authentication type.
			return new GuardedActionCaller(user.UserId, user.Identity?.Name, ChannelOf(user.Identity?.AuthenticationType, httpContextAccessor.HttpContext?.Request.Path.Value), user.ClientId);
		}

		/// <summary>
		/// The channel of a request: MCP when it arrived on the MCP endpoint, the AI API key when
		/// that is how it authenticated, and the plain API otherwise.
		/// </summary>
		public static string ChannelOf(string authenticationType, string requestPath)
		{
			// The path check comes first, so a request on /mcp counts as mcp even when it
			// authenticated with the AI API key. "/mcpx" does not match; "/mcp" and "/MCP/tools"
			// do.
			if (requestPath != null && (requestPath.Equals("/mcp", StringComparison.OrdinalIgnoreCase) || requestPath.StartsWith("/mcp/", StringComparison.OrdinalIgnoreCase)))
			{
				return "mcp";
			}

			// Ordinal and case-sensitive, unlike the path test.
			if (string.Equals(authenticationType, "AiApiKeyAuthentication", StringComparison.Ordinal))
			{
				return "ai-key";
			}

			return "api";
		}
	}
}
