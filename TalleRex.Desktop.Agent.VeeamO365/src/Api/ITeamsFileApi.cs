using System;
using System.Threading.Tasks;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface ITeamsFileApi : TalleRex.Desktop.Agent.VeeamO365.Client.IApiAccessor
    {
        #region Synchronous Operations
        /// <summary>
        /// Get file
        /// </summary>
        /// <remarks>
        /// Gets a Microsoft Teams file either from a backup or from Microsoft Teams. Required minimum version: v5.1
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">A unique restore session ID.</param>
        /// <param name="teamId">A unique ID of a Microsoft Teams object.</param>
        /// <param name="fileId">The file ID.</param>
        /// <param name="channelId">A unique ID of a Microsoft Teams channel. (optional)</param>
        /// <returns>RESTTeamsFile</returns>
        RESTTeamsFile TeamsFileGet(Guid? restoreSessionId, Guid? teamId, Guid? fileId, string channelId = null);

        /// <summary>
        /// Get file
        /// </summary>
        /// <remarks>
        /// Gets a Microsoft Teams file either from a backup or from Microsoft Teams. Required minimum version: v5.1
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">A unique restore session ID.</param>
        /// <param name="teamId">A unique ID of a Microsoft Teams object.</param>
        /// <param name="fileId">The file ID.</param>
        /// <param name="channelId">A unique ID of a Microsoft Teams channel. (optional)</param>
        /// <returns>ApiResponse of RESTTeamsFile</returns>
        ApiResponse<RESTTeamsFile> TeamsFileGetWithHttpInfo(Guid? restoreSessionId, Guid? teamId, Guid? fileId, string channelId = null);
        /// <summary>
        /// Get file list
        /// </summary>
        /// <remarks>
        /// Gets a list of all files in a Microsoft Teams team. Required minimum version: v5.1
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">A unique restore session ID.</param>
        /// <param name="teamId">A unique ID of a Microsoft Teams team.</param>
        /// <param name="channelId">A unique ID of a Microsoft Teams channel. (optional)</param>
        /// <param name="parentId">A unique ID of a folder. If you specify this parameter, the response will contain only files that belong to the folder. (optional)</param>
        /// <param name="foldersOnly">Determines whether to return only folders as a response. The default value is **false**. (optional)</param>
        /// <param name="offset">The number of files to skip. (optional)</param>
        /// <param name="limit">The maximum number of files to return. If you leave this parameter empty or set it to **0**, the response will contain all records. (optional)</param>
        /// <returns>PageOfRESTTeamsFile</returns>
        PageOfRESTTeamsFile TeamsFileGetPage(Guid? restoreSessionId, Guid? teamId, string channelId = null, string parentId = null, bool? foldersOnly = null, int? offset = null, int? limit = null);

        /// <summary>
        /// Get file list
        /// </summary>
        /// <remarks>
        /// Gets a list of all files in a Microsoft Teams team. Required minimum version: v5.1
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">A unique restore session ID.</param>
        /// <param name="teamId">A unique ID of a Microsoft Teams team.</param>
        /// <param name="channelId">A unique ID of a Microsoft Teams channel. (optional)</param>
        /// <param name="parentId">A unique ID of a folder. If you specify this parameter, the response will contain only files that belong to the folder. (optional)</param>
        /// <param name="foldersOnly">Determines whether to return only folders as a response. The default value is &#x60;false&#x60;. (optional)</param>
        /// <param name="offset">The number of files to skip. (optional)</param>
        /// <param name="limit">The maximum number of files to return. If you leave this parameter empty or set it to &#x60;0&#x60;, the response will contain all records. (optional)</param>
        /// <returns>ApiResponse of PageOfRESTTeamsFile</returns>
        ApiResponse<PageOfRESTTeamsFile> TeamsFileGetPageWithHttpInfo(Guid? restoreSessionId, Guid? teamId, string channelId = null, string parentId = null, bool? foldersOnly = null, int? offset = null, int? limit = null);
        /// <summary>
        /// Get versions
        /// </summary>
        /// <remarks>
        /// Gets a list of all versions of a Microsoft Teams file. Required minimum version: v5.1
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">A unique restore session ID.</param>
        /// <param name="teamId">A unique ID of a Microsoft Teams object.</param>
        /// <param name="fileId">The file ID.</param>
        /// <param name="offset">The number of versions to skip. (optional)</param>
        /// <param name="limit">The maximum number of versions to return. If you leave this parameter empty or set it to **0**, the response will contain all records. (optional)</param>
        /// <returns>PageOfRESTTeamsFile</returns>
        PageOfRESTTeamsFile TeamsFileGetVersions(Guid? restoreSessionId, Guid? teamId, Guid? fileId, int? offset = null, int? limit = null);

        /// <summary>
        /// Get versions
        /// </summary>
        /// <remarks>
        /// Gets a list of all versions of a Microsoft Teams file. Required minimum version: v5.1
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">A unique restore session ID.</param>
        /// <param name="teamId">A unique ID of a Microsoft Teams object.</param>
        /// <param name="fileId">The file ID.</param>
        /// <param name="offset">The number of versions to skip. (optional)</param>
        /// <param name="limit">The maximum number of versions to return. If you leave this parameter empty or set it to &#x60;0&#x60;, the response will contain all records. (optional)</param>
        /// <returns>ApiResponse of PageOfRESTTeamsFile</returns>
        ApiResponse<PageOfRESTTeamsFile> TeamsFileGetVersionsWithHttpInfo(Guid? restoreSessionId, Guid? teamId, Guid? fileId, int? offset = null, int? limit = null);
        /// <summary>
        /// Restore files and save as link (Operator mode)
        /// </summary>
        /// <remarks>
        /// Restores Microsoft Teams files and sends them to a cloud storage. Required minimum version: v5.1
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> </param>
        /// <param name="restoreSessionId">A unique restore session ID.</param>
        /// <param name="teamId">A unique ID of a Microsoft Teams object.</param>
        /// <returns>RESTTeamsOperatorRestoreSessionResponse</returns>
        RESTTeamsOperatorRestoreSessionResponse TeamsFileOperatorRestore(RESTOperatorRestoreFilesOptions body, Guid? restoreSessionId, Guid? teamId);

        /// <summary>
        /// Restore files and save as link (Operator mode)
        /// </summary>
        /// <remarks>
        /// Restores Microsoft Teams files and sends them to a cloud storage. Required minimum version: v5.1
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> </param>
        /// <param name="restoreSessionId">A unique restore session ID.</param>
        /// <param name="teamId">A unique ID of a Microsoft Teams object.</param>
        /// <returns>ApiResponse of RESTTeamsOperatorRestoreSessionResponse</returns>
        ApiResponse<RESTTeamsOperatorRestoreSessionResponse> TeamsFileOperatorRestoreWithHttpInfo(RESTOperatorRestoreFilesOptions body, Guid? restoreSessionId, Guid? teamId);
        /// <summary>
        /// Restore files (Operator mode)
        /// </summary>
        /// <remarks>
        /// Restores Microsoft Teams files to the original location. Required minimum version: v5.1
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> </param>
        /// <param name="restoreSessionId">A unique restore session ID.</param>
        /// <param name="teamId">A unique ID of a Microsoft Teams object.</param>
        /// <returns>RESTRestoreStatistics</returns>
        RESTRestoreStatistics TeamsFileRestore(RESTRestoreFilesOptions body, Guid? restoreSessionId, Guid? teamId);

        /// <summary>
        /// Restore files (Operator mode)
        /// </summary>
        /// <remarks>
        /// Restores Microsoft Teams files to the original location. Required minimum version: v5.1
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> </param>
        /// <param name="restoreSessionId">A unique restore session ID.</param>
        /// <param name="teamId">A unique ID of a Microsoft Teams object.</param>
        /// <returns>ApiResponse of RESTRestoreStatistics</returns>
        ApiResponse<RESTRestoreStatistics> TeamsFileRestoreWithHttpInfo(RESTRestoreFilesOptions body, Guid? restoreSessionId, Guid? teamId);
        /// <summary>
        /// Restore file (Operator mode)
        /// </summary>
        /// <remarks>
        /// Restores the selected Microsoft Teams file to the original location. Required minimum version: v5.1
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> </param>
        /// <param name="restoreSessionId">A unique restore session ID.</param>
        /// <param name="teamId">A unique ID of a Microsoft Teams object.</param>
        /// <param name="fileId">The file ID.</param>
        /// <returns>RESTRestoreStatistics</returns>
        RESTRestoreStatistics TeamsFileRestoreById(RESTRestoreFileOptions body, Guid? restoreSessionId, Guid? teamId, Guid? fileId);

        /// <summary>
        /// Restore file (Operator mode)
        /// </summary>
        /// <remarks>
        /// Restores the selected Microsoft Teams file to the original location. Required minimum version: v5.1
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> </param>
        /// <param name="restoreSessionId">A unique restore session ID.</param>
        /// <param name="teamId">A unique ID of a Microsoft Teams object.</param>
        /// <param name="fileId">The file ID.</param>
        /// <returns>ApiResponse of RESTRestoreStatistics</returns>
        ApiResponse<RESTRestoreStatistics> TeamsFileRestoreByIdWithHttpInfo(RESTRestoreFileOptions body, Guid? restoreSessionId, Guid? teamId, Guid? fileId);
        /// <summary>
        /// Save files
        /// </summary>
        /// <remarks>
        /// Saves Microsoft Teams files to a cloud storage. Required minimum version: v5.1
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> </param>
        /// <param name="restoreSessionId">A unique restore session ID.</param>
        /// <param name="teamId">A unique ID of a Microsoft Teams object.</param>
        /// <returns>object</returns>
        object TeamsFileSave(RESTFilesSaveOptions body, Guid? restoreSessionId, Guid? teamId);

        /// <summary>
        /// Save files
        /// </summary>
        /// <remarks>
        /// Saves Microsoft Teams files to a cloud storage. Required minimum version: v5.1
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> </param>
        /// <param name="restoreSessionId">A unique restore session ID.</param>
        /// <param name="teamId">A unique ID of a Microsoft Teams object.</param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<object> TeamsFileSaveWithHttpInfo(RESTFilesSaveOptions body, Guid? restoreSessionId, Guid? teamId);
        /// <summary>
        /// Save file
        /// </summary>
        /// <remarks>
        /// Saves the selected Microsoft Teams file to a cloud storage. Required minimum version: v5.1
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> </param>
        /// <param name="restoreSessionId">A unique restore session ID.</param>
        /// <param name="teamId">A unique ID of a Microsoft Teams object.</param>
        /// <param name="fileId">The file ID.</param>
        /// <returns>object</returns>
        object TeamsFileSaveById(RESTFileSaveOptions body, Guid? restoreSessionId, Guid? teamId, Guid? fileId);

        /// <summary>
        /// Save file
        /// </summary>
        /// <remarks>
        /// Saves the selected Microsoft Teams file to a cloud storage. Required minimum version: v5.1
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> </param>
        /// <param name="restoreSessionId">A unique restore session ID.</param>
        /// <param name="teamId">A unique ID of a Microsoft Teams object.</param>
        /// <param name="fileId">The file ID.</param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<object> TeamsFileSaveByIdWithHttpInfo(RESTFileSaveOptions body, Guid? restoreSessionId, Guid? teamId, Guid? fileId);
        /// <summary>
        /// Search file
        /// </summary>
        /// <remarks>
        /// Finds a Microsoft Teams file by the specified search criteria. Required minimum version: v5.1
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> </param>
        /// <param name="restoreSessionId">A unique restore session ID.</param>
        /// <param name="teamId">A unique ID of a Microsoft Teams team.</param>
        /// <param name="channelId">A unique ID of a Microsoft Teams channel. (optional)</param>
        /// <param name="parentId">A unique ID of a folder. If you specify this parameter, the response will contain only files that belong to the folder. (optional)</param>
        /// <param name="offset">The number of files to skip. (optional)</param>
        /// <param name="limit">The maximum number of files to return. If you leave this parameter empty or set it to **0**, the response will contain all records. (optional)</param>
        /// <returns>PageOfRESTTeamsFile</returns>
        PageOfRESTTeamsFile TeamsFileSearch(RESTSearchOptions body, Guid? restoreSessionId, Guid? teamId, string channelId = null, string parentId = null, int? offset = null, int? limit = null);

        /// <summary>
        /// Search file
        /// </summary>
        /// <remarks>
        /// Finds a Microsoft Teams file by the specified search criteria. Required minimum version: v5.1
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> </param>
        /// <param name="restoreSessionId">A unique restore session ID.</param>
        /// <param name="teamId">A unique ID of a Microsoft Teams team.</param>
        /// <param name="channelId">A unique ID of a Microsoft Teams channel. (optional)</param>
        /// <param name="parentId">A unique ID of a folder. If you specify this parameter, the response will contain only files that belong to the folder. (optional)</param>
        /// <param name="offset">The number of files to skip. (optional)</param>
        /// <param name="limit">The maximum number of files to return. If you leave this parameter empty or set it to &#x60;0&#x60;, the response will contain all records. (optional)</param>
        /// <returns>ApiResponse of PageOfRESTTeamsFile</returns>
        ApiResponse<PageOfRESTTeamsFile> TeamsFileSearchWithHttpInfo(RESTSearchOptions body, Guid? restoreSessionId, Guid? teamId, string channelId = null, string parentId = null, int? offset = null, int? limit = null);
        /// <summary>
        /// Send files as TAR
        /// </summary>
        /// <remarks>
        /// Sends Microsoft Teams files to a recipient as a TAR archive or ZIP archive. Required minimum version: v5.1
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> </param>
        /// <param name="restoreSessionId">A unique restore session ID.</param>
        /// <param name="teamId">A unique ID of a Microsoft Teams object.</param>
        /// <returns></returns>
        void TeamsFileSend(RESTFilesSendOptions body, Guid? restoreSessionId, Guid? teamId);

        /// <summary>
        /// Send files as TAR
        /// </summary>
        /// <remarks>
        /// Sends Microsoft Teams files to a recipient as a TAR archive or ZIP archive. Required minimum version: v5.1
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> </param>
        /// <param name="restoreSessionId">A unique restore session ID.</param>
        /// <param name="teamId">A unique ID of a Microsoft Teams object.</param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<object> TeamsFileSendWithHttpInfo(RESTFilesSendOptions body, Guid? restoreSessionId, Guid? teamId);
        /// <summary>
        /// Send file as a MSG
        /// </summary>
        /// <remarks>
        /// Sends the selected Microsoft Teams file to a recipient as an MSG file. Required minimum version: v5.1
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> </param>
        /// <param name="restoreSessionId">A unique restore session ID.</param>
        /// <param name="teamId">A unique ID of a Microsoft Teams object.</param>
        /// <param name="fileId">The file ID.</param>
        /// <returns></returns>
        void TeamsFileSendById(RESTSendAsMsgOptions body, Guid? restoreSessionId, Guid? teamId, Guid? fileId);

        /// <summary>
        /// Send file as a MSG
        /// </summary>
        /// <remarks>
        /// Sends the selected Microsoft Teams file to a recipient as an MSG file. Required minimum version: v5.1
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> </param>
        /// <param name="restoreSessionId">A unique restore session ID.</param>
        /// <param name="teamId">A unique ID of a Microsoft Teams object.</param>
        /// <param name="fileId">The file ID.</param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<object> TeamsFileSendByIdWithHttpInfo(RESTSendAsMsgOptions body, Guid? restoreSessionId, Guid? teamId, Guid? fileId);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <summary>
        /// Get file
        /// </summary>
        /// <remarks>
        /// Gets a Microsoft Teams file either from a backup or from Microsoft Teams. Required minimum version: v5.1
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">A unique restore session ID.</param>
        /// <param name="teamId">A unique ID of a Microsoft Teams object.</param>
        /// <param name="fileId">The file ID.</param>
        /// <param name="channelId">A unique ID of a Microsoft Teams channel. (optional)</param>
        /// <returns>Task of RESTTeamsFile</returns>
        System.Threading.Tasks.Task<RESTTeamsFile> TeamsFileGetAsync(Guid? restoreSessionId, Guid? teamId, Guid? fileId, string channelId = null);

        /// <summary>
        /// Get file
        /// </summary>
        /// <remarks>
        /// Gets a Microsoft Teams file either from a backup or from Microsoft Teams. Required minimum version: v5.1
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">A unique restore session ID.</param>
        /// <param name="teamId">A unique ID of a Microsoft Teams object.</param>
        /// <param name="fileId">The file ID.</param>
        /// <param name="channelId">A unique ID of a Microsoft Teams channel. (optional)</param>
        /// <returns>Task of ApiResponse (RESTTeamsFile)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTTeamsFile>> TeamsFileGetAsyncWithHttpInfo(Guid? restoreSessionId, Guid? teamId, Guid? fileId, string channelId = null);
        /// <summary>
        /// Get file list
        /// </summary>
        /// <remarks>
        /// Gets a list of all files in a Microsoft Teams team. Required minimum version: v5.1
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">A unique restore session ID.</param>
        /// <param name="teamId">A unique ID of a Microsoft Teams team.</param>
        /// <param name="channelId">A unique ID of a Microsoft Teams channel. (optional)</param>
        /// <param name="parentId">A unique ID of a folder. If you specify this parameter, the response will contain only files that belong to the folder. (optional)</param>
        /// <param name="foldersOnly">Determines whether to return only folders as a response. The default value is **false**. (optional)</param>
        /// <param name="offset">The number of files to skip. (optional)</param>
        /// <param name="limit">The maximum number of files to return. If you leave this parameter empty or set it to **0**, the response will contain all records. (optional)</param>
        /// <returns>Task of PageOfRESTTeamsFile</returns>
        System.Threading.Tasks.Task<PageOfRESTTeamsFile> TeamsFileGetPageAsync(Guid? restoreSessionId, Guid? teamId, string channelId = null, string parentId = null, bool? foldersOnly = null, int? offset = null, int? limit = null);

        /// <summary>
        /// Get file list
        /// </summary>
        /// <remarks>
        /// Gets a list of all files in a Microsoft Teams team. Required minimum version: v5.1
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">A unique restore session ID.</param>
        /// <param name="teamId">A unique ID of a Microsoft Teams team.</param>
        /// <param name="channelId">A unique ID of a Microsoft Teams channel. (optional)</param>
        /// <param name="parentId">A unique ID of a folder. If you specify this parameter, the response will contain only files that belong to the folder. (optional)</param>
        /// <param name="foldersOnly">Determines whether to return only folders as a response. The default value is &#x60;false&#x60;. (optional)</param>
        /// <param name="offset">The number of files to skip. (optional)</param>
        /// <param name="limit">The maximum number of files to return. If you leave this parameter empty or set it to &#x60;0&#x60;, the response will contain all records. (optional)</param>
        /// <returns>Task of ApiResponse (PageOfRESTTeamsFile)</returns>
        System.Threading.Tasks.Task<ApiResponse<PageOfRESTTeamsFile>> TeamsFileGetPageAsyncWithHttpInfo(Guid? restoreSessionId, Guid? teamId, string channelId = null, string parentId = null, bool? foldersOnly = null, int? offset = null, int? limit = null);
        /// <summary>
        /// Get versions
        /// </summary>
        /// <remarks>
        /// Gets a list of all versions of a Microsoft Teams file. Required minimum version: v5.1
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">A unique restore session ID.</param>
        /// <param name="teamId">A unique ID of a Microsoft Teams object.</param>
        /// <param name="fileId">The file ID.</param>
        /// <param name="offset">The number of versions to skip. (optional)</param>
        /// <param name="limit">The maximum number of versions to return. If you leave this parameter empty or set it to **0**, the response will contain all records. (optional)</param>
        /// <returns>Task of PageOfRESTTeamsFile</returns>
        System.Threading.Tasks.Task<PageOfRESTTeamsFile> TeamsFileGetVersionsAsync(Guid? restoreSessionId, Guid? teamId, Guid? fileId, int? offset = null, int? limit = null);

        /// <summary>
        /// Get versions
        /// </summary>
        /// <remarks>
        /// Gets a list of all versions of a Microsoft Teams file. Required minimum version: v5.1
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">A unique restore session ID.</param>
        /// <param name="teamId">A unique ID of a Microsoft Teams object.</param>
        /// <param name="fileId">The file ID.</param>
        /// <param name="offset">The number of versions to skip. (optional)</param>
        /// <param name="limit">The maximum number of versions to return. If you leave this parameter empty or set it to &#x60;0&#x60;, the response will contain all records. (optional)</param>
        /// <returns>Task of ApiResponse (PageOfRESTTeamsFile)</returns>
        System.Threading.Tasks.Task<ApiResponse<PageOfRESTTeamsFile>> TeamsFileGetVersionsAsyncWithHttpInfo(Guid? restoreSessionId, Guid? teamId, Guid? fileId, int? offset = null, int? limit = null);
        /// <summary>
        /// Restore files and save as link (Operator mode)
        /// </summary>
        /// <remarks>
        /// Restores Microsoft Teams files and sends them to a cloud storage. Required minimum version: v5.1
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> </param>
        /// <param name="restoreSessionId">A unique restore session ID.</param>
        /// <param name="teamId">A unique ID of a Microsoft Teams object.</param>
        /// <returns>Task of RESTTeamsOperatorRestoreSessionResponse</returns>
        System.Threading.Tasks.Task<RESTTeamsOperatorRestoreSessionResponse> TeamsFileOperatorRestoreAsync(RESTOperatorRestoreFilesOptions body, Guid? restoreSessionId, Guid? teamId);

        /// <summary>
        /// Restore files and save as link (Operator mode)
        /// </summary>
        /// <remarks>
        /// Restores Microsoft Teams files and sends them to a cloud storage. Required minimum version: v5.1
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> </param>
        /// <param name="restoreSessionId">A unique restore session ID.</param>
        /// <param name="teamId">A unique ID of a Microsoft Teams object.</param>
        /// <returns>Task of ApiResponse (RESTTeamsOperatorRestoreSessionResponse)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTTeamsOperatorRestoreSessionResponse>> TeamsFileOperatorRestoreAsyncWithHttpInfo(RESTOperatorRestoreFilesOptions body, Guid? restoreSessionId, Guid? teamId);
        /// <summary>
        /// Restore files (Operator mode)
        /// </summary>
        /// <remarks>
        /// Restores Microsoft Teams files to the original location. Required minimum version: v5.1
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> </param>
        /// <param name="restoreSessionId">A unique restore session ID.</param>
        /// <param name="teamId">A unique ID of a Microsoft Teams object.</param>
        /// <returns>Task of RESTRestoreStatistics</returns>
        System.Threading.Tasks.Task<RESTRestoreStatistics> TeamsFileRestoreAsync(RESTRestoreFilesOptions body, Guid? restoreSessionId, Guid? teamId);

        /// <summary>
        /// Restore files (Operator mode)
        /// </summary>
        /// <remarks>
        /// Restores Microsoft Teams files to the original location. Required minimum version: v5.1
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> </param>
        /// <param name="restoreSessionId">A unique restore session ID.</param>
        /// <param name="teamId">A unique ID of a Microsoft Teams object.</param>
        /// <returns>Task of ApiResponse (RESTRestoreStatistics)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTRestoreStatistics>> TeamsFileRestoreAsyncWithHttpInfo(RESTRestoreFilesOptions body, Guid? restoreSessionId, Guid? teamId);
        /// <summary>
        /// Restore file (Operator mode)
        /// </summary>
        /// <remarks>
        /// Restores the selected Microsoft Teams file to the original location. Required minimum version: v5.1
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> </param>
        /// <param name="restoreSessionId">A unique restore session ID.</param>
        /// <param name="teamId">A unique ID of a Microsoft Teams object.</param>
        /// <param name="fileId">The file ID.</param>
        /// <returns>Task of RESTRestoreStatistics</returns>
        System.Threading.Tasks.Task<RESTRestoreStatistics> TeamsFileRestoreByIdAsync(RESTRestoreFileOptions body, Guid? restoreSessionId, Guid? teamId, Guid? fileId);

        /// <summary>
        /// Restore file (Operator mode)
        /// </summary>
        /// <remarks>
        /// Restores the selected Microsoft Teams file to the original location. Required minimum version: v5.1
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> </param>
        /// <param name="restoreSessionId">A unique restore session ID.</param>
        /// <param name="teamId">A unique ID of a Microsoft Teams object.</param>
        /// <param name="fileId">The file ID.</param>
        /// <returns>Task of ApiResponse (RESTRestoreStatistics)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTRestoreStatistics>> TeamsFileRestoreByIdAsyncWithHttpInfo(RESTRestoreFileOptions body, Guid? restoreSessionId, Guid? teamId, Guid? fileId);
        /// <summary>
        /// Save files
        /// </summary>
        /// <remarks>
        /// Saves Microsoft Teams files to a cloud storage. Required minimum version: v5.1
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> </param>
        /// <param name="restoreSessionId">A unique restore session ID.</param>
        /// <param name="teamId">A unique ID of a Microsoft Teams object.</param>
        /// <returns>Task of object</returns>
        System.Threading.Tasks.Task<object> TeamsFileSaveAsync(RESTFilesSaveOptions body, Guid? restoreSessionId, Guid? teamId);

        /// <summary>
        /// Save files
        /// </summary>
        /// <remarks>
        /// Saves Microsoft Teams files to a cloud storage. Required minimum version: v5.1
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> </param>
        /// <param name="restoreSessionId">A unique restore session ID.</param>
        /// <param name="teamId">A unique ID of a Microsoft Teams object.</param>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<object>> TeamsFileSaveAsyncWithHttpInfo(RESTFilesSaveOptions body, Guid? restoreSessionId, Guid? teamId);
        /// <summary>
        /// Save file
        /// </summary>
        /// <remarks>
        /// Saves the selected Microsoft Teams file to a cloud storage. Required minimum version: v5.1
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> </param>
        /// <param name="restoreSessionId">A unique restore session ID.</param>
        /// <param name="teamId">A unique ID of a Microsoft Teams object.</param>
        /// <param name="fileId">The file ID.</param>
        /// <returns>Task of object</returns>
        System.Threading.Tasks.Task<object> TeamsFileSaveByIdAsync(RESTFileSaveOptions body, Guid? restoreSessionId, Guid? teamId, Guid? fileId);

        /// <summary>
        /// Save file
        /// </summary>
        /// <remarks>
        /// Saves the selected Microsoft Teams file to a cloud storage. Required minimum version: v5.1
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> </param>
        /// <param name="restoreSessionId">A unique restore session ID.</param>
        /// <param name="teamId">A unique ID of a Microsoft Teams object.</param>
        /// <param name="fileId">The file ID.</param>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<object>> TeamsFileSaveByIdAsyncWithHttpInfo(RESTFileSaveOptions body, Guid? restoreSessionId, Guid? teamId, Guid? fileId);
        /// <summary>
        /// Search file
        /// </summary>
        /// <remarks>
        /// Finds a Microsoft Teams file by the specified search criteria. Required minimum version: v5.1
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> </param>
        /// <param name="restoreSessionId">A unique restore session ID.</param>
        /// <param name="teamId">A unique ID of a Microsoft Teams team.</param>
        /// <param name="channelId">A unique ID of a Microsoft Teams channel. (optional)</param>
        /// <param name="parentId">A unique ID of a folder. If you specify this parameter, the response will contain only files that belong to the folder. (optional)</param>
        /// <param name="offset">The number of files to skip. (optional)</param>
        /// <param name="limit">The maximum number of files to return. If you leave this parameter empty or set it to **0**, the response will contain all records. (optional)</param>
        /// <returns>Task of PageOfRESTTeamsFile</returns>
        System.Threading.Tasks.Task<PageOfRESTTeamsFile> TeamsFileSearchAsync(RESTSearchOptions body, Guid? restoreSessionId, Guid? teamId, string channelId = null, string parentId = null, int? offset = null, int? limit = null);

        /// <summary>
        /// Search file
        /// </summary>
        /// <remarks>
        /// Finds a Microsoft Teams file by the specified search criteria. Required minimum version: v5.1
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> </param>
        /// <param name="restoreSessionId">A unique restore session ID.</param>
        /// <param name="teamId">A unique ID of a Microsoft Teams team.</param>
        /// <param name="channelId">A unique ID of a Microsoft Teams channel. (optional)</param>
        /// <param name="parentId">A unique ID of a folder. If you specify this parameter, the response will contain only files that belong to the folder. (optional)</param>
        /// <param name="offset">The number of files to skip. (optional)</param>
        /// <param name="limit">The maximum number of files to return. If you leave this parameter empty or set it to &#x60;0&#x60;, the response will contain all records. (optional)</param>
        /// <returns>Task of ApiResponse (PageOfRESTTeamsFile)</returns>
        System.Threading.Tasks.Task<ApiResponse<PageOfRESTTeamsFile>> TeamsFileSearchAsyncWithHttpInfo(RESTSearchOptions body, Guid? restoreSessionId, Guid? teamId, string channelId = null, string parentId = null, int? offset = null, int? limit = null);
        /// <summary>
        /// Send files as TAR
        /// </summary>
        /// <remarks>
        /// Sends Microsoft Teams files to a recipient as a TAR archive or ZIP archive. Required minimum version: v5.1
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> </param>
        /// <param name="restoreSessionId">A unique restore session ID.</param>
        /// <param name="teamId">A unique ID of a Microsoft Teams object.</param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task TeamsFileSendAsync(RESTFilesSendOptions body, Guid? restoreSessionId, Guid? teamId);

        /// <summary>
        /// Send files as TAR
        /// </summary>
        /// <remarks>
        /// Sends Microsoft Teams files to a recipient as a TAR archive or ZIP archive. Required minimum version: v5.1
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> </param>
        /// <param name="restoreSessionId">A unique restore session ID.</param>
        /// <param name="teamId">A unique ID of a Microsoft Teams object.</param>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<object>> TeamsFileSendAsyncWithHttpInfo(RESTFilesSendOptions body, Guid? restoreSessionId, Guid? teamId);
        /// <summary>
        /// Send file as a MSG
        /// </summary>
        /// <remarks>
        /// Sends the selected Microsoft Teams file to a recipient as an MSG file. Required minimum version: v5.1
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> </param>
        /// <param name="restoreSessionId">A unique restore session ID.</param>
        /// <param name="teamId">A unique ID of a Microsoft Teams object.</param>
        /// <param name="fileId">The file ID.</param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task TeamsFileSendByIdAsync(RESTSendAsMsgOptions body, Guid? restoreSessionId, Guid? teamId, Guid? fileId);

        /// <summary>
        /// Send file as a MSG
        /// </summary>
        /// <remarks>
        /// Sends the selected Microsoft Teams file to a recipient as an MSG file. Required minimum version: v5.1
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> </param>
        /// <param name="restoreSessionId">A unique restore session ID.</param>
        /// <param name="teamId">A unique ID of a Microsoft Teams object.</param>
        /// <param name="fileId">The file ID.</param>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<object>> TeamsFileSendByIdAsyncWithHttpInfo(RESTSendAsMsgOptions body, Guid? restoreSessionId, Guid? teamId, Guid? fileId);
        #endregion Asynchronous Operations
    }
}
