using System.Threading;
using System.Threading.Tasks;
using Belnetia.UnityAPI.SDK.Client.HealthCheck.Model;

namespace Belnetia.UnityAPI.SDK.Client.HealthCheck
{
    /// <summary>
    /// Unlike the other clients, these two calls take no request object, only an optional
    /// cancellation token. PingAsync only reports whether the API answers; it does not return the
    /// operating environment details that GetVersionAsync does.
    /// </summary>
    public interface IHealthCheckClient
    {
        /// <summary>
        /// Get information about the system settings of the operating environment.
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<GetVersionResponse> GetVersionAsync(CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Peform a healthcheck to make sure the API is reachable.
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<PingResponse> PingAsync(CancellationToken cancellationToken = default(CancellationToken));
    }
}
