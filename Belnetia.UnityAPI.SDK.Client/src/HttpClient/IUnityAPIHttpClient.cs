using System;
using System.Threading;
using System.Threading.Tasks;

namespace Belnetia.UnityAPI.SDK.Client.HttpClient
{
    /// <summary>
    /// UnityAPI Http client interface.
    /// </summary>
    internal interface IUnityAPIHttpClient
    {
        /// <summary>
        /// HTTP Method DELETE.
        /// </summary>
        /// <typeparam name="TResponse">Response Type</typeparam>
        /// <param name="uri">Resource URI</param>
        /// <param name="token">Auth token</param>
        /// <param name="cancellationToken">cancellation token</param>
        /// <returns>Response</returns>
        Task<TResponse> DeleteAsync<TResponse>(string uri, string token = null, CancellationToken cancellationToken = default(CancellationToken))
            where TResponse : UnityAPIResponse, new();

        /// <summary>
        /// HTTP Method GET.
        /// </summary>
        /// <typeparam name="TResponse">Response Type</typeparam>
        /// <param name="uri">Resource URI</param>
        /// <param name="token">Auth token</param>
        /// <param name="cancellationToken">cancellation token</param>
        /// <returns>Response</returns>
        Task<TResponse> GetAsync<TResponse>(string uri, string token = null, CancellationToken cancellationToken = default(CancellationToken))
            where TResponse : UnityAPIResponse, new();

        /// <summary>
        /// HTTP Method
        /// </summary>
        /// <typeparam name="TRequest">Request Type</typeparam>
        /// <typeparam name="TResponse">Response Type</typeparam>
        /// <param name="uri">Resource URI</param>
        /// <param name="request">Request body data</param>
        /// <param name="token">Auth token</param>
        /// <param name="urlEncode">Flag indicating whether the request should be URL encoded</param>
        /// <param name="cancellationToken">cancellation token</param>
        /// <returns>Response</returns>
        Task<TResponse> PostAsync<TRequest, TResponse>(string uri, TRequest request, string token = null, 
            bool urlEncode = false,
            CancellationToken cancellationToken = default(CancellationToken))
            where TResponse : UnityAPIResponse, new();

        /// <summary>
        /// HTTP Method POST Content. 
        /// Used for calling external endpoints, simple PostAsync is used to call api server
        /// </summary>
        /// <typeparam name="TResponse">Response Type</typeparam>
        /// <param name="uri">Resource URI</param>
        /// <param name="content">Request body data</param>
        /// <param name="token">Auth token</param>
        /// <param name="cancellationToken">cancellation token</param>
        /// <returns>Response</returns>
        Task<TResponse> PostContentAsync<TResponse>(string uri, System.Net.Http.HttpContent content, string token = null, CancellationToken cancellationToken = default(CancellationToken))
            where TResponse : UnityAPIResponse, new();

        /// <summary>
        /// HTTP Method
        /// </summary>
        /// <typeparam name="TRequest">Request Type</typeparam>
        /// <typeparam name="TResponse">Response Type</typeparam>
        /// <param name="uri">Resource URI</param>
        /// <param name="request">Request body data</param>
        /// <param name="token">Auth token</param>
        /// <param name="cancellationToken">cancellation token</param>
        /// <returns>Response</returns>
        Task<TResponse> PutAsync<TRequest, TResponse>(string uri, TRequest request, string token = null, CancellationToken cancellationToken = default(CancellationToken))
            where TResponse : UnityAPIResponse, new();
    }
}
