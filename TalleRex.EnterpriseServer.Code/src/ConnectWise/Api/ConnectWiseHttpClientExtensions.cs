/*
 * Registers the named HttpClient used for ConnectWise calls, with a 7-minute timeout and a
 * resilience pipeline. The pipeline retries first and then passes requests to a circuit breaker.
 * Because retry is the outer layer, every attempt goes through the breaker and counts toward its
 * failure ratio. What gets retried depends on the status code and the HTTP method, since repeating
 * a failed write can apply it twice.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Http.Resilience;
using Polly;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Api;

public static class ConnectWiseHttpClientExtensions
{
    public const string ConnectWiseApiClientName = "ConnectWiseApiClient";

    public static IServiceCollection AddConnectWiseHttpClient(this IServiceCollection services)
    {
        // The handler name and the client name must stay stable, because CynedexConnectWiseApi
        // looks the client up by ConnectWiseApiClientName.
        services
            .AddHttpClient(ConnectWiseApiClientName, client => client.Timeout = TimeSpan.FromMinutes(7))
            .AddResilienceHandler("connectwise-api-resilience", ConfigureResiliencePipeline);

        return services;
    }

    private static void ConfigureResiliencePipeline(ResiliencePipelineBuilder<HttpResponseMessage> builder)
    {
        // With a 2-second base and exponential backoff, the four retries wait about 2, 4, 8 and 16
        // seconds before jitter is applied. Responses with status 429 use their own delay instead.
        builder.AddRetry(new HttpRetryStrategyOptions
        {
            MaxRetryAttempts = 4,
            BackoffType = DelayBackoffType.Exponential,
            UseJitter = true,
            Delay = TimeSpan.FromSeconds(2),
            ShouldHandle = static async args =>
            {
                if (args.Outcome.Exception is HttpRequestException)
                {
                    return true;
                }

                if (args.Outcome.Result is not { } response)
                {
                    return false;
                }

                if (response.StatusCode == HttpStatusCode.TooManyRequests)
                {
                    return true;
                }

                // Other transient statuses are retried only for GET. A 500 on a write is retried
                // only if its body marks it as a ConnectWise timeout.
                if (response.RequestMessage?.Method == HttpMethod.Get && IsTransientStatusCode(response.StatusCode))
                {
                    return true;
                }

                if (response.StatusCode == HttpStatusCode.InternalServerError &&
                    await IsConnectWiseServerTimeoutAsync(response).ConfigureAwait(false))
                {
                    return true;
                }

                return false;
            },
            DelayGenerator = static args =>
            {
                if (args.Outcome.Result?.StatusCode == HttpStatusCode.TooManyRequests)
                {
                    return new ValueTask<TimeSpan?>(
                        args.Outcome.Result.Headers.RetryAfter?.Delta
                        ?? TimeSpan.FromSeconds(30));
                }

                // A null delay makes the strategy use the exponential backoff configured above.
                return new ValueTask<TimeSpan?>((TimeSpan?)null);
            },
        });

        // The breaker opens for 15 seconds once at least 5 requests in a 30-second window have a
        // failure ratio of 70% or more. HttpClient timeouts count as failures, appearing as
        // TaskCanceledException wrapping a TimeoutException.
        builder.AddCircuitBreaker(new HttpCircuitBreakerStrategyOptions
        {
            SamplingDuration = TimeSpan.FromSeconds(30),
            FailureRatio = 0.7,
            MinimumThroughput = 5,
            BreakDuration = TimeSpan.FromSeconds(15),
            ShouldHandle = new PredicateBuilder<HttpResponseMessage>()
                .Handle<HttpRequestException>()
                .Handle<TaskCanceledException>(static ex => ex.InnerException is TimeoutException)
                .HandleResult(static r => IsTransientStatusCode(r.StatusCode)),
        });
    }

    private static async ValueTask<bool> IsConnectWiseServerTimeoutAsync(HttpResponseMessage response)
    {
        if (response.Content == null)
        {
            return false;
        }

        try
        {
            // Buffering the body lets it be read here and read again later by whoever receives the
            // final response.
            await response.Content.LoadIntoBufferAsync().ConfigureAwait(false);
            var body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            return IsConnectWiseServerTimeoutBody(body);
        }
        catch
        {
            // If the body cannot be read, the 500 is treated as not retryable rather than letting
            // the read error escape the retry decision.
            return false;
        }
    }

    internal static bool IsConnectWiseServerTimeoutBody(string body)
    {
        // Matches either marker spelling anywhere in the body, ignoring case. An empty body never
        // matches.
        return !string.IsNullOrEmpty(body) &&
               ConnectWiseServerTimeoutMarkers.Any(marker => body.Contains(marker, StringComparison.OrdinalIgnoreCase));
    }

    internal static readonly string[] ConnectWiseServerTimeoutMarkers =
        ["a timeout has occurred", "a timeout has occured"];

    private static bool IsTransientStatusCode(HttpStatusCode statusCode)
    {
        return statusCode is HttpStatusCode.TooManyRequests
            or HttpStatusCode.InternalServerError
            or HttpStatusCode.BadGateway
            or HttpStatusCode.ServiceUnavailable
            or HttpStatusCode.GatewayTimeout;
    }
}
