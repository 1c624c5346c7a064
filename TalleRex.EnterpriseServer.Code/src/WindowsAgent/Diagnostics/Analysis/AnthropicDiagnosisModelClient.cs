using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.Base.Log;
using TalleRex.EnterpriseServer.Base.AgentModel;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.AgentModels;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics.Analysis
{
    /// <summary>
    /// Sends diagnostic-analysis prompts to the agent model configured for the user.
    ///
    /// It reuses the configured agent model rather than inventing a second place to configure
    /// an API, so rotating a key or pointing at a different model happens once.
    /// Anthropic direct and Azure OpenAI are wired here; any other provider is refused with a
    /// clear message rather than sent a request it cannot answer.
    /// </summary>
    public sealed class AnthropicDiagnosisModelClient : IDiagnosisModelClient
    {
        private readonly AnthropicMessagesTransport _anthropic = new AnthropicMessagesTransport();
        private readonly AzureOpenAiMessagesTransport _azureOpenAi = new AzureOpenAiMessagesTransport();
        private readonly IAgentModelsController _agentModels;
        private readonly Defer<IUserController> _userController;

        private const int PlatformAdminUserId = 1;

        /// <summary>
        /// Wires up the client.
        /// </summary>
        public AnthropicDiagnosisModelClient(IAgentModelsController agentModels, Defer<IUserController> userController)
        {
            _agentModels = agentModels;
            _userController = userController;
        }

        /// <inheritdoc />
        public async Task<DiagnosisModelAnswer> AskAsync(int userId, string systemPrompt, string userPrompt, CancellationToken cancellationToken)
        {
            AgentModelSettingsExt model;

            try
            {
                // A thrown error while resolving becomes a readable failure answer; AskAsync
                // reports configuration problems as answers, not exceptions.
                model = await ResolveModelAsync(userId);
            }
            catch (Exception ex)
            {
                return DiagnosisModelAnswer.Failure("The AI model configuration could not be read: " + ex.Message);
            }

            if (model == null)
            {
                return DiagnosisModelAnswer.Failure(
                    "No default Completion agent model is configured, so there is nothing to analyse with. " +
                    "Configure one under Settings > Policies > Agent Models.");
            }

            // Only the first endpoint is used; any further endpoints on the model are ignored
            // here.
            AgentModelEndpoint endpoint = model.AgentModelEndpoints?.FirstOrDefault();

            if (endpoint == null || string.IsNullOrWhiteSpace(endpoint.ApiKey))
            {
                return DiagnosisModelAnswer.Failure(string.Format(
                    CultureInfo.InvariantCulture,
                    "The Completion agent model '{0}' has no endpoint or no API key configured.",
                    model.Name));
            }

            // The property name is used as the model declares it. Its value is the model or
            // deployment name sent to the provider, so blank is refused below rather than sent.
            string modelName = string.IsNullOrWhiteSpace(endpoint.DeployemntName) ? null : endpoint.DeployemntName.Trim();

            if (modelName == null)
            {
                return DiagnosisModelAnswer.Failure(string.Format(
                    CultureInfo.InvariantCulture,
                    "The Completion agent model '{0}' does not name a model to call.",
                    model.Name));
            }

            switch (model.Provider)
            {
                case AgentModelProvider.Anthropic:
                    return await _anthropic.AskAsync(endpoint.ApiUrl, endpoint.ApiKey, modelName, systemPrompt, userPrompt, cancellationToken);

                case AgentModelProvider.AzureOpenAI:
                    return await _azureOpenAi.AskAsync(endpoint.ApiUrl, endpoint.ApiKey, modelName, systemPrompt, userPrompt, cancellationToken);

                // The model name is passed with this failure because the model was resolved, so
                // the answer can still say which one was refused.
                default:
                    return DiagnosisModelAnswer.Failure(string.Format(
                        CultureInfo.InvariantCulture,
                        "The agent model '{0}' is configured for {1}, which diagnostic analysis does not know how to call.",
                        model.Name, model.Provider), modelName);
            }
        }

        /// <summary>
        /// Picks the model for one analysis, most specific first.
        ///
        /// The user's BOT_POLICY override for diagnostics, then the platform admin's override,
        /// then the user's own Completion default, then the platform admin's Completion default.
        /// The area is Completion, not Service Agent, because a single-turn analysis is text
        /// generation, not an agent orchestration.
        /// </summary>
        private async Task<AgentModelSettingsExt> ResolveModelAsync(int userId)
        {
            // Order matters: a policy override at either level beats any Completion default. For
            // user 7 the lookup is 7's override, 1's override, 7's default, then 1's default. User
            // 1 is asked only once per step.
            AgentModelSettingsExt model = await TryGetPolicyModelAsync(userId)
                                          ?? (userId != PlatformAdminUserId ? await TryGetPolicyModelAsync(PlatformAdminUserId) : null);
            if (model != null)
                return model;

            model = await TryGetDefaultAsync(userId);
            if (model != null)
                return model;

            return userId != PlatformAdminUserId ? await TryGetDefaultAsync(PlatformAdminUserId) : null;
        }

        private async Task<AgentModelSettingsExt> TryGetPolicyModelAsync(int userId)
        {
            try
            {
                UserSettings policy = _userController.Value.GetUserSettingsBehalfOfUser(userId, UserSettings.BOT_POLICY);
                // A missing policy, a missing key or 0 all mean no override, and only a positive
                // id is looked up.
                int agentModelId = policy?.GetInt(UserSettings.BOT_POLICY_DIAGNOSTICS_AGENT_MODEL, 0) ?? 0;

                // The model is fetched on behalf of the same user whose policy named it, so the
                // admin's override is read with the admin's id.
                return agentModelId > 0 ? await _agentModels.GetAgentModel(userId, agentModelId) : null;
            }
            catch (Exception ex)
            {
                // A stale id must not silence analysis - fall through to the Completion default.
                global::TalleRex.Base.Log.Log.WriteWarning($"Could not read the diagnostics agent model override for user {userId}: {ex.Message}. Falling back to the default Completion model.");
                return null;
            }
        }

        private async Task<AgentModelSettingsExt> TryGetDefaultAsync(int userId)
        {
            try
            {
                List<AgentModelSettingsExt> defaults = await _agentModels.GetDefaultAgentModel(userId, AgentModelType.Completion);
                return defaults?.FirstOrDefault();
            }
            catch (KeyNotFoundException)
            {
                // Only KeyNotFoundException means no default; any other error propagates to
                // AskAsync and becomes a configuration failure.
                return null;
            }
        }
    }
}
