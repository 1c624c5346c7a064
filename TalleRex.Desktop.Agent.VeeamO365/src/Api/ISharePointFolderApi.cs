using System;
using RestSharp;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface ISharePointFolderApi : IApiAccessor
    {
        #region Synchronous Operations
        /// <summary>
        /// Returns a collection of SharePoint folders from the specified site.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="offset">Number of records to skip in the response. (optional)</param>
        /// <param name="limit">Maximum number of records in the response. (optional)</param>
        /// <param name="parentId">Unique identifier of the root folder. (optional)</param>
        /// <returns>PageOfRESTSharePointFolder</returns>
        PageOfRESTSharePointFolder SharePointFolderGet(Guid? restoreSessionId, string siteId, int? offset = null, int? limit = null, string parentId = null);

        /// <summary>
        /// Returns a collection of SharePoint folders from the specified site.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="offset">Number of records to skip in the response. (optional)</param>
        /// <param name="limit">Maximum number of records in the response. (optional)</param>
        /// <param name="parentId">Unique identifier of the root folder. (optional)</param>
        /// <returns>ApiResponse of PageOfRESTSharePointFolder</returns>
        ApiResponse<PageOfRESTSharePointFolder> SharePointFolderGetWithHttpInfo(Guid? restoreSessionId, string siteId, int? offset = null, int? limit = null, string parentId = null);
        /// <summary>
        /// Returns a SharePoint site folder by the specified unique identifier.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="folderId">Unique identifier of the folder that you want to obtain.</param>
        /// <returns>RESTSharePointFolder</returns>
        RESTSharePointFolder SharePointFolderGetById(Guid? restoreSessionId, string siteId, string folderId);

        /// <summary>
        /// Returns a SharePoint site folder by the specified unique identifier.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="folderId">Unique identifier of the folder that you want to obtain.</param>
        /// <returns>ApiResponse of RESTSharePointFolder</returns>
        ApiResponse<RESTSharePointFolder> SharePointFolderGetByIdWithHttpInfo(Guid? restoreSessionId, string siteId, string folderId);
        /// <summary>
        /// Returns a SharePoint site folder by the specified unique identifier by a specific version.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="folderId">Unique identifier of the folder that you want to obtain.</param>
        /// <param name="versionId">Required</param>
        /// <returns>RESTSharePointFolder</returns>
        RESTSharePointFolder SharePointFolderGetByIdByVersionId(Guid? restoreSessionId, string siteId, string folderId, int? versionId);

        /// <summary>
        /// Returns a SharePoint site folder by the specified unique identifier by a specific version.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="folderId">Unique identifier of the folder that you want to obtain.</param>
        /// <param name="versionId">Required</param>
        /// <returns>ApiResponse of RESTSharePointFolder</returns>
        ApiResponse<RESTSharePointFolder> SharePointFolderGetByIdByVersionIdWithHttpInfo(Guid? restoreSessionId, string siteId, string folderId, int? versionId);
        /// <summary>
        /// Returns all existing versions of a SharePoint site folder by the specified unique identifier.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="folderId">Unique identifier of the folder whose versions you want to obtain.</param>
        /// <param name="offset">Number of records to skip in the response. (optional)</param>
        /// <param name="limit">Maximum number of records in the response. (optional)</param>
        /// <returns>PageOfRESTSharePointFolder</returns>
        PageOfRESTSharePointFolder SharePointFolderGetVersions(Guid? restoreSessionId, string siteId, string folderId, int? offset = null, int? limit = null);

        /// <summary>
        /// Returns all existing versions of a SharePoint site folder by the specified unique identifier.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="folderId">Unique identifier of the folder whose versions you want to obtain.</param>
        /// <param name="offset">Number of records to skip in the response. (optional)</param>
        /// <param name="limit">Maximum number of records in the response. (optional)</param>
        /// <returns>ApiResponse of PageOfRESTSharePointFolder</returns>
        ApiResponse<PageOfRESTSharePointFolder> SharePointFolderGetVersionsWithHttpInfo(Guid? restoreSessionId, string siteId, string folderId, int? offset = null, int? limit = null);
        /// <summary>
        /// Restores an existing  SharePoint site folder by the specified unique identifier and returns statistics for the restore process.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Restore options that you want to use.</param>
        /// <param name="folderId">Unique identifier of the folder that you want to obtain.</param>
        /// <returns>RESTItemRestoreStatistics</returns>
        RESTItemRestoreStatistics SharePointFolderRestoreFolderAction(RESTRestoreItemConfig body, Guid? restoreSessionId, string siteId, string folderId);

        /// <summary>
        /// Restores an existing  SharePoint site folder by the specified unique identifier and returns statistics for the restore process.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Restore options that you want to use.</param>
        /// <param name="folderId">Unique identifier of the folder that you want to obtain.</param>
        /// <returns>ApiResponse of RESTItemRestoreStatistics</returns>
        ApiResponse<RESTItemRestoreStatistics> SharePointFolderRestoreFolderActionWithHttpInfo(RESTRestoreItemConfig body, Guid? restoreSessionId, string siteId, string folderId);
        /// <summary>
        /// Restores an existing  SharePoint site folder by the specified unique identifier for a particular version and returns statistics for the restore process.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Restore options that you want to use.</param>
        /// <param name="folderId">Unique identifier of the folder that you want to obtain.</param>
        /// <param name="versionId">Required</param>
        /// <returns>RESTItemRestoreStatistics</returns>
        RESTItemRestoreStatistics SharePointFolderRestoreFolderActionByVersionId(RESTRestoreItemConfig body, Guid? restoreSessionId, string siteId, string folderId, int? versionId);

        /// <summary>
        /// Restores an existing  SharePoint site folder by the specified unique identifier for a particular version and returns statistics for the restore process.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Restore options that you want to use.</param>
        /// <param name="folderId">Unique identifier of the folder that you want to obtain.</param>
        /// <param name="versionId">Required</param>
        /// <returns>ApiResponse of RESTItemRestoreStatistics</returns>
        ApiResponse<RESTItemRestoreStatistics> SharePointFolderRestoreFolderActionByVersionIdWithHttpInfo(RESTRestoreItemConfig body, Guid? restoreSessionId, string siteId, string folderId, int? versionId);
        /// <summary>
        /// Restores an existing  SharePoint site folder by the specified unique identifier for a particular version to a specified location and returns statistics for the restore process.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Restore options that you want to use.</param>
        /// <param name="folderId">Unique identifier of the folder that you want to obtain.</param>
        /// <param name="versionId">Required</param>
        /// <returns>RESTItemRestoreStatistics</returns>
        RESTItemRestoreStatistics SharePointFolderRestoreFolderActionByVersionIdTo(RESTRestoreToItemConfig body, Guid? restoreSessionId, string siteId, string folderId, int? versionId);

        /// <summary>
        /// Restores an existing  SharePoint site folder by the specified unique identifier for a particular version to a specified location and returns statistics for the restore process.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Restore options that you want to use.</param>
        /// <param name="folderId">Unique identifier of the folder that you want to obtain.</param>
        /// <param name="versionId">Required</param>
        /// <returns>ApiResponse of RESTItemRestoreStatistics</returns>
        ApiResponse<RESTItemRestoreStatistics> SharePointFolderRestoreFolderActionByVersionIdToWithHttpInfo(RESTRestoreToItemConfig body, Guid? restoreSessionId, string siteId, string folderId, int? versionId);
        /// <summary>
        /// Restores an existing  SharePoint site folder by the specified unique identifier to a specified location and returns statistics for the restore process.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Restore options that you want to use.</param>
        /// <param name="folderId">Unique identifier of the folder that you want to obtain.</param>
        /// <returns>RESTItemRestoreStatistics</returns>
        RESTItemRestoreStatistics SharePointFolderRestoreFolderActionTo(RESTRestoreToItemConfig body, Guid? restoreSessionId, string siteId, string folderId);

        /// <summary>
        /// Restores an existing  SharePoint site folder by the specified unique identifier to a specified location and returns statistics for the restore process.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Restore options that you want to use.</param>
        /// <param name="folderId">Unique identifier of the folder that you want to obtain.</param>
        /// <returns>ApiResponse of RESTItemRestoreStatistics</returns>
        ApiResponse<RESTItemRestoreStatistics> SharePointFolderRestoreFolderActionToWithHttpInfo(RESTRestoreToItemConfig body, Guid? restoreSessionId, string siteId, string folderId);
        /// <summary>
        /// Restores existing SharePoint site folders and returns statistics for the restore process.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Restore options that you want to use.</param>
        /// <returns>RESTItemRestoreStatistics</returns>
        RESTItemRestoreStatistics SharePointFolderRestoreFoldersAction(RESTRestoreFoldersConfig body, Guid? restoreSessionId, string siteId);

        /// <summary>
        /// Restores existing SharePoint site folders and returns statistics for the restore process.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Restore options that you want to use.</param>
        /// <returns>ApiResponse of RESTItemRestoreStatistics</returns>
        ApiResponse<RESTItemRestoreStatistics> SharePointFolderRestoreFoldersActionWithHttpInfo(RESTRestoreFoldersConfig body, Guid? restoreSessionId, string siteId);
        /// <summary>
        /// Restores existing SharePoint site folders to a specified location and returns statistics for the restore process.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Restore options that you want to use.</param>
        /// <returns>RESTItemRestoreStatistics</returns>
        RESTItemRestoreStatistics SharePointFolderRestoreFoldersActionTo(RESTRestoreToFoldersConfig body, Guid? restoreSessionId, string siteId);

        /// <summary>
        /// Restores existing SharePoint site folders to a specified location and returns statistics for the restore process.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Restore options that you want to use.</param>
        /// <returns>ApiResponse of RESTItemRestoreStatistics</returns>
        ApiResponse<RESTItemRestoreStatistics> SharePointFolderRestoreFoldersActionToWithHttpInfo(RESTRestoreToFoldersConfig body, Guid? restoreSessionId, string siteId);
        /// <summary>
        /// Saves an existing SharePoint site folder by the specified unique identifier to a local folder.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="folderId">Unique identifier of the folder that you want to obtain.</param>
        /// <returns>Object</returns>
        Object SharePointFolderSaveFolderAction(Guid? restoreSessionId, string siteId, string folderId);

        /// <summary>
        /// Saves an existing SharePoint site folder by the specified unique identifier to a local folder.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="folderId">Unique identifier of the folder that you want to obtain.</param>
        /// <returns>ApiResponse of Object</returns>
        ApiResponse<Object> SharePointFolderSaveFolderActionWithHttpInfo(Guid? restoreSessionId, string siteId, string folderId);
        /// <summary>
        /// Saves an existing SharePoint site folder by the specified unique identifier to a local folder.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="folderId">Unique identifier of the folder that you want to obtain.</param>
        /// <param name="versionId">Required</param>
        /// <returns>Object</returns>
        Object SharePointFolderSaveFolderActionByVersionId(Guid? restoreSessionId, string siteId, string folderId, int? versionId);

        /// <summary>
        /// Saves an existing SharePoint site folder by the specified unique identifier to a local folder.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="folderId">Unique identifier of the folder that you want to obtain.</param>
        /// <param name="versionId">Required</param>
        /// <returns>ApiResponse of Object</returns>
        ApiResponse<Object> SharePointFolderSaveFolderActionByVersionIdWithHttpInfo(Guid? restoreSessionId, string siteId, string folderId, int? versionId);
        /// <summary>
        /// Saves existing SharePoint site folders to a local folder.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Options for saving versions that you want to use.</param>
        /// <returns>Object</returns>
        Object SharePointFolderSaveFoldersAction(RESTSaveSharePointFoldersOptions body, Guid? restoreSessionId, string siteId);

        /// <summary>
        /// Saves existing SharePoint site folders to a local folder.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Options for saving versions that you want to use.</param>
        /// <returns>ApiResponse of Object</returns>
        ApiResponse<Object> SharePointFolderSaveFoldersActionWithHttpInfo(RESTSaveSharePointFoldersOptions body, Guid? restoreSessionId, string siteId);
        /// <summary>
        /// Returns SharePoint site items that match the specified search options.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Search options for filtering results.</param>
        /// <param name="folderId">Unique identifier of the folder whose subfolders and files you want to return.</param>
        /// <param name="offset">Number of records to skip in the response. (optional)</param>
        /// <param name="limit">Maximum number of records in the response. (optional)</param>
        /// <param name="setId">Unique identifier of the restore point whose contents you want to return. (optional)</param>
        /// <param name="itemType">Container name of the items that you want to return. (optional)</param>
        /// <returns>PageOfRESTItemComposed</returns>
        PageOfRESTItemComposed SharePointFolderSearchFolderByOptions(RESTVESPSearchOptions body, Guid? restoreSessionId, string siteId, string folderId, int? offset = null, int? limit = null, Guid? setId = null, string itemType = null);

        /// <summary>
        /// Returns SharePoint site items that match the specified search options.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Search options for filtering results.</param>
        /// <param name="folderId">Unique identifier of the folder whose subfolders and files you want to return.</param>
        /// <param name="offset">Number of records to skip in the response. (optional)</param>
        /// <param name="limit">Maximum number of records in the response. (optional)</param>
        /// <param name="setId">Unique identifier of the restore point whose contents you want to return. (optional)</param>
        /// <param name="itemType">Container name of the items that you want to return. (optional)</param>
        /// <returns>ApiResponse of PageOfRESTItemComposed</returns>
        ApiResponse<PageOfRESTItemComposed> SharePointFolderSearchFolderByOptionsWithHttpInfo(RESTVESPSearchOptions body, Guid? restoreSessionId, string siteId, string folderId, int? offset = null, int? limit = null, Guid? setId = null, string itemType = null);
        /// <summary>
        /// Sends an existing SharePoint site folder by the specified unique identifier as a mail to the specified mailbox.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Options for sending as email message.</param>
        /// <param name="folderId">Unique identifier of the folder that you want to obtain.</param>
        void SharePointFolderSendFolderAction(RESTSendAsMsgOptionsV6 body, Guid? restoreSessionId, string siteId, string folderId);

        /// <summary>
        /// Sends an existing SharePoint site folder by the specified unique identifier as a mail to the specified mailbox.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Options for sending as email message.</param>
        /// <param name="folderId">Unique identifier of the folder that you want to obtain.</param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<Object> SharePointFolderSendFolderActionWithHttpInfo(RESTSendAsMsgOptionsV6 body, Guid? restoreSessionId, string siteId, string folderId);
        /// <summary>
        /// Sends an existing SharePoint site folder by the specified unique identifier for a particular version as a mail to the specified mailbox.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Options for sending as email message.</param>
        /// <param name="folderId">Unique identifier of the folder that you want to obtain.</param>
        /// <param name="versionId">Required</param>
        void SharePointFolderSendFolderActionByVersionId(RESTSendAsMsgOptionsV6 body, Guid? restoreSessionId, string siteId, string folderId, int? versionId);

        /// <summary>
        /// Sends an existing SharePoint site folder by the specified unique identifier for a particular version as a mail to the specified mailbox.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Options for sending as email message.</param>
        /// <param name="folderId">Unique identifier of the folder that you want to obtain.</param>
        /// <param name="versionId">Required</param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<Object> SharePointFolderSendFolderActionByVersionIdWithHttpInfo(RESTSendAsMsgOptionsV6 body, Guid? restoreSessionId, string siteId, string folderId, int? versionId);
        /// <summary>
        /// Sends existing SharePoint site folders as mail to the specified mailbox.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Options for sending as email message.</param>
        void SharePointFolderSendFoldersAction(RESTSharePointSendFoldersAsMsgOptions body, Guid? restoreSessionId, string siteId);

        /// <summary>
        /// Sends existing SharePoint site folders as mail to the specified mailbox.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Options for sending as email message.</param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<Object> SharePointFolderSendFoldersActionWithHttpInfo(RESTSharePointSendFoldersAsMsgOptions body, Guid? restoreSessionId, string siteId);
        #endregion Synchronous Operations

        #region Asynchronous Operations
        /// <summary>
        /// Returns a collection of SharePoint folders from the specified site.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="offset">Number of records to skip in the response. (optional)</param>
        /// <param name="limit">Maximum number of records in the response. (optional)</param>
        /// <param name="parentId">Unique identifier of the root folder. (optional)</param>
        /// <returns>Task of PageOfRESTSharePointFolder</returns>
        System.Threading.Tasks.Task<PageOfRESTSharePointFolder> SharePointFolderGetAsync(Guid? restoreSessionId, string siteId, int? offset = null, int? limit = null, string parentId = null);

        /// <summary>
        /// Returns a collection of SharePoint folders from the specified site.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="offset">Number of records to skip in the response. (optional)</param>
        /// <param name="limit">Maximum number of records in the response. (optional)</param>
        /// <param name="parentId">Unique identifier of the root folder. (optional)</param>
        /// <returns>Task of ApiResponse (PageOfRESTSharePointFolder)</returns>
        System.Threading.Tasks.Task<ApiResponse<PageOfRESTSharePointFolder>> SharePointFolderGetAsyncWithHttpInfo(Guid? restoreSessionId, string siteId, int? offset = null, int? limit = null, string parentId = null);
        /// <summary>
        /// Returns a SharePoint site folder by the specified unique identifier.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="folderId">Unique identifier of the folder that you want to obtain.</param>
        /// <returns>Task of RESTSharePointFolder</returns>
        System.Threading.Tasks.Task<RESTSharePointFolder> SharePointFolderGetByIdAsync(Guid? restoreSessionId, string siteId, string folderId);

        /// <summary>
        /// Returns a SharePoint site folder by the specified unique identifier.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="folderId">Unique identifier of the folder that you want to obtain.</param>
        /// <returns>Task of ApiResponse (RESTSharePointFolder)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTSharePointFolder>> SharePointFolderGetByIdAsyncWithHttpInfo(Guid? restoreSessionId, string siteId, string folderId);
        /// <summary>
        /// Returns a SharePoint site folder by the specified unique identifier by a specific version.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="folderId">Unique identifier of the folder that you want to obtain.</param>
        /// <param name="versionId">Required</param>
        /// <returns>Task of RESTSharePointFolder</returns>
        System.Threading.Tasks.Task<RESTSharePointFolder> SharePointFolderGetByIdByVersionIdAsync(Guid? restoreSessionId, string siteId, string folderId, int? versionId);

        /// <summary>
        /// Returns a SharePoint site folder by the specified unique identifier by a specific version.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="folderId">Unique identifier of the folder that you want to obtain.</param>
        /// <param name="versionId">Required</param>
        /// <returns>Task of ApiResponse (RESTSharePointFolder)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTSharePointFolder>> SharePointFolderGetByIdByVersionIdAsyncWithHttpInfo(Guid? restoreSessionId, string siteId, string folderId, int? versionId);
        /// <summary>
        /// Returns all existing versions of a SharePoint site folder by the specified unique identifier.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="folderId">Unique identifier of the folder whose versions you want to obtain.</param>
        /// <param name="offset">Number of records to skip in the response. (optional)</param>
        /// <param name="limit">Maximum number of records in the response. (optional)</param>
        /// <returns>Task of PageOfRESTSharePointFolder</returns>
        System.Threading.Tasks.Task<PageOfRESTSharePointFolder> SharePointFolderGetVersionsAsync(Guid? restoreSessionId, string siteId, string folderId, int? offset = null, int? limit = null);

        /// <summary>
        /// Returns all existing versions of a SharePoint site folder by the specified unique identifier.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="folderId">Unique identifier of the folder whose versions you want to obtain.</param>
        /// <param name="offset">Number of records to skip in the response. (optional)</param>
        /// <param name="limit">Maximum number of records in the response. (optional)</param>
        /// <returns>Task of ApiResponse (PageOfRESTSharePointFolder)</returns>
        System.Threading.Tasks.Task<ApiResponse<PageOfRESTSharePointFolder>> SharePointFolderGetVersionsAsyncWithHttpInfo(Guid? restoreSessionId, string siteId, string folderId, int? offset = null, int? limit = null);
        /// <summary>
        /// Restores an existing  SharePoint site folder by the specified unique identifier and returns statistics for the restore process.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Restore options that you want to use.</param>
        /// <param name="folderId">Unique identifier of the folder that you want to obtain.</param>
        /// <returns>Task of RESTItemRestoreStatistics</returns>
        System.Threading.Tasks.Task<RESTItemRestoreStatistics> SharePointFolderRestoreFolderActionAsync(RESTRestoreItemConfig body, Guid? restoreSessionId, string siteId, string folderId);

        /// <summary>
        /// Restores an existing  SharePoint site folder by the specified unique identifier and returns statistics for the restore process.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Restore options that you want to use.</param>
        /// <param name="folderId">Unique identifier of the folder that you want to obtain.</param>
        /// <returns>Task of ApiResponse (RESTItemRestoreStatistics)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTItemRestoreStatistics>> SharePointFolderRestoreFolderActionAsyncWithHttpInfo(RESTRestoreItemConfig body, Guid? restoreSessionId, string siteId, string folderId);
        /// <summary>
        /// Restores an existing  SharePoint site folder by the specified unique identifier for a particular version and returns statistics for the restore process.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Restore options that you want to use.</param>
        /// <param name="folderId">Unique identifier of the folder that you want to obtain.</param>
        /// <param name="versionId">Required</param>
        /// <returns>Task of RESTItemRestoreStatistics</returns>
        System.Threading.Tasks.Task<RESTItemRestoreStatistics> SharePointFolderRestoreFolderActionByVersionIdAsync(RESTRestoreItemConfig body, Guid? restoreSessionId, string siteId, string folderId, int? versionId);

        /// <summary>
        /// Restores an existing  SharePoint site folder by the specified unique identifier for a particular version and returns statistics for the restore process.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Restore options that you want to use.</param>
        /// <param name="folderId">Unique identifier of the folder that you want to obtain.</param>
        /// <param name="versionId">Required</param>
        /// <returns>Task of ApiResponse (RESTItemRestoreStatistics)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTItemRestoreStatistics>> SharePointFolderRestoreFolderActionByVersionIdAsyncWithHttpInfo(RESTRestoreItemConfig body, Guid? restoreSessionId, string siteId, string folderId, int? versionId);
        /// <summary>
        /// Restores an existing  SharePoint site folder by the specified unique identifier for a particular version to a specified location and returns statistics for the restore process.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Restore options that you want to use.</param>
        /// <param name="folderId">Unique identifier of the folder that you want to obtain.</param>
        /// <param name="versionId">Required</param>
        /// <returns>Task of RESTItemRestoreStatistics</returns>
        System.Threading.Tasks.Task<RESTItemRestoreStatistics> SharePointFolderRestoreFolderActionByVersionIdToAsync(RESTRestoreToItemConfig body, Guid? restoreSessionId, string siteId, string folderId, int? versionId);

        /// <summary>
        /// Restores an existing  SharePoint site folder by the specified unique identifier for a particular version to a specified location and returns statistics for the restore process.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Restore options that you want to use.</param>
        /// <param name="folderId">Unique identifier of the folder that you want to obtain.</param>
        /// <param name="versionId">Required</param>
        /// <returns>Task of ApiResponse (RESTItemRestoreStatistics)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTItemRestoreStatistics>> SharePointFolderRestoreFolderActionByVersionIdToAsyncWithHttpInfo(RESTRestoreToItemConfig body, Guid? restoreSessionId, string siteId, string folderId, int? versionId);
        /// <summary>
        /// Restores an existing  SharePoint site folder by the specified unique identifier to a specified location and returns statistics for the restore process.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Restore options that you want to use.</param>
        /// <param name="folderId">Unique identifier of the folder that you want to obtain.</param>
        /// <returns>Task of RESTItemRestoreStatistics</returns>
        System.Threading.Tasks.Task<RESTItemRestoreStatistics> SharePointFolderRestoreFolderActionToAsync(RESTRestoreToItemConfig body, Guid? restoreSessionId, string siteId, string folderId);

        /// <summary>
        /// Restores an existing  SharePoint site folder by the specified unique identifier to a specified location and returns statistics for the restore process.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Restore options that you want to use.</param>
        /// <param name="folderId">Unique identifier of the folder that you want to obtain.</param>
        /// <returns>Task of ApiResponse (RESTItemRestoreStatistics)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTItemRestoreStatistics>> SharePointFolderRestoreFolderActionToAsyncWithHttpInfo(RESTRestoreToItemConfig body, Guid? restoreSessionId, string siteId, string folderId);
        /// <summary>
        /// Restores existing SharePoint site folders and returns statistics for the restore process.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Restore options that you want to use.</param>
        /// <returns>Task of RESTItemRestoreStatistics</returns>
        System.Threading.Tasks.Task<RESTItemRestoreStatistics> SharePointFolderRestoreFoldersActionAsync(RESTRestoreFoldersConfig body, Guid? restoreSessionId, string siteId);

        /// <summary>
        /// Restores existing SharePoint site folders and returns statistics for the restore process.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Restore options that you want to use.</param>
        /// <returns>Task of ApiResponse (RESTItemRestoreStatistics)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTItemRestoreStatistics>> SharePointFolderRestoreFoldersActionAsyncWithHttpInfo(RESTRestoreFoldersConfig body, Guid? restoreSessionId, string siteId);
        /// <summary>
        /// Restores existing SharePoint site folders to a specified location and returns statistics for the restore process.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Restore options that you want to use.</param>
        /// <returns>Task of RESTItemRestoreStatistics</returns>
        System.Threading.Tasks.Task<RESTItemRestoreStatistics> SharePointFolderRestoreFoldersActionToAsync(RESTRestoreToFoldersConfig body, Guid? restoreSessionId, string siteId);

        /// <summary>
        /// Restores existing SharePoint site folders to a specified location and returns statistics for the restore process.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Restore options that you want to use.</param>
        /// <returns>Task of ApiResponse (RESTItemRestoreStatistics)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTItemRestoreStatistics>> SharePointFolderRestoreFoldersActionToAsyncWithHttpInfo(RESTRestoreToFoldersConfig body, Guid? restoreSessionId, string siteId);
        /// <summary>
        /// Saves an existing SharePoint site folder by the specified unique identifier to a local folder.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="folderId">Unique identifier of the folder that you want to obtain.</param>
        /// <returns>Task of Object</returns>
        System.Threading.Tasks.Task<Object> SharePointFolderSaveFolderActionAsync(Guid? restoreSessionId, string siteId, string folderId);

        /// <summary>
        /// Saves an existing SharePoint site folder by the specified unique identifier to a local folder.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="folderId">Unique identifier of the folder that you want to obtain.</param>
        /// <returns>Task of ApiResponse (Object)</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> SharePointFolderSaveFolderActionAsyncWithHttpInfo(Guid? restoreSessionId, string siteId, string folderId);
        /// <summary>
        /// Saves an existing SharePoint site folder by the specified unique identifier to a local folder.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="folderId">Unique identifier of the folder that you want to obtain.</param>
        /// <param name="versionId">Required</param>
        /// <returns>Task of Object</returns>
        System.Threading.Tasks.Task<Object> SharePointFolderSaveFolderActionByVersionIdAsync(Guid? restoreSessionId, string siteId, string folderId, int? versionId);

        /// <summary>
        /// Saves an existing SharePoint site folder by the specified unique identifier to a local folder.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="folderId">Unique identifier of the folder that you want to obtain.</param>
        /// <param name="versionId">Required</param>
        /// <returns>Task of ApiResponse (Object)</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> SharePointFolderSaveFolderActionByVersionIdAsyncWithHttpInfo(Guid? restoreSessionId, string siteId, string folderId, int? versionId);
        /// <summary>
        /// Saves existing SharePoint site folders to a local folder.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Options for saving versions that you want to use.</param>
        /// <returns>Task of Object</returns>
        System.Threading.Tasks.Task<Object> SharePointFolderSaveFoldersActionAsync(RESTSaveSharePointFoldersOptions body, Guid? restoreSessionId, string siteId);

        /// <summary>
        /// Saves existing SharePoint site folders to a local folder.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Options for saving versions that you want to use.</param>
        /// <returns>Task of ApiResponse (Object)</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> SharePointFolderSaveFoldersActionAsyncWithHttpInfo(RESTSaveSharePointFoldersOptions body, Guid? restoreSessionId, string siteId);
        /// <summary>
        /// Returns SharePoint site items that match the specified search options.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Search options for filtering results.</param>
        /// <param name="folderId">Unique identifier of the folder whose subfolders and files you want to return.</param>
        /// <param name="offset">Number of records to skip in the response. (optional)</param>
        /// <param name="limit">Maximum number of records in the response. (optional)</param>
        /// <param name="setId">Unique identifier of the restore point whose contents you want to return. (optional)</param>
        /// <param name="itemType">Container name of the items that you want to return. (optional)</param>
        /// <returns>Task of PageOfRESTItemComposed</returns>
        System.Threading.Tasks.Task<PageOfRESTItemComposed> SharePointFolderSearchFolderByOptionsAsync(RESTVESPSearchOptions body, Guid? restoreSessionId, string siteId, string folderId, int? offset = null, int? limit = null, Guid? setId = null, string itemType = null);

        /// <summary>
        /// Returns SharePoint site items that match the specified search options.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Search options for filtering results.</param>
        /// <param name="folderId">Unique identifier of the folder whose subfolders and files you want to return.</param>
        /// <param name="offset">Number of records to skip in the response. (optional)</param>
        /// <param name="limit">Maximum number of records in the response. (optional)</param>
        /// <param name="setId">Unique identifier of the restore point whose contents you want to return. (optional)</param>
        /// <param name="itemType">Container name of the items that you want to return. (optional)</param>
        /// <returns>Task of ApiResponse (PageOfRESTItemComposed)</returns>
        System.Threading.Tasks.Task<ApiResponse<PageOfRESTItemComposed>> SharePointFolderSearchFolderByOptionsAsyncWithHttpInfo(RESTVESPSearchOptions body, Guid? restoreSessionId, string siteId, string folderId, int? offset = null, int? limit = null, Guid? setId = null, string itemType = null);
        /// <summary>
        /// Sends an existing SharePoint site folder by the specified unique identifier as a mail to the specified mailbox.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Options for sending as email message.</param>
        /// <param name="folderId">Unique identifier of the folder that you want to obtain.</param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task SharePointFolderSendFolderActionAsync(RESTSendAsMsgOptionsV6 body, Guid? restoreSessionId, string siteId, string folderId);

        /// <summary>
        /// Sends an existing SharePoint site folder by the specified unique identifier as a mail to the specified mailbox.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Options for sending as email message.</param>
        /// <param name="folderId">Unique identifier of the folder that you want to obtain.</param>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> SharePointFolderSendFolderActionAsyncWithHttpInfo(RESTSendAsMsgOptionsV6 body, Guid? restoreSessionId, string siteId, string folderId);
        /// <summary>
        /// Sends an existing SharePoint site folder by the specified unique identifier for a particular version as a mail to the specified mailbox.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Options for sending as email message.</param>
        /// <param name="folderId">Unique identifier of the folder that you want to obtain.</param>
        /// <param name="versionId">Required</param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task SharePointFolderSendFolderActionByVersionIdAsync(RESTSendAsMsgOptionsV6 body, Guid? restoreSessionId, string siteId, string folderId, int? versionId);

        /// <summary>
        /// Sends an existing SharePoint site folder by the specified unique identifier for a particular version as a mail to the specified mailbox.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Options for sending as email message.</param>
        /// <param name="folderId">Unique identifier of the folder that you want to obtain.</param>
        /// <param name="versionId">Required</param>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> SharePointFolderSendFolderActionByVersionIdAsyncWithHttpInfo(RESTSendAsMsgOptionsV6 body, Guid? restoreSessionId, string siteId, string folderId, int? versionId);
        /// <summary>
        /// Sends existing SharePoint site folders as mail to the specified mailbox.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Options for sending as email message.</param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task SharePointFolderSendFoldersActionAsync(RESTSharePointSendFoldersAsMsgOptions body, Guid? restoreSessionId, string siteId);

        /// <summary>
        /// Sends existing SharePoint site folders as mail to the specified mailbox.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Options for sending as email message.</param>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> SharePointFolderSendFoldersActionAsyncWithHttpInfo(RESTSharePointSendFoldersAsMsgOptions body, Guid? restoreSessionId, string siteId);
        #endregion Asynchronous Operations
    }
}
