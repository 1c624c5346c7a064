/*
 * Defines shared Polly policies for calls to the WCF service and for HTTP requests that report
 * failure through WebException. The WCF policy retries transient communication failures after
 * fixed waits, around a circuit breaker that blocks calls after repeated failures. The HTTP
 * policies retry transient network errors and status codes after growing waits, and retry once on
 * 401 or 403 after running a token-reset callback the caller may put in the Polly context.
 */
using NLog;
using Polly;
using System;
using System.Net;
using System.ServiceModel;

namespace TalleRex.Desktop.Agent.Common.Services
{
    public static class WcfResiliencePolicies
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Five waits (1, 2, 5, 10, 15 s) allow up to six attempts;
        /// CommunicationObjectFaultedException is excluded, so a faulted channel fails at once
        /// instead of being retried.
        /// </summary>
        private static readonly ISyncPolicy WcfRetry = Policy
            .Handle<CommunicationException>(ex => !(ex is CommunicationObjectFaultedException))
            .Or<TimeoutException>()
            .Or<EndpointNotFoundException>()
            .WaitAndRetry(
                new[] { TimeSpan.FromSeconds(1),
                        TimeSpan.FromSeconds(2),
                        TimeSpan.FromSeconds(5),
                        TimeSpan.FromSeconds(10),
                        TimeSpan.FromSeconds(15) },
                (ex, delay, attempt, ctx) =>
                    Log.Warn($"WcfRetryPolicy — attempt {attempt}, retrying in {delay.TotalSeconds}s: {ex.Message}"));

        /// <summary>
        /// After 10 consecutive handled failures the circuit opens for 10 s, and calls then fail
        /// immediately with BrokenCircuitException, which the retry policy does not handle.
        /// </summary>
        private static readonly ISyncPolicy WcfCircuitBreaker = Policy
            .Handle<CommunicationException>(ex => !(ex is CommunicationObjectFaultedException))
            .Or<TimeoutException>()
            .Or<EndpointNotFoundException>()
            .CircuitBreaker(
                exceptionsAllowedBeforeBreaking: 10,
                durationOfBreak: TimeSpan.FromSeconds(10),
                onBreak:     (ex, duration) => Log.Error($"WcfCircuitBreaker OPEN — pausing WCF calls for {duration.TotalSeconds}s: {ex.Message}"),
                onReset:     ()             => Log.Info("WcfCircuitBreaker CLOSED — WCF calls resumed"),
                onHalfOpen:  ()             => Log.Info("WcfCircuitBreaker HALF-OPEN — testing WCF call"));

        /// <summary>
        /// The retry policy is the outer one, so every attempt passes through the breaker and each
        /// failed attempt counts toward opening it.
        /// </summary>
        public static readonly ISyncPolicy RetryWithCircuitBreaker = Policy.Wrap(WcfRetry, WcfCircuitBreaker);

        /// <summary>
        /// Example: a 503 or 429 response counts as transient, while a 404 does not, and neither
        /// does a WebException without an HTTP response that has some other status.
        /// </summary>
        private static bool IsTransientHttpError(WebException ex)
        {
            if (ex.Status == WebExceptionStatus.Timeout             ||
                ex.Status == WebExceptionStatus.ConnectFailure      ||
                ex.Status == WebExceptionStatus.NameResolutionFailure)
                return true;

            if (ex.Response is HttpWebResponse r)
            {
                int code = (int)r.StatusCode;
                return code == 429 || code == 408 || (code >= 500 && code <= 599);
            }

            return false;
        }

        private static bool IsAuthError(WebException ex)
            => ex.Response is HttpWebResponse r &&
               (r.StatusCode == HttpStatusCode.Unauthorized || r.StatusCode == HttpStatusCode.Forbidden);

        /// <summary>
        /// Waits grow as 2^(attempt-1) seconds plus 0–499 ms of jitter, so attempt 3 waits between
        /// 4.0 and 4.5 s.
        /// </summary>
        public static readonly ISyncPolicy HttpRetryPolicy = Policy
            .Handle<WebException>(IsTransientHttpError)
            .WaitAndRetry(
                retryCount: 3,
                sleepDurationProvider: attempt =>
                    TimeSpan.FromSeconds(Math.Pow(2, attempt - 1)) +
                    TimeSpan.FromMilliseconds(new Random().Next(0, 500)),
                onRetry: (ex, delay, attempt, ctx) =>
                {
                    Log.Warn($"HttpRetryPolicy — attempt {attempt}, retrying in {delay.TotalSeconds:F1}s: {ex.Message}");
                    (ex as WebException)?.Response?.Close();
                });

        /// <summary>
        /// The auth retry wraps the transient policy, so the first and the repeated request each
        /// get up to three transient retries of their own.
        /// </summary>
        public static readonly ISyncPolicy HttpAuthRetryPolicy = Policy
            .Handle<WebException>(IsAuthError)
            .Retry(
                retryCount: 1,
                onRetry: (ex, retryCount, ctx) =>
                {
                    Log.Info($"HttpAuthRetryPolicy — 401/403 detected, refreshing token (attempt {retryCount})");
                    (ex as WebException)?.Response?.Close();
                    // The token reset runs only if the caller put an Action under "ResetToken" in
                    // the context; otherwise the request is simply repeated.
                    if (ctx.TryGetValue("ResetToken", out var actionObj) && actionObj is Action resetAction)
                        resetAction();
                })
            .Wrap(HttpRetryPolicy);
    }
}
