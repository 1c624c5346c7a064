using System;
using System.Reflection;
using Microsoft.Azure.Devices.Client.Exceptions;
using NLog;
using Polly;
using Polly.Retry;

namespace TalleRex.Desktop.Agent.Common.Service.Services
{
    public static class ResiliencePolicies
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// WCF service host creation retry policy.
        /// Retries on port conflict (AddressAlreadyInUseException),
        /// generic CommunicationException, and unexpected exceptions.
        /// Delays: 2s, 5s, 10s.
        /// </summary>
        public static readonly ISyncPolicy WcfServiceHostRetryPolicy = Policy
            .Handle<System.ServiceModel.CommunicationException>()
            .Or<Exception>()
            .WaitAndRetry(
                sleepDurations: new[] { TimeSpan.FromSeconds(2), TimeSpan.FromSeconds(5), TimeSpan.FromSeconds(10) }, // 2s, 5s, 10s
                onRetry: (ex, delay, attempt, ctx) =>
                {
                    Log.Warn($"WcfServiceHostRetryPolicy — attempt {attempt}, retrying in {delay.TotalSeconds}s: {ex.Message}");
                });

        /// <summary>
        /// IoT Hub retry policy.
        /// Retries on transient IoT exceptions (timeout, throttling, communication) 
        /// AND on generic TimeoutException.
        /// 3 retries with exponential backoff: 2s, 4s, 8s.
        /// </summary>
        public static readonly ISyncPolicy IoTRetryPolicy = Policy
            .Handle<IotHubCommunicationException>()
            .Or<ServerBusyException>()
            .Or<IotHubThrottledException>()
            .Or<TimeoutException>()
            .WaitAndRetry(
                retryCount: 3,
                sleepDurationProvider: attempt => TimeSpan.FromSeconds(Math.Pow(2, attempt)), // 2s, 4s, 8s
                onRetry: (ex, delay, attempt, ctx) =>
                {
                    Log.Warn($"IoTRetryPolicy — attempt {attempt}, retrying in {delay.TotalSeconds}s: {ex.Message}");
                });

        /// <summary>
        /// IoT Hub retry policy (async variant).
        /// </summary>
        public static readonly IAsyncPolicy IoTRetryPolicyAsync = Policy
            .Handle<IotHubCommunicationException>()
            .Or<ServerBusyException>()
            .Or<IotHubThrottledException>()
            .Or<TimeoutException>()
            .WaitAndRetryAsync(
                retryCount: 3,
                sleepDurationProvider: attempt => TimeSpan.FromSeconds(Math.Pow(2, attempt)),
                onRetry: (ex, delay, attempt, ctx) =>
                {
                    Log.Warn($"IoTRetryPolicyAsync — attempt {attempt}, retrying in {delay.TotalSeconds}s: {ex.Message}");
                });

        /// <summary>
        /// Veeam API authentication retry policy.
        /// Retries once on 401, calling RefreshToken callback from Polly context.
        /// </summary>
        public static readonly ISyncPolicy VeeamAuthRetryPolicy = Policy
            .Handle<Exception>(ex => ex.GetType().Name == "ApiException" && GetApiExceptionErrorCode(ex) == 401)
            .Retry(1, (ex, retryCount, ctx) =>
            {
                Log.Info("VeeamAuthRetryPolicy — 401 detected, refreshing Veeam token");
                // The caller must put an Action under the "RefreshToken" key of the Polly context;
                // without it the single retry runs with the old token.
                if (ctx.TryGetValue("RefreshToken", out var refreshTokenObj))
                {
                    (refreshTokenObj as Action)?.Invoke();
                }
            });

        /// <summary>
        /// Returns 0 when the property is missing, is not an int, or reading it throws, so such
        /// exceptions are never treated as a 401.
        /// </summary>
        private static int GetApiExceptionErrorCode(Exception ex)
        {
            try
            {
                var errorProp = ex.GetType().GetProperty("ErrorCode");
                if (errorProp != null)
                {
                    return (int)errorProp.GetValue(ex);
                }
            }
            catch { }
            return 0;
        }
    }
}
