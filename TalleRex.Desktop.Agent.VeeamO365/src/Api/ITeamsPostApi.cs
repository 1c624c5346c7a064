using System;
using System.Threading.Tasks;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface ITeamsPostApi : IApiAccessor
    {
        #region Synchronous Operations
        /// <summary>
        /// Export conversation to file
        /// </summary>
        /// <remarks>
        /// Export conversation to file
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="requestExportId">A request ID is displayed in the JSON response as the value of the request_export_id key. After the export is done, this ID will be returned in the list of export IDs.</param>
        /// <param name="authCode">Unique string token for one-time links. You will receive this token element-wise as parameter of the request block upon completion of the export. The string must correspond to a certain file and will expire after one hour.</param>
        /// <returns>object</returns>
        object TeamsPostDownloadExportedPosts (Guid? restoreSessionId, Guid? teamId, Guid? requestExportId, string authCode);

        /// <summary>
        /// Export conversation to file
        /// </summary>
        /// <remarks>
        /// Export conversation to file
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="requestExportId">A request ID is displayed in the JSON response as the value of the request_export_id key. After the export is done, this ID will be returned in the list of export IDs.</param>
        /// <param name="authCode">Unique string token for one-time links. You will receive this token element-wise as parameter of the request block upon completion of the export. The string must correspond to a certain file and will expire after one hour.</param>
        /// <returns>ApiResponse of object</returns>
        ApiResponse<object> TeamsPostDownloadExportedPostsWithHttpInfo (Guid? restoreSessionId, Guid? teamId, Guid? requestExportId, string authCode);
        /// <summary>
        /// Export all posts
        /// </summary>
        /// <remarks>
        /// Export all posts.   Export all posts of the specified Microsoft Teams conversation.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="body"> (optional)</param>
        /// <returns>object</returns>
        object TeamsPostExport (RESTExportOptions body, Guid? restoreSessionId, Guid? teamId);

        /// <summary>
        /// Export all posts
        /// </summary>
        /// <remarks>
        /// Export all posts.   Export all posts of the specified Microsoft Teams conversation.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="body"> (optional)</param>
        /// <returns>ApiResponse of object</returns>
        ApiResponse<object> TeamsPostExportWithHttpInfo (RESTExportOptions body, Guid? restoreSessionId, Guid? teamId);
        /// <summary>
        /// Export post
        /// </summary>
        /// <remarks>
        /// Export post.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="postId">Post identifier</param>
        /// <returns>object</returns>
        object TeamsPostExportById (Guid? restoreSessionId, Guid? teamId, long? postId);

        /// <summary>
        /// Export post
        /// </summary>
        /// <remarks>
        /// Export post.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="postId">Post identifier</param>
        /// <returns>ApiResponse of object</returns>
        ApiResponse<object> TeamsPostExportByIdWithHttpInfo (Guid? restoreSessionId, Guid? teamId, long? postId);
        /// <summary>
        /// Get post
        /// </summary>
        /// <remarks>
        /// Get post by its ID.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="postId">Post identifier</param>
        /// <param name="channelId">Channel identifier (optional)</param>
        /// <returns>RESTTeamsPost</returns>
        RESTTeamsPost TeamsPostGet (Guid? restoreSessionId, Guid? teamId, long? postId, string channelId = null);

        /// <summary>
        /// Get post
        /// </summary>
        /// <remarks>
        /// Get post by its ID.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="postId">Post identifier</param>
        /// <param name="channelId">Channel identifier (optional)</param>
        /// <returns>ApiResponse of RESTTeamsPost</returns>
        ApiResponse<RESTTeamsPost> TeamsPostGetWithHttpInfo (Guid? restoreSessionId, Guid? teamId, long? postId, string channelId = null);
        /// <summary>
        /// Get posts
        /// </summary>
        /// <remarks>
        /// Get a list of posts.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="channelId">Channel identifier (optional)</param>
        /// <param name="parentId">Parent post identifier (optional)</param>
        /// <param name="offset">Request results starting from the specified page offset (optional)</param>
        /// <param name="limit">Reduce array length to the specified number of search results (optional)</param>
        /// <returns>PageOfRESTTeamsPost</returns>
        PageOfRESTTeamsPost TeamsPostGetPage (Guid? restoreSessionId, Guid? teamId, string channelId = null, long? parentId = null, int? offset = null, int? limit = null);

        /// <summary>
        /// Get posts
        /// </summary>
        /// <remarks>
        /// Get a list of posts.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="channelId">Channel identifier (optional)</param>
        /// <param name="parentId">Parent post identifier (optional)</param>
        /// <param name="offset">Request results starting from the specified page offset (optional)</param>
        /// <param name="limit">Reduce array length to the specified number of search results (optional)</param>
        /// <returns>ApiResponse of PageOfRESTTeamsPost</returns>
        ApiResponse<PageOfRESTTeamsPost> TeamsPostGetPageWithHttpInfo (Guid? restoreSessionId, Guid? teamId, string channelId = null, long? parentId = null, int? offset = null, int? limit = null);
        /// <summary>
        /// Prepare restore session
        /// </summary>
        /// <remarks>
        /// Prepare the restore session, if needed. The response contains ID of the prepared restore session.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="body"> (optional)</param>
        /// <returns>RESTTeamsOperatorRestoreSessionResponse</returns>
        RESTTeamsOperatorRestoreSessionResponse TeamsPostOperatorRestore (RESTOperatorRestorePostsOptions body, Guid? restoreSessionId, Guid? teamId);

        /// <summary>
        /// Prepare restore session
        /// </summary>
        /// <remarks>
        /// Prepare the restore session, if needed. The response contains ID of the prepared restore session.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="body"> (optional)</param>
        /// <returns>ApiResponse of RESTTeamsOperatorRestoreSessionResponse</returns>
        ApiResponse<RESTTeamsOperatorRestoreSessionResponse> TeamsPostOperatorRestoreWithHttpInfo (RESTOperatorRestorePostsOptions body, Guid? restoreSessionId, Guid? teamId);
        /// <summary>
        /// Create export task
        /// </summary>
        /// <remarks>
        /// Create the export task.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="body"> (optional)</param>
        /// <returns>RESTOperatorStartExportTaskResponse</returns>
        RESTOperatorStartExportTaskResponse TeamsPostOperatorStartExportTask (RESTOperatorStartExportTaskOptions body, Guid? restoreSessionId, Guid? teamId);

        /// <summary>
        /// Create export task
        /// </summary>
        /// <remarks>
        /// Create the export task.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="body"> (optional)</param>
        /// <returns>ApiResponse of RESTOperatorStartExportTaskResponse</returns>
        ApiResponse<RESTOperatorStartExportTaskResponse> TeamsPostOperatorStartExportTaskWithHttpInfo (RESTOperatorStartExportTaskOptions body, Guid? restoreSessionId, Guid? teamId);
        /// <summary>
        /// Restore posts
        /// </summary>
        /// <remarks>
        /// Restore posts.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="body"> (optional)</param>
        /// <returns>RESTRestoreStatistics</returns>
        RESTRestoreStatistics TeamsPostRestore (RESTRestorePostsOptions body, Guid? restoreSessionId, Guid? teamId);

        /// <summary>
        /// Restore posts
        /// </summary>
        /// <remarks>
        /// Restore posts.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="body"> (optional)</param>
        /// <returns>ApiResponse of RESTRestoreStatistics</returns>
        ApiResponse<RESTRestoreStatistics> TeamsPostRestoreWithHttpInfo (RESTRestorePostsOptions body, Guid? restoreSessionId, Guid? teamId);
        /// <summary>
        /// Save posts
        /// </summary>
        /// <remarks>
        /// Save posts to file.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="body"> (optional)</param>
        /// <returns>object</returns>
        object TeamsPostSave (RESTSavePostsOptions body, Guid? restoreSessionId, Guid? teamId);

        /// <summary>
        /// Save posts
        /// </summary>
        /// <remarks>
        /// Save posts to file.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="body"> (optional)</param>
        /// <returns>ApiResponse of object</returns>
        ApiResponse<object> TeamsPostSaveWithHttpInfo (RESTSavePostsOptions body, Guid? restoreSessionId, Guid? teamId);
        /// <summary>
        /// Save post
        /// </summary>
        /// <remarks>
        /// Save post by its ID.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="postId">Post identifier</param>
        /// <returns>object</returns>
        object TeamsPostSaveById (Guid? restoreSessionId, Guid? teamId, long? postId);

        /// <summary>
        /// Save post
        /// </summary>
        /// <remarks>
        /// Save post by its ID.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="postId">Post identifier</param>
        /// <returns>ApiResponse of object</returns>
        ApiResponse<object> TeamsPostSaveByIdWithHttpInfo (Guid? restoreSessionId, Guid? teamId, long? postId);
        /// <summary>
        /// Search posts
        /// </summary>
        /// <remarks>
        /// Search for posts.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="body">Search posts options. (optional)</param>
        /// <param name="offset">Request results starting from the specified page offset (optional)</param>
        /// <param name="limit">Reduce array length to the specified number of search results (optional)</param>
        /// <param name="channelId">Channel identifier (optional)</param>
        /// <param name="parentId">Parent post identifier (optional)</param>
        /// <returns>PageOfRESTTeamsPost</returns>
        PageOfRESTTeamsPost TeamsPostSearch (RESTSearchOptions body, Guid? restoreSessionId, Guid? teamId, int? offset = null, int? limit = null, string channelId = null, long? parentId = null);

        /// <summary>
        /// Search posts
        /// </summary>
        /// <remarks>
        /// Search for posts.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="body">Search posts options. (optional)</param>
        /// <param name="offset">Request results starting from the specified page offset (optional)</param>
        /// <param name="limit">Reduce array length to the specified number of search results (optional)</param>
        /// <param name="channelId">Channel identifier (optional)</param>
        /// <param name="parentId">Parent post identifier (optional)</param>
        /// <returns>ApiResponse of PageOfRESTTeamsPost</returns>
        ApiResponse<PageOfRESTTeamsPost> TeamsPostSearchWithHttpInfo (RESTSearchOptions body, Guid? restoreSessionId, Guid? teamId, int? offset = null, int? limit = null, string channelId = null, long? parentId = null);
        /// <summary>
        /// Send posts
        /// </summary>
        /// <remarks>
        /// Send posts.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="body"> (optional)</param>
        /// <returns></returns>
        void TeamsPostSend (RESTSendPostsOptions body, Guid? restoreSessionId, Guid? teamId);

        /// <summary>
        /// Send posts
        /// </summary>
        /// <remarks>
        /// Send posts.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="body"> (optional)</param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<object> TeamsPostSendWithHttpInfo (RESTSendPostsOptions body, Guid? restoreSessionId, Guid? teamId);
        /// <summary>
        /// Send post
        /// </summary>
        /// <remarks>
        /// Send post by its ID.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="postId">Post identifier</param>
        /// <param name="body"> (optional)</param>
        /// <returns></returns>
        void TeamsPostSendById (RESTSendAsMsgOptions body, Guid? restoreSessionId, Guid? teamId, long? postId);

        /// <summary>
        /// Send post
        /// </summary>
        /// <remarks>
        /// Send post by its ID.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="postId">Post identifier</param>
        /// <param name="body"> (optional)</param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<object> TeamsPostSendByIdWithHttpInfo (RESTSendAsMsgOptions body, Guid? restoreSessionId, Guid? teamId, long? postId);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <summary>
        /// Export conversation to file
        /// </summary>
        /// <remarks>
        /// Export conversation to file
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="requestExportId">A request ID is displayed in the JSON response as the value of the request_export_id key. After the export is done, this ID will be returned in the list of export IDs.</param>
        /// <param name="authCode">Unique string token for one-time links. You will receive this token element-wise as parameter of the request block upon completion of the export. The string must correspond to a certain file and will expire after one hour.</param>
        /// <returns>Task of object</returns>
        Task<object> TeamsPostDownloadExportedPostsAsync (Guid? restoreSessionId, Guid? teamId, Guid? requestExportId, string authCode);

        /// <summary>
        /// Export conversation to file
        /// </summary>
        /// <remarks>
        /// Export conversation to file
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="requestExportId">A request ID is displayed in the JSON response as the value of the request_export_id key. After the export is done, this ID will be returned in the list of export IDs.</param>
        /// <param name="authCode">Unique string token for one-time links. You will receive this token element-wise as parameter of the request block upon completion of the export. The string must correspond to a certain file and will expire after one hour.</param>
        /// <returns>Task of ApiResponse (object)</returns>
        Task<ApiResponse<object>> TeamsPostDownloadExportedPostsAsyncWithHttpInfo (Guid? restoreSessionId, Guid? teamId, Guid? requestExportId, string authCode);
        /// <summary>
        /// Export all posts
        /// </summary>
        /// <remarks>
        /// Export all posts.   Export all posts of the specified Microsoft Teams conversation.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="body"> (optional)</param>
        /// <returns>Task of object</returns>
        Task<object> TeamsPostExportAsync (RESTExportOptions body, Guid? restoreSessionId, Guid? teamId);

        /// <summary>
        /// Export all posts
        /// </summary>
        /// <remarks>
        /// Export all posts.   Export all posts of the specified Microsoft Teams conversation.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="body"> (optional)</param>
        /// <returns>Task of ApiResponse (object)</returns>
        Task<ApiResponse<object>> TeamsPostExportAsyncWithHttpInfo (RESTExportOptions body, Guid? restoreSessionId, Guid? teamId);
        /// <summary>
        /// Export post
        /// </summary>
        /// <remarks>
        /// Export post.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="postId">Post identifier</param>
        /// <returns>Task of object</returns>
        Task<object> TeamsPostExportByIdAsync (Guid? restoreSessionId, Guid? teamId, long? postId);

        /// <summary>
        /// Export post
        /// </summary>
        /// <remarks>
        /// Export post.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="postId">Post identifier</param>
        /// <returns>Task of ApiResponse (object)</returns>
        Task<ApiResponse<object>> TeamsPostExportByIdAsyncWithHttpInfo (Guid? restoreSessionId, Guid? teamId, long? postId);
        /// <summary>
        /// Get post
        /// </summary>
        /// <remarks>
        /// Get post by its ID.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="postId">Post identifier</param>
        /// <param name="channelId">Channel identifier (optional)</param>
        /// <returns>Task of RESTTeamsPost</returns>
        Task<RESTTeamsPost> TeamsPostGetAsync (Guid? restoreSessionId, Guid? teamId, long? postId, string channelId = null);

        /// <summary>
        /// Get post
        /// </summary>
        /// <remarks>
        /// Get post by its ID.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="postId">Post identifier</param>
        /// <param name="channelId">Channel identifier (optional)</param>
        /// <returns>Task of ApiResponse (RESTTeamsPost)</returns>
        Task<ApiResponse<RESTTeamsPost>> TeamsPostGetAsyncWithHttpInfo (Guid? restoreSessionId, Guid? teamId, long? postId, string channelId = null);
        /// <summary>
        /// Get posts
        /// </summary>
        /// <remarks>
        /// Get a list of posts.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="channelId">Channel identifier (optional)</param>
        /// <param name="parentId">Parent post identifier (optional)</param>
        /// <param name="offset">Request results starting from the specified page offset (optional)</param>
        /// <param name="limit">Reduce array length to the specified number of search results (optional)</param>
        /// <returns>Task of PageOfRESTTeamsPost</returns>
        Task<PageOfRESTTeamsPost> TeamsPostGetPageAsync (Guid? restoreSessionId, Guid? teamId, string channelId = null, long? parentId = null, int? offset = null, int? limit = null);

        /// <summary>
        /// Get posts
        /// </summary>
        /// <remarks>
        /// Get a list of posts.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="channelId">Channel identifier (optional)</param>
        /// <param name="parentId">Parent post identifier (optional)</param>
        /// <param name="offset">Request results starting from the specified page offset (optional)</param>
        /// <param name="limit">Reduce array length to the specified number of search results (optional)</param>
        /// <returns>Task of ApiResponse (PageOfRESTTeamsPost)</returns>
        Task<ApiResponse<PageOfRESTTeamsPost>> TeamsPostGetPageAsyncWithHttpInfo (Guid? restoreSessionId, Guid? teamId, string channelId = null, long? parentId = null, int? offset = null, int? limit = null);
        /// <summary>
        /// Prepare restore session
        /// </summary>
        /// <remarks>
        /// Prepare the restore session, if needed. The response contains ID of the prepared restore session.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="body"> (optional)</param>
        /// <returns>Task of RESTTeamsOperatorRestoreSessionResponse</returns>
        Task<RESTTeamsOperatorRestoreSessionResponse> TeamsPostOperatorRestoreAsync (RESTOperatorRestorePostsOptions body, Guid? restoreSessionId, Guid? teamId);

        /// <summary>
        /// Prepare restore session
        /// </summary>
        /// <remarks>
        /// Prepare the restore session, if needed. The response contains ID of the prepared restore session.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="body"> (optional)</param>
        /// <returns>Task of ApiResponse (RESTTeamsOperatorRestoreSessionResponse)</returns>
        Task<ApiResponse<RESTTeamsOperatorRestoreSessionResponse>> TeamsPostOperatorRestoreAsyncWithHttpInfo (RESTOperatorRestorePostsOptions body, Guid? restoreSessionId, Guid? teamId);
        /// <summary>
        /// Create export task
        /// </summary>
        /// <remarks>
        /// Create the export task.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="body"> (optional)</param>
        /// <returns>Task of RESTOperatorStartExportTaskResponse</returns>
        Task<RESTOperatorStartExportTaskResponse> TeamsPostOperatorStartExportTaskAsync (RESTOperatorStartExportTaskOptions body, Guid? restoreSessionId, Guid? teamId);

        /// <summary>
        /// Create export task
        /// </summary>
        /// <remarks>
        /// Create the export task.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="body"> (optional)</param>
        /// <returns>Task of ApiResponse (RESTOperatorStartExportTaskResponse)</returns>
        Task<ApiResponse<RESTOperatorStartExportTaskResponse>> TeamsPostOperatorStartExportTaskAsyncWithHttpInfo (RESTOperatorStartExportTaskOptions body, Guid? restoreSessionId, Guid? teamId);
        /// <summary>
        /// Restore posts
        /// </summary>
        /// <remarks>
        /// Restore posts.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="body"> (optional)</param>
        /// <returns>Task of RESTRestoreStatistics</returns>
        Task<RESTRestoreStatistics> TeamsPostRestoreAsync (RESTRestorePostsOptions body, Guid? restoreSessionId, Guid? teamId);

        /// <summary>
        /// Restore posts
        /// </summary>
        /// <remarks>
        /// Restore posts.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="body"> (optional)</param>
        /// <returns>Task of ApiResponse (RESTRestoreStatistics)</returns>
        Task<ApiResponse<RESTRestoreStatistics>> TeamsPostRestoreAsyncWithHttpInfo (RESTRestorePostsOptions body, Guid? restoreSessionId, Guid? teamId);
        /// <summary>
        /// Save posts
        /// </summary>
        /// <remarks>
        /// Save posts to file.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="body"> (optional)</param>
        /// <returns>Task of object</returns>
        Task<object> TeamsPostSaveAsync (RESTSavePostsOptions body, Guid? restoreSessionId, Guid? teamId);

        /// <summary>
        /// Save posts
        /// </summary>
        /// <remarks>
        /// Save posts to file.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="body"> (optional)</param>
        /// <returns>Task of ApiResponse (object)</returns>
        Task<ApiResponse<object>> TeamsPostSaveAsyncWithHttpInfo (RESTSavePostsOptions body, Guid? restoreSessionId, Guid? teamId);
        /// <summary>
        /// Save post
        /// </summary>
        /// <remarks>
        /// Save post by its ID.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="postId">Post identifier</param>
        /// <returns>Task of object</returns>
        Task<object> TeamsPostSaveByIdAsync (Guid? restoreSessionId, Guid? teamId, long? postId);

        /// <summary>
        /// Save post
        /// </summary>
        /// <remarks>
        /// Save post by its ID.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="postId">Post identifier</param>
        /// <returns>Task of ApiResponse (object)</returns>
        Task<ApiResponse<object>> TeamsPostSaveByIdAsyncWithHttpInfo (Guid? restoreSessionId, Guid? teamId, long? postId);
        /// <summary>
        /// Search posts
        /// </summary>
        /// <remarks>
        /// Search for posts.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="body">Search posts options. (optional)</param>
        /// <param name="offset">Request results starting from the specified page offset (optional)</param>
        /// <param name="limit">Reduce array length to the specified number of search results (optional)</param>
        /// <param name="channelId">Channel identifier (optional)</param>
        /// <param name="parentId">Parent post identifier (optional)</param>
        /// <returns>Task of PageOfRESTTeamsPost</returns>
        Task<PageOfRESTTeamsPost> TeamsPostSearchAsync (RESTSearchOptions body, Guid? restoreSessionId, Guid? teamId, int? offset = null, int? limit = null, string channelId = null, long? parentId = null);

        /// <summary>
        /// Search posts
        /// </summary>
        /// <remarks>
        /// Search for posts.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="body">Search posts options. (optional)</param>
        /// <param name="offset">Request results starting from the specified page offset (optional)</param>
        /// <param name="limit">Reduce array length to the specified number of search results (optional)</param>
        /// <param name="channelId">Channel identifier (optional)</param>
        /// <param name="parentId">Parent post identifier (optional)</param>
        /// <returns>Task of ApiResponse (PageOfRESTTeamsPost)</returns>
        Task<ApiResponse<PageOfRESTTeamsPost>> TeamsPostSearchAsyncWithHttpInfo (RESTSearchOptions body, Guid? restoreSessionId, Guid? teamId, int? offset = null, int? limit = null, string channelId = null, long? parentId = null);
        /// <summary>
        /// Send posts
        /// </summary>
        /// <remarks>
        /// Send posts.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="body"> (optional)</param>
        /// <returns>Task of void</returns>
        Task TeamsPostSendAsync (RESTSendPostsOptions body, Guid? restoreSessionId, Guid? teamId);

        /// <summary>
        /// Send posts
        /// </summary>
        /// <remarks>
        /// Send posts.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="body"> (optional)</param>
        /// <returns>Task of ApiResponse</returns>
        Task<ApiResponse<object>> TeamsPostSendAsyncWithHttpInfo (RESTSendPostsOptions body, Guid? restoreSessionId, Guid? teamId);
        /// <summary>
        /// Send post
        /// </summary>
        /// <remarks>
        /// Send post by its ID.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="postId">Post identifier</param>
        /// <param name="body"> (optional)</param>
        /// <returns>Task of void</returns>
        Task TeamsPostSendByIdAsync (RESTSendAsMsgOptions body, Guid? restoreSessionId, Guid? teamId, long? postId);

        /// <summary>
        /// Send post
        /// </summary>
        /// <remarks>
        /// Send post by its ID.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="teamId">Team identifier</param>
        /// <param name="postId">Post identifier</param>
        /// <param name="body"> (optional)</param>
        /// <returns>Task of ApiResponse</returns>
        Task<ApiResponse<object>> TeamsPostSendByIdAsyncWithHttpInfo (RESTSendAsMsgOptions body, Guid? restoreSessionId, Guid? teamId, long? postId);
        #endregion Asynchronous Operations
    }
}
