/*
 * Exposes agent model operations as authorized POST endpoints, each forwarding the userId and
 * request data to the injected IAgentModelsController and returning its result unchanged. Every
 * action carries [Access] on the Agents permission, with the access type matching the operation.
 * Only updates and default changes go on to refresh the user's bot configuration.
 */
using TalleRex.Base.Access;
using TalleRex.EnterpriseServer.Base.AgentModel;
using TalleRex.EnterpriseServer.Code.AgentModels;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Bot;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace TalleRex.EnterpriseServer.Controllers
{
	[Authorize]
	[Route("[controller]/[action]")]
	public class esAgentModelsController : ControllerBase
	{
		/// <summary>
		/// Every action forwards to this; the class adds no validation or mapping of its own.
		/// </summary>
		private readonly IAgentModelsController _agentModelsController;
		/// <summary>
		/// Used only by UpdateAgentModel and SetAgentModelAsDefault, after their change is made.
		/// </summary>
		private readonly IBotController _botController;

		public esAgentModelsController(IAgentModelsController agentModelsController, IBotController botController)
		{
			_agentModelsController = agentModelsController;
			_botController = botController;
		}

		[Access(PeerPerm.Agents, RoleAccessType.CREATE)]
		[HttpPost]
		public async Task<AgentModelSettingsExt?> AddAgentModel([UserId] int userId, [FromBody] AgentModelSettingsExt agentModel)
		{
			var result = await _agentModelsController.AddAgentModel(userId, agentModel);

			return result;
		}

		[Access(PeerPerm.Agents, RoleAccessType.DELETE)]
		[HttpPost]
		public async Task DeleteAgentModel([UserId] int userId, int agentModelId)
		{
			await _agentModelsController.DeleteAgentModel(userId, agentModelId);
		}


		[Access(PeerPerm.Agents, RoleAccessType.READ)]
		[HttpPost]
		public async Task<AgentModelSettingsExt?> GetAgentModel([UserId] int userId, int agentModelId)
		{
			var result = await _agentModelsController.GetAgentModel(userId, agentModelId);

			return result;
		}


		[Access(PeerPerm.Agents, RoleAccessType.READ)]
		[HttpPost]
		public async Task<List<AgentModelSettingsExt>> GetAgentModels([UserId] int userId, AgentModelType? modelType)
		{
			var result = await _agentModelsController.GetAgentModels(userId, modelType);

			return result;
		}

		[Access(PeerPerm.Agents, RoleAccessType.READ)]
		[BaseApiService.ReturnsSecrets]
		[HttpPost]
		public async Task<List<AgentModelSettingsExt>> GetAgentModelsWithSecrets([UserId] int userId, AgentModelType? modelType)
		{
			// Same call and arguments as GetAgentModels; the two actions differ only in the
			// ReturnsSecrets marker on this one.
			var result = await _agentModelsController.GetAgentModels(userId, modelType);

			return result;
		}

		[Access(PeerPerm.Agents, RoleAccessType.WRITE)]
		[HttpPost]
		public async Task UpdateAgentModel([UserId] int userId, [FromBody] AgentModelSettingsExt agentModel)
		{
			// The update is awaited before the refresh, so the configuration is rebuilt only after
			// the change completes; if the update throws, no refresh runs.
			await _agentModelsController.UpdateAgentModel(userId, agentModel);

			await _botController.RefreshBotConfiguration(userId);
		}

		[Access(PeerPerm.Agents, RoleAccessType.WRITE)]
		[HttpPost]
		public async Task SetAgentModelAsDefault([UserId] int userId, [FromBody] AgentModelSettings agentModel)
		{
			// Takes plain AgentModelSettings instead of the Ext type, then refreshes in the same
			// order as UpdateAgentModel.
			await _agentModelsController.SetAgentModelAsDefault(userId, agentModel);

			await _botController.RefreshBotConfiguration(userId);
		}
	}
}
