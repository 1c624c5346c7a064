/*
 * Declares the internal HTTP transport contract: each method sends to a uri with an optional token
 * and cancellation token, and returns a TResponse that must derive from UnityAPIResponse and have
 * a parameterless constructor.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Belnetia.UnityAPI.SDK.Client.HttpClient
{
    internal interface IUnityAPIHttpClient
    {
        Task<TResponse> DeleteAsync<TResponse>(string uri, string token = default(string), CancellationToken cancellationToken = default(CancellationToken)) where TResponse : UnityAPIResponse, new();
        Task<TResponse> GetAsync<TResponse>(string uri, string token = default(string), CancellationToken cancellationToken = default(CancellationToken)) where TResponse : UnityAPIResponse, new();
        /// <summary>
        /// Only this method has a urlEncode switch, and it is false by default.
        /// </summary>
        Task<TResponse> PostAsync<TRequest, TResponse>(string uri, TRequest request, string token = default(string), bool urlEncode = false, CancellationToken cancellationToken = default(CancellationToken)) where TResponse : UnityAPIResponse, new();
        /// <summary>
        /// Sends an HttpContent the caller has already built, whereas PostAsync and PutAsync take a
        /// typed request object.
        /// </summary>
        Task<TResponse> PostContentAsync<TResponse>(string uri, HttpContent content, string token = default(string), CancellationToken cancellationToken = default(CancellationToken)) where TResponse : UnityAPIResponse, new();
        Task<TResponse> PutAsync<TRequest, TResponse>(string uri, TRequest request, string token = default(string), CancellationToken cancellationToken = default(CancellationToken)) where TResponse : UnityAPIResponse, new();
    }
}
