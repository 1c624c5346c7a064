using System;
using System.Collections.Generic;
using RestSharp;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface IEncryptionKeyApi : IApiAccessor
    {
        #region Synchronous Operations
        /// <summary>
        /// Add a new encryption key
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>RESTEncryptionKey</returns>
        RESTEncryptionKey EncryptionKeyAddEncryptionKey(RESTEncryptionKeyToSend body);

        /// <summary>
        /// Add a new encryption key
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of RESTEncryptionKey</returns>
        ApiResponse<RESTEncryptionKey> EncryptionKeyAddEncryptionKeyWithHttpInfo(RESTEncryptionKeyToSend body);
        /// <summary>
        /// Get all encryption keys
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="description">key description (optional)</param>
        /// <returns>List&lt;RESTEncryptionKey&gt;</returns>
        List<RESTEncryptionKey> EncryptionKeyGetEncryptionKey(string description = null);

        /// <summary>
        /// Get all encryption keys
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="description">key description (optional)</param>
        /// <returns>ApiResponse of List&lt;RESTEncryptionKey&gt;</returns>
        ApiResponse<List<RESTEncryptionKey>> EncryptionKeyGetEncryptionKeyWithHttpInfo(string description = null);
        /// <summary>
        /// Get encryption key by ID
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>RESTEncryptionKey</returns>
        RESTEncryptionKey EncryptionKeyGetEncryptionKeyById(Guid? keyId);

        /// <summary>
        /// Get encryption key by ID
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of RESTEncryptionKey</returns>
        ApiResponse<RESTEncryptionKey> EncryptionKeyGetEncryptionKeyByIdWithHttpInfo(Guid? keyId);
        /// <summary>
        /// Remove encryption key
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        void EncryptionKeyRemoveEncryptionKey(Guid? keyId);

        /// <summary>
        /// Remove encryption key
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<Object> EncryptionKeyRemoveEncryptionKeyWithHttpInfo(Guid? keyId);
        /// <summary>
        /// Update encryption key
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        void EncryptionKeyUpdateEncryptionKey(RESTEncryptionKeyToSend body, Guid? keyId);

        /// <summary>
        /// Update encryption key
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<Object> EncryptionKeyUpdateEncryptionKeyWithHttpInfo(RESTEncryptionKeyToSend body, Guid? keyId);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <summary>
        /// Add a new encryption key
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of RESTEncryptionKey</returns>
        System.Threading.Tasks.Task<RESTEncryptionKey> EncryptionKeyAddEncryptionKeyAsync(RESTEncryptionKeyToSend body);

        /// <summary>
        /// Add a new encryption key
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (RESTEncryptionKey)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTEncryptionKey>> EncryptionKeyAddEncryptionKeyAsyncWithHttpInfo(RESTEncryptionKeyToSend body);
        /// <summary>
        /// Get all encryption keys
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="description">key description (optional)</param>
        /// <returns>Task of List&lt;RESTEncryptionKey&gt;</returns>
        System.Threading.Tasks.Task<List<RESTEncryptionKey>> EncryptionKeyGetEncryptionKeyAsync(string description = null);

        /// <summary>
        /// Get all encryption keys
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="description">key description (optional)</param>
        /// <returns>Task of ApiResponse (List&lt;RESTEncryptionKey&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<List<RESTEncryptionKey>>> EncryptionKeyGetEncryptionKeyAsyncWithHttpInfo(string description = null);
        /// <summary>
        /// Get encryption key by ID
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of RESTEncryptionKey</returns>
        System.Threading.Tasks.Task<RESTEncryptionKey> EncryptionKeyGetEncryptionKeyByIdAsync(Guid? keyId);

        /// <summary>
        /// Get encryption key by ID
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (RESTEncryptionKey)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTEncryptionKey>> EncryptionKeyGetEncryptionKeyByIdAsyncWithHttpInfo(Guid? keyId);
        /// <summary>
        /// Remove encryption key
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task EncryptionKeyRemoveEncryptionKeyAsync(Guid? keyId);

        /// <summary>
        /// Remove encryption key
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> EncryptionKeyRemoveEncryptionKeyAsyncWithHttpInfo(Guid? keyId);
        /// <summary>
        /// Update encryption key
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task EncryptionKeyUpdateEncryptionKeyAsync(RESTEncryptionKeyToSend body, Guid? keyId);

        /// <summary>
        /// Update encryption key
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> EncryptionKeyUpdateEncryptionKeyAsyncWithHttpInfo(RESTEncryptionKeyToSend body, Guid? keyId);
        #endregion Asynchronous Operations
    }
}
