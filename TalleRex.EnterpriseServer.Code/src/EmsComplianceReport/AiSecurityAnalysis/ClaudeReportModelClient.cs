namespace TalleRex.EnterpriseServer.Code.EmsComplianceReport.AiSecurityAnalysis
{
	using global::System.Linq;
	using global::System.Threading;
	using global::System.Threading.Tasks;
	using TalleRex.EnterpriseServer.Code.AgentModels;
	using TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics.Analysis;
	using TalleRex.EnterpriseServer.Base.AgentModel;

	/// <summary>
	/// Claude client behind the AI Security Report: the default (or first) Anthropic *Completion* agent model of the
	/// acting user, falling back to the same model of the platform admin (1). The actual Messages-API call
	/// is `AnthropicMessagesTransport.AskAsync`.
	/// </summary>
	public sealed class ClaudeReportModelClient : IClaudeReportModelClient
	{
		private readonly IAgentModelsController _agentModels;
		private readonly AnthropicMessagesTransport _transport = new AnthropicMessagesTransport();

		/// <summary>The account whose Agent Model credentials are used when the acting user has none.</summary>
		private const int PlatformAdminUserId = 1;

		public ClaudeReportModelClient(IAgentModelsController agentModels)
		{
			_agentModels = agentModels;
		}

		public async Task<DiagnosisModelAnswer> AskAsync(int userId, string systemPrompt, string userPrompt, int maxOutputTokens, CancellationToken cancellationToken)
		{
			AgentModelSettingsExt model;

			try
			{
				// The platform admin's model is the fallback only when the acting user has none.
				// It is not retried when the acting user is the admin.
				model = await ResolveClaudeModelAsync(userId)
					?? (userId == PlatformAdminUserId ? null : await ResolveClaudeModelAsync(PlatformAdminUserId));
			}
			catch (global::System.Exception ex)
			{
				return DiagnosisModelAnswer.Failure("The AI model configuration could not be read: " + ex.Message);
			}

			if (model == null)
			{
				return DiagnosisModelAnswer.Failure("No Anthropic (Claude) Completion model is configured. Add one under Settings > Policies > Agent Models.");
			}

			var endpoint = model.AgentModelEndpoints?.FirstOrDefault();

			// The first endpoint is the only one used, and it must have both an API key and a
			// model name.
			if (endpoint == null || string.IsNullOrWhiteSpace(endpoint.ApiKey) || string.IsNullOrWhiteSpace(endpoint.DeployemntName))
			{
				return DiagnosisModelAnswer.Failure($"The Claude agent model '{model.Name}' has no endpoint, API key or model name configured.");
			}

			return await _transport.AskAsync(
				endpoint.ApiUrl, endpoint.ApiKey, endpoint.DeployemntName.Trim(),
				systemPrompt, userPrompt, maxOutputTokens, cancellationToken);
		}

		private async Task<AgentModelSettingsExt> ResolveClaudeModelAsync(int userId)
		{
			var models = await _agentModels.GetAgentModels(userId, AgentModelType.Completion);
			// A default model is preferred; with no default the first Anthropic entry in the
			// returned order is taken.
			var entry = models?.Where(m => m.Provider == AgentModelProvider.Anthropic).OrderByDescending(m => m.IsDefault).FirstOrDefault();

			return entry == null ? null : await _agentModels.GetAgentModel(userId, entry.Id);
		}
	}
}
