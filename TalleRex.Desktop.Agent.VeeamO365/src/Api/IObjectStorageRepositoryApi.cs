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
    public interface IObjectStorageRepositoryApi : IApiAccessor
    {
        #region Synchronous Operations
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>RESTObjectStorageRepositoryComposed</returns>
        RESTObjectStorageRepositoryComposed ObjectStorageRepositoryAddObjectStorageRepository (RESTObjectStorageRepositoryComposed body);

        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of RESTObjectStorageRepositoryComposed</returns>
        ApiResponse<RESTObjectStorageRepositoryComposed> ObjectStorageRepositoryAddObjectStorageRepositoryWithHttpInfo (RESTObjectStorageRepositoryComposed body);
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>RESTObjectStorageRepositoryComposed</returns>
        RESTObjectStorageRepositoryComposed ObjectStorageRepositoryGetObjectRepository (Guid? repositoryId);

        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of RESTObjectStorageRepositoryComposed</returns>
        ApiResponse<RESTObjectStorageRepositoryComposed> ObjectStorageRepositoryGetObjectRepositoryWithHttpInfo (Guid? repositoryId);
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="longTerm"> (optional)</param>
        /// <returns>List&lt;RESTObjectStorageRepositoryComposed&gt;</returns>
        List<RESTObjectStorageRepositoryComposed> ObjectStorageRepositoryGetObjectStorageRepositories (bool? longTerm = null);

        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="longTerm"> (optional)</param>
        /// <returns>ApiResponse of List&lt;RESTObjectStorageRepositoryComposed&gt;</returns>
        ApiResponse<List<RESTObjectStorageRepositoryComposed>> ObjectStorageRepositoryGetObjectStorageRepositoriesWithHttpInfo (bool? longTerm = null);
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        void ObjectStorageRepositoryRemoveObjectStorageRepository (Guid? repositoryId);

        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<Object> ObjectStorageRepositoryRemoveObjectStorageRepositoryWithHttpInfo (Guid? repositoryId);
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        void ObjectStorageRepositoryUpdateObjectStorageRepository (RESTObjectStorageRepositoryComposed body, Guid? repositoryId);

        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<Object> ObjectStorageRepositoryUpdateObjectStorageRepositoryWithHttpInfo (RESTObjectStorageRepositoryComposed body, Guid? repositoryId);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of RESTObjectStorageRepositoryComposed</returns>
        System.Threading.Tasks.Task<RESTObjectStorageRepositoryComposed> ObjectStorageRepositoryAddObjectStorageRepositoryAsync (RESTObjectStorageRepositoryComposed body);

        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (RESTObjectStorageRepositoryComposed)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTObjectStorageRepositoryComposed>> ObjectStorageRepositoryAddObjectStorageRepositoryAsyncWithHttpInfo (RESTObjectStorageRepositoryComposed body);
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of RESTObjectStorageRepositoryComposed</returns>
        System.Threading.Tasks.Task<RESTObjectStorageRepositoryComposed> ObjectStorageRepositoryGetObjectRepositoryAsync (Guid? repositoryId);

        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (RESTObjectStorageRepositoryComposed)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTObjectStorageRepositoryComposed>> ObjectStorageRepositoryGetObjectRepositoryAsyncWithHttpInfo (Guid? repositoryId);
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="longTerm"> (optional)</param>
        /// <returns>Task of List&lt;RESTObjectStorageRepositoryComposed&gt;</returns>
        System.Threading.Tasks.Task<List<RESTObjectStorageRepositoryComposed>> ObjectStorageRepositoryGetObjectStorageRepositoriesAsync (bool? longTerm = null);

        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="longTerm"> (optional)</param>
        /// <returns>Task of ApiResponse (List&lt;RESTObjectStorageRepositoryComposed&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<List<RESTObjectStorageRepositoryComposed>>> ObjectStorageRepositoryGetObjectStorageRepositoriesAsyncWithHttpInfo (bool? longTerm = null);
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task ObjectStorageRepositoryRemoveObjectStorageRepositoryAsync (Guid? repositoryId);

        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> ObjectStorageRepositoryRemoveObjectStorageRepositoryAsyncWithHttpInfo (Guid? repositoryId);
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task ObjectStorageRepositoryUpdateObjectStorageRepositoryAsync (RESTObjectStorageRepositoryComposed body, Guid? repositoryId);

        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> ObjectStorageRepositoryUpdateObjectStorageRepositoryAsyncWithHttpInfo (RESTObjectStorageRepositoryComposed body, Guid? repositoryId);
        #endregion Asynchronous Operations
    }
}
