using System;
using System.ClientModel;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Azure;
using Azure.AI.OpenAI;
using OpenAI.Chat;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics.Analysis
{
    /// <summary>
    /// Calls an Azure OpenAI Service deployment to analyse diagnostics.
    ///
    /// Authentication is the configured AgentModel API key through AzureKeyCredential, carried on
    /// the tenant's own model entity exactly as on the Anthropic direct path.
    /// </summary>
    public sealed class AzureOpenAiMessagesTransport
    {
        /// <summary>
        /// The output ceiling sent to deployments that accept one.
        /// </summary>
        private const int MaxOutputTokens = 8000;

        /// <summary>
        /// Sends one prompt and reads back the text answer.
        /// </summary>
        public async Task<DiagnosisModelAnswer> AskAsync(
            string apiUrl,
            string apiKey,
            string modelName,
            string systemPrompt,
            string userPrompt,
            CancellationToken cancellationToken)
        {
            // Azure has no default endpoint, unlike the Anthropic path, so a blank URL is refused
            // before any client is built.
            if (string.IsNullOrWhiteSpace(apiUrl))
            {
                return DiagnosisModelAnswer.Failure(
                    "The Azure OpenAI agent model has no endpoint URL configured.", modelName);
            }

            try
            {
                // A client is built per call. An invalid URL throws here and is reported by the
                // general catch.
                var azureClient = new AzureOpenAIClient(new Uri(apiUrl), new AzureKeyCredential(apiKey));
                ChatClient chat = azureClient.GetChatClient(modelName);

                var messages = new List<ChatMessage>
                {
                    new SystemChatMessage(systemPrompt),
                    new UserChatMessage(userPrompt),
                };

                ChatCompletion completion;

                try
                {
                    // Here the SDK throws ClientResultException on a failed response; it does not
                    // return an error status.
                    completion = (await chat.CompleteChatAsync(messages, BuildOptions(true), cancellationToken)).Value;
                }
                catch (ClientResultException ex) when (IsUnsupportedTokenParameter(ex))
                {
                    // Some models reject the classic token ceiling parameter, so a failure that
                    // names it is retried once without a client-side ceiling. JSON object mode
                    // stays on this retry.
                    completion = (await chat.CompleteChatAsync(messages, BuildOptions(false), cancellationToken)).Value;
                }

                // Only the first content part is read.
                string text = completion.Content is { Count: > 0 } ? completion.Content[0].Text : null;

                if (string.IsNullOrWhiteSpace(text))
                {
                    // The empty-content check comes first, so an empty reply reports its finish
                    // reason instead of the output-limit message.
                    return DiagnosisModelAnswer.Failure(string.Format(
                        CultureInfo.InvariantCulture,
                        "The deployment '{0}' returned no content (finish reason: {1}).",
                        modelName, completion.FinishReason), modelName);
                }

                // A reply stopped at the limit is refused even with text, since JSON object mode
                // output cut short would not parse.
                if (completion.FinishReason == ChatFinishReason.Length)
                {
                    return DiagnosisModelAnswer.Failure(string.Format(
                        CultureInfo.InvariantCulture,
                        "The deployment '{0}' stopped at its output limit before finishing its answer.",
                        modelName), modelName);
                }

                ChatTokenUsage usage = completion.Usage;
                return DiagnosisModelAnswer.Success(
                    text,
                    modelName,
                    inputTokens: usage?.InputTokenCount,
                    outputTokens: usage?.OutputTokenCount);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (ClientResultException ex)
            {
                // Covers refusals on either attempt, including a second 400 after the retry
                // without a ceiling.
                return DiagnosisModelAnswer.Failure(string.Format(
                    CultureInfo.InvariantCulture,
                    "Azure OpenAI refused the request for deployment '{0}' (HTTP {1}): {2}",
                    modelName, ex.Status, ex.Message), modelName);
            }
            catch (Exception ex)
            {
                return DiagnosisModelAnswer.Failure(string.Format(
                    CultureInfo.InvariantCulture,
                    "The Azure OpenAI call for deployment '{0}' failed: {1}",
                    modelName, ex.Message), modelName);
            }
        }

        /// <summary>
        /// JSON object mode plus, where accepted, the output ceiling - see the caller's
        /// comment on why the ceiling can be withheld rather than baked in.
        /// </summary>
        private static ChatCompletionOptions BuildOptions(bool withOutputCeiling)
        {
            var options = new ChatCompletionOptions
            {
                ResponseFormat = ChatResponseFormat.CreateJsonObjectFormat(),
            };

            if (withOutputCeiling)
            {
                // 8000 here, independent of the Anthropic transport's 4096.
                options.MaxOutputTokenCount = MaxOutputTokens;
            }

            return options;
        }

        private static bool IsUnsupportedTokenParameter(ClientResultException ex)
        {
            // Requires status 400, so a 429 or 5xx naming a token parameter is never treated as
            // unsupported.
            if (ex.Status != 400 || string.IsNullOrEmpty(ex.Message))
                return false;

            // Only a 400 that names the ceiling and calls it unsupported is retried, so an
            // unrelated 400 is not retried blind.
            return (ex.Message.IndexOf("max_completion_tokens", StringComparison.OrdinalIgnoreCase) >= 0
                    || ex.Message.IndexOf("max_tokens", StringComparison.OrdinalIgnoreCase) >= 0)
                   && ex.Message.IndexOf("unsupported", StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
