/*
 * Exposes per-user and organization MCP server settings over HTTP, handing each call straight to
 * the injected IMcpServersController. Each write (add, update, delete, organization save) is
 * awaited first and then followed by RefreshBotConfiguration for the same user id, so the refresh
 * runs against the saved state. If the write throws, no refresh happens. Reads pass false as their
 * final argument and never refresh. Access attributes on MySettings gate each action: Read for
 * reads, Modify for add, update and save, and Delete for removal.
 */
using TalleRex.Base.Access;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Base.Bot.Policy;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Bot;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Controllers
{
	[Authorize]
	[Route("[controller]/[action]")]
	public class esMcpServersController : ControllerBase
	{
		/// <summary>
		/// Holds the MCP server data; every endpoint reads or writes through it.
		/// </summary>
		private readonly IMcpServersController _mcpServersController;
		/// <summary>
		/// Used only to rebuild the bot configuration after a change.
		/// </summary>
		private readonly IBotController _botController;

		public esMcpServersController(IMcpServersController mcpServersController, IBotController botController)
		{
			_mcpServersController = mcpServersController;
			_botController = botController;
		}

		[HttpPost]
		[Access(PeerPerm.MySettings, RoleAccessType.Modify)]
		public async Task<McpServerPolicyItem> AddMcpServer(
			[UserId] int userId,
			[FromBody] McpServerPolicyItem server)
		{
			// Returns the object the store hands back rather than the posted one.
			var result = await _mcpServersController.AddMcpServer(userId, server);
			await _botController.RefreshBotConfiguration(userId);
			return result;
		}

		[HttpPost]
		[Access(PeerPerm.MySettings, RoleAccessType.Modify)]
		public async Task UpdateMcpServer(
			[UserId] int userId,
			[FromBody] McpServerPolicyItem server)
		{
			await _mcpServersController.UpdateMcpServer(userId, server);
			await _botController.RefreshBotConfiguration(userId);
		}

		[HttpPost]
		[Access(PeerPerm.MySettings, RoleAccessType.Delete)]
		public async Task DeleteMcpServer(
			[UserId] int userId,
			int mcpServerId)
		{
			await _mcpServersController.DeleteMcpServer(userId, mcpServerId);
			await _botController.RefreshBotConfiguration(userId);
		}

		[AiExposed]
		[HttpPost]
		[Access(PeerPerm.MySettings, RoleAccessType.Read)]
		public async Task<McpServerPolicyItem> GetMcpServer(
			[UserId] int userId,
			int mcpServerId)
		{
			return await _mcpServersController.GetMcpServer(userId, mcpServerId, false);
		}

		[AiExposed]
		[HttpPost]
		[Access(PeerPerm.MySettings, RoleAccessType.Read)]
		public async Task<System.Collections.Generic.List<McpServerPolicyItem>> GetMcpServers(
			[UserId] int userId)
		{
			return await _mcpServersController.GetMcpServers(userId, false);
		}

		/// <summary>
		/// The parameter is named for an organization but is bound by [UserId] in the same way as
		/// the personal endpoints.
		/// </summary>
		[AiExposed]
		[HttpPost]
		[Access(PeerPerm.MySettings, RoleAccessType.Read)]
		public async Task<System.Collections.Generic.List<McpServerPolicyItem>> GetOrganizationMcpServers(
			[UserId] int organizationUserId)
		{
			return await _mcpServersController.GetOrganizationMcpServers(organizationUserId, false);
		}

		[HttpPost]
		[Access(PeerPerm.MySettings, RoleAccessType.Modify)]
		public async Task SaveOrganizationMcpServers(
			[UserId] int organizationUserId,
			[FromBody] System.Collections.Generic.List<McpServerPolicyItem> servers)
		{
			// Saves the whole list in one call, then refreshes the organization user id.
			await _mcpServersController.SaveOrganizationMcpServers(organizationUserId, servers);
			await _botController.RefreshBotConfiguration(organizationUserId);
		}

		[AiExposed]
		[HttpPost]
		[Access(PeerPerm.MySettings, RoleAccessType.Read)]
		public async Task<System.Collections.Generic.List<McpServerPolicyItem>> GetEffectiveMcpServers(
			[UserId] int organizationUserId)
		{
			return await _mcpServersController.GetEffectiveMcpServers(organizationUserId, false);
		}
	}
}
