using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TalleRex.Base.Log;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Polly;
using Polly.Retry;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics.Analysis
{
    /// <summary>
    /// Calls the Anthropic Messages API against Anthropic direct (api.anthropic.com).
    ///
    /// This transport targets Anthropic direct only - a model saved with provider Anthropic
    /// and the direct base URL.
    /// </summary>
    public sealed class AnthropicMessagesTransport
    {
        /// <summary>
        /// The API revision this is written against, pinned rather than floating.
        /// </summary>
        public const string AnthropicVersion = "2023-06-01";

        /// <summary>
        /// The direct endpoint.
        /// </summary>
        public const string DefaultApiUrl = "https://api.anthropic.com";

        /// <summary>
        /// How long to wait for a reply before the call is abandoned.
        /// </summary>
        public static readonly TimeSpan RequestTimeout = TimeSpan.FromMinutes(5);

        /// <summary>
        /// The output ceiling used when the caller states none.
        /// </summary>
        public const int MaxOutputTokens = 4096;

        /// <summary>
        /// How long to wait when the caller asks for more than <see cref="MaxOutputTokens"/>,
        /// since a longer answer takes longer to generate.
        /// </summary>
        public static readonly TimeSpan LongRequestTimeout = TimeSpan.FromMinutes(20);

        /// <summary>
        /// Two shared clients, because HttpClient.Timeout is fixed per client, and sharing them
        /// avoids opening new connections per call.
        /// </summary>
        private static readonly HttpClient Http = CreateHttpClient(RequestTimeout);
        private static readonly HttpClient LongHttp = CreateHttpClient(LongRequestTimeout);

        /// <summary>
        /// Retries the transient failures: 429 (respecting retry-after), 5xx, and timeouts.
        /// The call is idempotent - it analyses already-captured data.
        /// </summary>
        private static readonly AsyncRetryPolicy<HttpResponseMessage> RetryPolicy = Policy
            .HandleResult<HttpResponseMessage>(IsTransient)
            .Or<HttpRequestException>()
            // A request timeout throws this class.
            .Or<TaskCanceledException>()
            .WaitAndRetryAsync(3, RetryDelay, OnRetryAsync);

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
            // Uses the standard ceiling, which also selects the five-minute client.
            return await AskAsync(apiUrl, apiKey, modelName, systemPrompt, userPrompt, MaxOutputTokens, cancellationToken);
        }

        /// <summary>
        /// Sends one prompt and reads back the text answer, with the output ceiling stated
        /// rather than inherited.
        /// </summary>
        public async Task<DiagnosisModelAnswer> AskAsync(
            string apiUrl,
            string apiKey,
            string modelName,
            string systemPrompt,
            string userPrompt,
            int maxOutputTokens,
            CancellationToken cancellationToken)
        {
            // A ceiling above 4096 switches to the 20-minute client. Exactly 4096 stays on the
            // 5-minute one.
            HttpClient http = maxOutputTokens > MaxOutputTokens ? LongHttp : Http;
            string baseUrl = string.IsNullOrWhiteSpace(apiUrl) ? DefaultApiUrl : apiUrl.TrimEnd('/');

            // A request message cannot be sent twice, so the body is serialised once here
            // and a fresh request is built per attempt.
            string body = JsonConvert.SerializeObject(new
            {
                model = modelName,
                max_tokens = maxOutputTokens,
                system = systemPrompt,
                messages = new[]
                {
                    new { role = "user", content = userPrompt },
                },
            });

            try
            {
                // The response returned after the last attempt may still be a transient status
                // such as 503. It falls through to the non-success branch below.
                using (HttpResponseMessage response = await RetryPolicy.ExecuteAsync(
                    ct => SendAsync(http, baseUrl, apiKey, body, ct),
                    cancellationToken))
                {
                    // The body is read before the status check because Describe needs it for the
                    // error message.
                    string payload = await response.Content.ReadAsStringAsync();

                    if (!response.IsSuccessStatusCode)
                    {
                        return DiagnosisModelAnswer.Failure(string.Format(
                            CultureInfo.InvariantCulture,
                            "The model API refused the request ({0}): {1}",
                            (int)response.StatusCode,
                            Describe(payload)), modelName);
                    }

                    return ReadAnswer(payload, modelName, maxOutputTokens);
                }
            }
            catch (TaskCanceledException) when (!cancellationToken.IsCancellationRequested)
            {
                return DiagnosisModelAnswer.Failure(string.Format(CultureInfo.InvariantCulture,
                    "The model did not answer within {0:N0} minutes.", http.Timeout.TotalMinutes), modelName);
            }
            catch (Exception ex)
            {
                return DiagnosisModelAnswer.Failure("The model could not be reached: " + ex.Message, modelName);
            }
        }

        private static Task<HttpResponseMessage> SendAsync(
            HttpClient http,
            string baseUrl,
            string apiKey,
            string body,
            CancellationToken cancellationToken)
        {
            // A fresh request per attempt, since the retry policy calls this once per try.
            var request = new HttpRequestMessage(HttpMethod.Post, baseUrl + "/v1/messages")
            {
                Content = new StringContent(body, Encoding.UTF8, "application/json"),
            };

            // Without validation, so the raw key and version strings are sent as given.
            request.Headers.TryAddWithoutValidation("x-api-key", apiKey);
            request.Headers.TryAddWithoutValidation("anthropic-version", AnthropicVersion);
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            return http.SendAsync(request, cancellationToken);
        }

        /// <summary>
        /// Reads the text blocks of the reply.
        /// </summary>
        private static DiagnosisModelAnswer ReadAnswer(string payload, string modelName, int maxOutputTokens)
        {
            JObject document;

            try
            {
                document = JObject.Parse(payload);
            }
            catch (Exception ex)
            {
                return DiagnosisModelAnswer.Failure("The model API returned something that is not JSON: " + ex.Message, modelName);
            }

            // Only "text" blocks are joined; other block types are skipped, and a missing content
            // array yields an empty string.
            string text = string.Concat(
                ((document["content"] as JArray) ?? new JArray())
                .Where(block => (string)block["type"] == "text")
                .Select(block => (string)block["text"]));

            // Checked before the empty-text test because a cut-off answer is incomplete even when
            // it has text. The caller is told so rather than given a partial answer.
            if (string.Equals((string)document["stop_reason"], "max_tokens", StringComparison.OrdinalIgnoreCase))
            {
                return DiagnosisModelAnswer.Failure(string.Format(
                    CultureInfo.InvariantCulture,
                    "The model's answer was cut off at the {0}-token ceiling, so it could not be read.",
                    maxOutputTokens), modelName);
            }

            if (string.IsNullOrWhiteSpace(text))
                return DiagnosisModelAnswer.Failure("The model returned no text.", modelName);

            return DiagnosisModelAnswer.Success(
                text,
                (string)document["model"] ?? modelName,
                (int?)document["usage"]?["input_tokens"],
                (int?)document["usage"]?["output_tokens"]);
        }

        /// <summary>
        /// 429 - the rate limit - and 5xx are worth retrying; every other 4xx is a configuration
        /// problem that no number of attempts will fix. 408 is a server giving up after its own
        /// idle timeout, which a retry on a fresh connection may survive.
        /// </summary>
        private static bool IsTransient(HttpResponseMessage response) =>
            response.StatusCode == HttpStatusCode.TooManyRequests
            || response.StatusCode == HttpStatusCode.RequestTimeout
            || (int)response.StatusCode >= 500;

        /// <summary>
        /// With no usable Retry-After, the waits are 2, 4 and 8 seconds over the three retries. A
        /// Retry-After date already past also falls back to this.
        /// </summary>
        private static TimeSpan RetryDelay(int attempt, DelegateResult<HttpResponseMessage> outcome, Context context)
        {
            // Null when the attempt threw, so exceptions always get the exponential wait.
            RetryConditionHeaderValue retryAfter = outcome.Result?.Headers?.RetryAfter;

            if (retryAfter != null)
            {
                if (retryAfter.Delta.HasValue)
                    return retryAfter.Delta.Value;

                if (retryAfter.Date.HasValue)
                {
                    TimeSpan wait = retryAfter.Date.Value - DateTimeOffset.UtcNow;
                    if (wait > TimeSpan.Zero) return wait;
                }
            }

            return TimeSpan.FromSeconds(Math.Pow(2, attempt));   // 2s, 4s, 8s
        }

        private static Task OnRetryAsync(DelegateResult<HttpResponseMessage> outcome, TimeSpan wait, int attempt, Context context)
        {
            // Exactly one of Exception and Result is set, so the status is read only when no
            // exception was thrown.
            string cause = outcome.Exception != null
                ? outcome.Exception.Message
                : ((int)outcome.Result.StatusCode).ToString(CultureInfo.InvariantCulture);

            global::TalleRex.Base.Log.Log.WriteWarning(string.Format(
                CultureInfo.InvariantCulture,
                "Diagnostic analysis: retrying the model call in {0:N0} s (attempt {1}, cause {2}).",
                wait.TotalSeconds, attempt, cause));

            return Task.CompletedTask;
        }

        /// <summary>
        /// Anthropic error bodies are {"type":"error","error":{"type":"...","message":"..."}}.
        /// Surface the message rather than the whole envelope.
        /// </summary>
        private static string Describe(string payload)
        {
            if (string.IsNullOrWhiteSpace(payload))
                return "no detail was returned.";

            try
            {
                string message = (string)JObject.Parse(payload)["error"]?["message"];

                if (!string.IsNullOrWhiteSpace(message))
                    return message;
            }
            catch (Exception)
            {
                // Not JSON - fall through and show the raw, trimmed, body.
            }

            // Bodies over 500 characters are cut to 500 plus an ellipsis to keep the failure
            // message short.
            return payload.Length > 500 ? payload.Substring(0, 500) + "…" : payload;
        }

        private static HttpClient CreateHttpClient(TimeSpan timeout)
        {
            var client = new HttpClient { Timeout = timeout };
            client.DefaultRequestHeaders.UserAgent.ParseAdd("TalleRex-DiagnosticAnalysis/1.0");
            return client;
        }
    }
}
