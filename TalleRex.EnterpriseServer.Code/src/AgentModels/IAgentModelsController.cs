/*
 * Contract for a user's agent model settings: add, fetch, update, delete and mark one as default.
 * GetDefaultAgentModel returns a list; the completion service reads only its first entry and
 * treats KeyNotFoundException as no default configured.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.AgentModel;

namespace TalleRex.EnterpriseServer.Code.AgentModels
{
	public interface IAgentModelsController
	{
		Task<AgentModelSettingsExt> AddAgentModel(int userId, AgentModelSettingsExt agentModel);
		Task DeleteAgentModel(int userId, int agentModelId);
		Task<AgentModelSettingsExt> GetAgentModel(int userId, int agentModelId);
		Task<List<AgentModelSettingsExt>> GetAgentModels(int userId, AgentModelType? modelType);
		Task<List<AgentModelSettingsExt>> GetDefaultAgentModel(int userId, AgentModelType modelType);
		Task SetAgentModelAsDefault(int userId, AgentModelSettings agentModel);
		Task UpdateAgentModel(int userId, AgentModelSettingsExt agentModel);
	}
}
