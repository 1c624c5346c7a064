using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Azure;
using Azure.AI.OpenAI;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Base.AgentModel;
using OpenAI.Chat;
using System.ClientModel;

namespace TalleRex.EnterpriseServer.Code.AgentModels.Services
{
	/// <summary>
	/// Azure OpenAI-backed <see cref="IAzureOpenAiCompletionService"/>. Resolves the user's default
	/// Completion Agent Model + its endpoint via <see cref="IAgentModelsController"/>'s
	/// <c>GetDefaultAgentModel(userId, AgentModelType.Completion)</c>, then does a one-shot (NON-streaming)
	/// <c>CompleteChat</c> and returns the text content.
	///
	/// Returns <c>null</c> when no default model or endpoint is configured, or when the completion fails.
	/// </summary>
	public class AzureOpenAiCompletionService : IAzureOpenAiCompletionService
	{
		private readonly IAgentModelsController _agentModelsController;
		private readonly ITaskManager _taskManager;


		public AzureOpenAiCompletionService(IAgentModelsController agentModelsController, ITaskManager taskManager)
		{
			_agentModelsController = agentModelsController;
			_taskManager = taskManager;
		}


		/// <summary>
		/// Returns null instead of throwing in every failure path: no default model, no endpoint,
		/// empty content, or any exception from the client call. Callers must check for null.
		/// </summary>
		public async Task<string> CompleteAsync(int userId, string prompt)
		{
			List<AgentModelSettingsExt> agentModels;

			try
			{
				agentModels =
					await _agentModelsController.GetDefaultAgentModel(userId, AgentModelType.Completion);
			}
			catch (KeyNotFoundException)
			{
				_taskManager.Write(
					$"{nameof(CompleteAsync)}: no default Completion Agent Model configured for userId={userId} — skipping (prompt length={prompt.Length}).");

				return null!;
			}

			try
			{
				// Guard both a missing default model and a missing endpoint so a default model
				// with no endpoint does not throw.
				AgentModelSettingsExt? agentModel = agentModels.FirstOrDefault();
				// Only the first default model and its first endpoint are used; any others in the
				// lists are ignored.
				AgentModelEndpoint? endpoint = agentModel?.AgentModelEndpoints?.FirstOrDefault();
				if (endpoint == null)
				{
					_taskManager.Write(
						$"{nameof(CompleteAsync)}: no default Completion Agent Model endpoint configured for userId={userId} — skipping (prompt length={prompt.Length}).");

					return null!;
				}

				var credential = new AzureKeyCredential(endpoint.ApiKey);
				// The Uri constructor throws on a malformed ApiUrl; the catch below turns that
				// into a logged null.
				var azureOpenAiClient = new AzureOpenAIClient(new Uri(endpoint.ApiUrl), credential);

				// Azure: the chat client targets the *deployment* name when constructing requests.
				var chatClient = azureOpenAiClient.GetChatClient(endpoint.DeployemntName);

				ClientResult<ChatCompletion> chatResult =
					await chatClient.CompleteChatAsync(new UserChatMessage(prompt));


				ChatCompletion chatContent = chatResult.Value;
				// Only the first content part is returned; with zero parts the result is null and
				// a warning is logged.
				string? resultText = chatContent.Content?.Count > 0 ? chatContent.Content[0].Text : null;

				if (resultText == null)
				{
					_taskManager.WriteWarning(
						$"{nameof(CompleteAsync)}: Completion Agent Model deployment '{endpoint.DeployemntName}' returned no content for userId={userId} (prompt length={prompt.Length}).");
				}
				else
				{
					_taskManager.Write(
						$"{nameof(CompleteAsync)}: got a completion from deployment '{endpoint.DeployemntName}' for userId={userId} (prompt length={prompt.Length}, response length={resultText.Length}).");
				}


				return resultText!;
			}
			catch (Exception exception)
			{
				// Log and return null; never throw to the caller.
				_taskManager.WriteError(exception);

				return null!;
			}
		}
	}
}
