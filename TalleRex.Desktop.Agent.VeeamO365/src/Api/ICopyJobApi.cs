using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface ICopyJobApi : IApiAccessor
    {
        #region Synchronous Operations
        /// <summary>
        /// Create a copy job
        /// </summary>
        /// <param name="body">Use this parameter to set up a copy job.</param>
        /// <returns>RESTCopyJob</returns>
        RESTCopyJob CopyJobCreate(RESTCopyJob body);

        /// <summary>
        /// Create a copy job
        /// </summary>
        /// <param name="body">Use this parameter to set up a copy job.</param>
        /// <returns>ApiResponse of RESTCopyJob</returns>
        ApiResponse<RESTCopyJob> CopyJobCreateWithHttpInfo(RESTCopyJob body);
        /// <summary>
        /// Delete a copy job
        /// </summary>
        /// <param name="id">Use this parameter to identify the copy job.</param>
        /// <returns></returns>
        void CopyJobDelete(System.Guid? id);

        /// <summary>
        /// Delete a copy job
        /// </summary>
        /// <param name="id">Use this parameter to identify the copy job.</param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<object> CopyJobDeleteWithHttpInfo(System.Guid? id);
        /// <summary>
        /// Disable a copy job
        /// </summary>
        /// <param name="id">Use this parameter to identify the copy job.</param>
        /// <returns></returns>
        void CopyJobDisable(System.Guid? id);

        /// <summary>
        /// Disable a copy job
        /// </summary>
        /// <param name="id">Use this parameter to identify the copy job.</param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<object> CopyJobDisableWithHttpInfo(System.Guid? id);
        /// <summary>
        /// Enable a copy job
        /// </summary>
        /// <param name="id">Use this parameter to identify the copy job.</param>
        /// <returns></returns>
        void CopyJobEnable(System.Guid? id);

        /// <summary>
        /// Enable a copy job
        /// </summary>
        /// <param name="id">Use this parameter to identify the copy job.</param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<object> CopyJobEnableWithHttpInfo(System.Guid? id);
        /// <summary>
        /// Get created copy jobs
        /// </summary>
        /// <param name="repositoryId">Use this parameter to filter copy jobs. (optional)</param>
        /// <returns>List&lt;RESTCopyJob&gt;</returns>
        System.Collections.Generic.List<RESTCopyJob> CopyJobGet(System.Guid? repositoryId = null);

        /// <summary>
        /// Get created copy jobs
        /// </summary>
        /// <param name="repositoryId">Use this parameter to filter copy jobs. (optional)</param>
        /// <returns>ApiResponse of List&lt;RESTCopyJob&gt;</returns>
        ApiResponse<System.Collections.Generic.List<RESTCopyJob>> CopyJobGetWithHttpInfo(System.Guid? repositoryId = null);
        /// <summary>
        /// Get the current session of a backup job for a copy job
        /// </summary>
        /// <param name="id">Use this parameter to identify the copy job.</param>
        /// <returns>RESTJob</returns>
        RESTJob CopyJobGetBackupJobByCopyJob(System.Guid? id);

        /// <summary>
        /// Get the current session of a backup job for a copy job
        /// </summary>
        /// <param name="id">Use this parameter to identify the copy job.</param>
        /// <returns>ApiResponse of RESTJob</returns>
        ApiResponse<RESTJob> CopyJobGetBackupJobByCopyJobWithHttpInfo(System.Guid? id);
        /// <summary>
        /// Get a copy job
        /// </summary>
        /// <param name="id">Use this parameter to identify the copy job.</param>
        /// <returns>RESTCopyJob</returns>
        RESTCopyJob CopyJobGetById(System.Guid? id);

        /// <summary>
        /// Get a copy job
        /// </summary>
        /// <param name="id">Use this parameter to identify the copy job.</param>
        /// <returns>ApiResponse of RESTCopyJob</returns>
        ApiResponse<RESTCopyJob> CopyJobGetByIdWithHttpInfo(System.Guid? id);
        /// <summary>
        /// Start a copy job
        /// </summary>
        /// <param name="id">Use this parameter to identify the copy job.</param>
        /// <returns></returns>
        void CopyJobStart(System.Guid? id);

        /// <summary>
        /// Start a copy job
        /// </summary>
        /// <param name="id">Use this parameter to identify the copy job.</param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<object> CopyJobStartWithHttpInfo(System.Guid? id);
        /// <summary>
        /// Stop a copy job
        /// </summary>
        /// <param name="id">Use this parameter to identify the copy job.</param>
        /// <returns></returns>
        void CopyJobStop(System.Guid? id);

        /// <summary>
        /// Stop a copy job
        /// </summary>
        /// <param name="id">Use this parameter to identify the copy job.</param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<object> CopyJobStopWithHttpInfo(System.Guid? id);
        /// <summary>
        /// Update a copy job
        /// </summary>
        /// <param name="body">Use this parameter to update a copy job.</param>
        /// <param name="id">Use this parameter to identify the copy job.</param>
        /// <returns></returns>
        void CopyJobUpdate(RESTCopyJob body, System.Guid? id);

        /// <summary>
        /// Update a copy job
        /// </summary>
        /// <param name="body">Use this parameter to update a copy job.</param>
        /// <param name="id">Use this parameter to identify the copy job.</param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<object> CopyJobUpdateWithHttpInfo(RESTCopyJob body, System.Guid? id);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <summary>
        /// Create a copy job
        /// </summary>
        /// <param name="body">Use this parameter to set up a copy job.</param>
        /// <returns>Task of RESTCopyJob</returns>
        System.Threading.Tasks.Task<RESTCopyJob> CopyJobCreateAsync(RESTCopyJob body);

        /// <summary>
        /// Create a copy job
        /// </summary>
        /// <param name="body">Use this parameter to set up a copy job.</param>
        /// <returns>Task of ApiResponse (RESTCopyJob)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTCopyJob>> CopyJobCreateAsyncWithHttpInfo(RESTCopyJob body);
        /// <summary>
        /// Delete a copy job
        /// </summary>
        /// <param name="id">Use this parameter to identify the copy job.</param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task CopyJobDeleteAsync(System.Guid? id);

        /// <summary>
        /// Delete a copy job
        /// </summary>
        /// <param name="id">Use this parameter to identify the copy job.</param>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<object>> CopyJobDeleteAsyncWithHttpInfo(System.Guid? id);
        /// <summary>
        /// Disable a copy job
        /// </summary>
        /// <param name="id">Use this parameter to identify the copy job.</param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task CopyJobDisableAsync(System.Guid? id);

        /// <summary>
        /// Disable a copy job
        /// </summary>
        /// <param name="id">Use this parameter to identify the copy job.</param>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<object>> CopyJobDisableAsyncWithHttpInfo(System.Guid? id);
        /// <summary>
        /// Enable a copy job
        /// </summary>
        /// <param name="id">Use this parameter to identify the copy job.</param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task CopyJobEnableAsync(System.Guid? id);

        /// <summary>
        /// Enable a copy job
        /// </summary>
        /// <param name="id">Use this parameter to identify the copy job.</param>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<object>> CopyJobEnableAsyncWithHttpInfo(System.Guid? id);
        /// <summary>
        /// Get created copy jobs
        /// </summary>
        /// <param name="repositoryId">Use this parameter to filter copy jobs. (optional)</param>
        /// <returns>Task of List&lt;RESTCopyJob&gt;</returns>
        System.Threading.Tasks.Task<System.Collections.Generic.List<RESTCopyJob>> CopyJobGetAsync(System.Guid? repositoryId = null);

        /// <summary>
        /// Get created copy jobs
        /// </summary>
        /// <param name="repositoryId">Use this parameter to filter copy jobs. (optional)</param>
        /// <returns>Task of ApiResponse (List&lt;RESTCopyJob&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<System.Collections.Generic.List<RESTCopyJob>>> CopyJobGetAsyncWithHttpInfo(System.Guid? repositoryId = null);
        /// <summary>
        /// Get the current session of a backup job for a copy job
        /// </summary>
        /// <param name="id">Use this parameter to identify the copy job.</param>
        /// <returns>Task of RESTJob</returns>
        System.Threading.Tasks.Task<RESTJob> CopyJobGetBackupJobByCopyJobAsync(System.Guid? id);

        /// <summary>
        /// Get the current session of a backup job for a copy job
        /// </summary>
        /// <param name="id">Use this parameter to identify the copy job.</param>
        /// <returns>Task of ApiResponse (RESTJob)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTJob>> CopyJobGetBackupJobByCopyJobAsyncWithHttpInfo(System.Guid? id);
        /// <summary>
        /// Get a copy job
        /// </summary>
        /// <param name="id">Use this parameter to identify the copy job.</param>
        /// <returns>Task of RESTCopyJob</returns>
        System.Threading.Tasks.Task<RESTCopyJob> CopyJobGetByIdAsync(System.Guid? id);

        /// <summary>
        /// Get a copy job
        /// </summary>
        /// <param name="id">Use this parameter to identify the copy job.</param>
        /// <returns>Task of ApiResponse (RESTCopyJob)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTCopyJob>> CopyJobGetByIdAsyncWithHttpInfo(System.Guid? id);
        /// <summary>
        /// Start a copy job
        /// </summary>
        /// <param name="id">Use this parameter to identify the copy job.</param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task CopyJobStartAsync(System.Guid? id);

        /// <summary>
        /// Start a copy job
        /// </summary>
        /// <param name="id">Use this parameter to identify the copy job.</param>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<object>> CopyJobStartAsyncWithHttpInfo(System.Guid? id);
        /// <summary>
        /// Stop a copy job
        /// </summary>
        /// <param name="id">Use this parameter to identify the copy job.</param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task CopyJobStopAsync(System.Guid? id);

        /// <summary>
        /// Stop a copy job
        /// </summary>
        /// <param name="id">Use this parameter to identify the copy job.</param>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<object>> CopyJobStopAsyncWithHttpInfo(System.Guid? id);
        /// <summary>
        /// Update a copy job
        /// </summary>
        /// <param name="body">Use this parameter to update a copy job.</param>
        /// <param name="id">Use this parameter to identify the copy job.</param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task CopyJobUpdateAsync(RESTCopyJob body, System.Guid? id);

        /// <summary>
        /// Update a copy job
        /// </summary>
        /// <param name="body">Use this parameter to update a copy job.</param>
        /// <param name="id">Use this parameter to identify the copy job.</param>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<object>> CopyJobUpdateAsyncWithHttpInfo(RESTCopyJob body, System.Guid? id);
        #endregion Asynchronous Operations
    }
}
