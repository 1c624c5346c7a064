using System;
using RestSharp;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface IOneDriveFolderApi : IApiAccessor
    {
        #region Synchronous Operations
        /// <summary>
        /// Copies OneDrive folder to another folder
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <param name="folderId">OneDrive folder ID</param>
        /// <returns>RESTItemRestoreStatistics</returns>
        RESTItemRestoreStatistics OneDriveFolderCopyToFolderAction (RESTCopyToFolder body, Guid? restoreSessionId, string oneDriveId, Guid? folderId);

        /// <summary>
        /// Copies OneDrive folder to another folder
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <param name="folderId">OneDrive folder ID</param>
        /// <returns>ApiResponse of RESTItemRestoreStatistics</returns>
        ApiResponse<RESTItemRestoreStatistics> OneDriveFolderCopyToFolderActionWithHttpInfo (RESTCopyToFolder body, Guid? restoreSessionId, string oneDriveId, Guid? folderId);
        /// <summary>
        /// Copies OneDrive folder version to another folder
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <param name="folderId">OneDrive folder ID</param>
        /// <param name="versionId">Version ID</param>
        /// <returns>RESTItemRestoreStatistics</returns>
        RESTItemRestoreStatistics OneDriveFolderCopyToFolderActionByVersionId (RESTCopyToFolder body, Guid? restoreSessionId, string oneDriveId, Guid? folderId, int? versionId);

        /// <summary>
        /// Copies OneDrive folder version to another folder
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <param name="folderId">OneDrive folder ID</param>
        /// <param name="versionId">Version ID</param>
        /// <returns>ApiResponse of RESTItemRestoreStatistics</returns>
        ApiResponse<RESTItemRestoreStatistics> OneDriveFolderCopyToFolderActionByVersionIdWithHttpInfo (RESTCopyToFolder body, Guid? restoreSessionId, string oneDriveId, Guid? folderId, int? versionId);
        /// <summary>
        /// Copies OneDrive folders to another folder
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <returns>RESTItemRestoreStatistics</returns>
        RESTItemRestoreStatistics OneDriveFolderCopyToFoldersAction (RESTCopyToFolders body, Guid? restoreSessionId, string oneDriveId);

        /// <summary>
        /// Copies OneDrive folders to another folder
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <returns>ApiResponse of RESTItemRestoreStatistics</returns>
        ApiResponse<RESTItemRestoreStatistics> OneDriveFolderCopyToFoldersActionWithHttpInfo (RESTCopyToFolders body, Guid? restoreSessionId, string oneDriveId);
        /// <summary>
        /// Gets OneDrive folders
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <param name="parentId">Parent folder ID (optional)</param>
        /// <param name="offset">Number of items to skip (optional)</param>
        /// <param name="limit">Maximum number of items to return (optional)</param>
        /// <returns>PageOfRESTOneDriveFolder</returns>
        PageOfRESTOneDriveFolder OneDriveFolderGet (Guid? restoreSessionId, string oneDriveId, string parentId = null, int? offset = null, int? limit = null);

        /// <summary>
        /// Gets OneDrive folders
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <param name="parentId">Parent folder ID (optional)</param>
        /// <param name="offset">Number of items to skip (optional)</param>
        /// <param name="limit">Maximum number of items to return (optional)</param>
        /// <returns>ApiResponse of PageOfRESTOneDriveFolder</returns>
        ApiResponse<PageOfRESTOneDriveFolder> OneDriveFolderGetWithHttpInfo (Guid? restoreSessionId, string oneDriveId, string parentId = null, int? offset = null, int? limit = null);
        /// <summary>
        /// Gets OneDrive folder by ID
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <param name="folderId">OneDrive folder ID</param>
        /// <param name="versionId">Version ID (optional)</param>
        /// <returns>RESTOneDriveFolder</returns>
        RESTOneDriveFolder OneDriveFolderGetById (Guid? restoreSessionId, string oneDriveId, Guid? folderId, int? versionId = null);

        /// <summary>
        /// Gets OneDrive folder by ID
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <param name="folderId">OneDrive folder ID</param>
        /// <param name="versionId">Version ID (optional)</param>
        /// <returns>ApiResponse of RESTOneDriveFolder</returns>
        ApiResponse<RESTOneDriveFolder> OneDriveFolderGetByIdWithHttpInfo (Guid? restoreSessionId, string oneDriveId, Guid? folderId, int? versionId = null);
        /// <summary>
        /// Gets OneDrive folder version by ID
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <param name="folderId">OneDrive folder ID</param>
        /// <param name="versionId">Version ID</param>
        /// <returns>RESTOneDriveFolder</returns>
        RESTOneDriveFolder OneDriveFolderGetByIdByVersionId (Guid? restoreSessionId, string oneDriveId, Guid? folderId, int? versionId);

        /// <summary>
        /// Gets OneDrive folder version by ID
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <param name="folderId">OneDrive folder ID</param>
        /// <param name="versionId">Version ID</param>
        /// <returns>ApiResponse of RESTOneDriveFolder</returns>
        ApiResponse<RESTOneDriveFolder> OneDriveFolderGetByIdByVersionIdWithHttpInfo (Guid? restoreSessionId, string oneDriveId, Guid? folderId, int? versionId);
        /// <summary>
        /// Gets versions of OneDrive folder
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <param name="folderId">OneDrive folder ID</param>
        /// <param name="offset">Number of items to skip (optional)</param>
        /// <param name="limit">Maximum number of items to return (optional)</param>
        /// <returns>PageOfRESTOneDriveFolder</returns>
        PageOfRESTOneDriveFolder OneDriveFolderGetVersions (Guid? restoreSessionId, string oneDriveId, Guid? folderId, int? offset = null, int? limit = null);

        /// <summary>
        /// Gets versions of OneDrive folder
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <param name="folderId">OneDrive folder ID</param>
        /// <param name="offset">Number of items to skip (optional)</param>
        /// <param name="limit">Maximum number of items to return (optional)</param>
        /// <returns>ApiResponse of PageOfRESTOneDriveFolder</returns>
        ApiResponse<PageOfRESTOneDriveFolder> OneDriveFolderGetVersionsWithHttpInfo (Guid? restoreSessionId, string oneDriveId, Guid? folderId, int? offset = null, int? limit = null);
        /// <summary>
        /// Restores OneDrive folder to location of the original OneDrive user Restores OneDrive folder with specified identifier to the location of the original OneDrive user&#39;s OneDrive.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <param name="folderId">OneDrive folder ID</param>
        /// <returns>RESTItemRestoreStatistics</returns>
        RESTItemRestoreStatistics OneDriveFolderRestoreFolderAction (RESTRestoreToOriginal body, Guid? restoreSessionId, string oneDriveId, Guid? folderId);

        /// <summary>
        /// Restores OneDrive folder to location of the original OneDrive user Restores OneDrive folder with specified identifier to the location of the original OneDrive user&#39;s OneDrive.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <param name="folderId">OneDrive folder ID</param>
        /// <returns>ApiResponse of RESTItemRestoreStatistics</returns>
        ApiResponse<RESTItemRestoreStatistics> OneDriveFolderRestoreFolderActionWithHttpInfo (RESTRestoreToOriginal body, Guid? restoreSessionId, string oneDriveId, Guid? folderId);
        /// <summary>
        /// Restores OneDrive folder version to location of the original OneDrive user Restores OneDrive folder version with specified version identifier to the location of the original OneDrive user&#39;s OneDrive.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <param name="folderId">OneDrive folder ID</param>
        /// <param name="versionId">Version ID</param>
        /// <returns>RESTItemRestoreStatistics</returns>
        RESTItemRestoreStatistics OneDriveFolderRestoreFolderActionByVersionId (RESTRestoreToOriginal body, Guid? restoreSessionId, string oneDriveId, Guid? folderId, int? versionId);

        /// <summary>
        /// Restores OneDrive folder version to location of the original OneDrive user Restores OneDrive folder version with specified version identifier to the location of the original OneDrive user&#39;s OneDrive.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <param name="folderId">OneDrive folder ID</param>
        /// <param name="versionId">Version ID</param>
        /// <returns>ApiResponse of RESTItemRestoreStatistics</returns>
        ApiResponse<RESTItemRestoreStatistics> OneDriveFolderRestoreFolderActionByVersionIdWithHttpInfo (RESTRestoreToOriginal body, Guid? restoreSessionId, string oneDriveId, Guid? folderId, int? versionId);
        /// <summary>
        /// Restores OneDrive folders to location of the original user Restores OneDrive folders to the location of its original user&#39;s OneDrive.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <returns>RESTItemRestoreStatistics</returns>
        RESTItemRestoreStatistics OneDriveFolderRestoreFoldersAction (RESTRestoreToOriginalFolders body, Guid? restoreSessionId, string oneDriveId);

        /// <summary>
        /// Restores OneDrive folders to location of the original user Restores OneDrive folders to the location of its original user&#39;s OneDrive.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <returns>ApiResponse of RESTItemRestoreStatistics</returns>
        ApiResponse<RESTItemRestoreStatistics> OneDriveFolderRestoreFoldersActionWithHttpInfo (RESTRestoreToOriginalFolders body, Guid? restoreSessionId, string oneDriveId);
        /// <summary>
        /// Saves OneDrive folder
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <param name="folderId">OneDrive folder ID</param>
        /// <returns>Object</returns>
        Object OneDriveFolderSaveFolderAction (Guid? restoreSessionId, string oneDriveId, Guid? folderId);

        /// <summary>
        /// Saves OneDrive folder
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <param name="folderId">OneDrive folder ID</param>
        /// <returns>ApiResponse of Object</returns>
        ApiResponse<Object> OneDriveFolderSaveFolderActionWithHttpInfo (Guid? restoreSessionId, string oneDriveId, Guid? folderId);
        /// <summary>
        /// Saves OneDrive folder version
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <param name="folderId">OneDrive folder ID</param>
        /// <param name="versionId">Version ID</param>
        /// <returns>Object</returns>
        Object OneDriveFolderSaveFolderActionByVersionId (Guid? restoreSessionId, string oneDriveId, Guid? folderId, int? versionId);

        /// <summary>
        /// Saves OneDrive folder version
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <param name="folderId">OneDrive folder ID</param>
        /// <param name="versionId">Version ID</param>
        /// <returns>ApiResponse of Object</returns>
        ApiResponse<Object> OneDriveFolderSaveFolderActionByVersionIdWithHttpInfo (Guid? restoreSessionId, string oneDriveId, Guid? folderId, int? versionId);
        /// <summary>
        /// Saves OneDrive folders
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <returns>Object</returns>
        Object OneDriveFolderSaveFoldersAction (RESTSaveOneDriveFoldersOptions body, Guid? restoreSessionId, string oneDriveId);

        /// <summary>
        /// Saves OneDrive folders
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <returns>ApiResponse of Object</returns>
        ApiResponse<Object> OneDriveFolderSaveFoldersActionWithHttpInfo (RESTSaveOneDriveFoldersOptions body, Guid? restoreSessionId, string oneDriveId);
        /// <summary>
        /// Searches for items in OneDrive folder
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <param name="folderId">OneDrive folder ID</param>
        /// <param name="offset">Number of items to skip (optional)</param>
        /// <param name="limit">Maximum number of items to return (optional)</param>
        /// <param name="setId">Set ID (optional)</param>
        /// <param name="itemType">Item type (optional)</param>
        /// <returns>PageOfRESTItemComposed</returns>
        PageOfRESTItemComposed OneDriveFolderSearchOneDriveFolderByOptions (RESTVESPSearchOptions body, Guid? restoreSessionId, string oneDriveId, Guid? folderId, int? offset = null, int? limit = null, Guid? setId = null, string itemType = null);

        /// <summary>
        /// Searches for items in OneDrive folder
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <param name="folderId">OneDrive folder ID</param>
        /// <param name="offset">Number of items to skip (optional)</param>
        /// <param name="limit">Maximum number of items to return (optional)</param>
        /// <param name="setId">Set ID (optional)</param>
        /// <param name="itemType">Item type (optional)</param>
        /// <returns>ApiResponse of PageOfRESTItemComposed</returns>
        ApiResponse<PageOfRESTItemComposed> OneDriveFolderSearchOneDriveFolderByOptionsWithHttpInfo (RESTVESPSearchOptions body, Guid? restoreSessionId, string oneDriveId, Guid? folderId, int? offset = null, int? limit = null, Guid? setId = null, string itemType = null);
        /// <summary>
        /// Sends OneDrive folder as attachment
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <param name="folderId">OneDrive folder ID</param>
        /// <returns></returns>
        void OneDriveFolderSendFolderAction (RESTSendAsMsgOptionsV6 body, Guid? restoreSessionId, string oneDriveId, Guid? folderId);

        /// <summary>
        /// Sends OneDrive folder as attachment
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <param name="folderId">OneDrive folder ID</param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<Object> OneDriveFolderSendFolderActionWithHttpInfo (RESTSendAsMsgOptionsV6 body, Guid? restoreSessionId, string oneDriveId, Guid? folderId);
        /// <summary>
        /// Sends OneDrive folder version as attachment
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <param name="folderId">OneDrive folder ID</param>
        /// <param name="versionId">Version ID</param>
        /// <returns></returns>
        void OneDriveFolderSendFolderActionByVersionId (RESTSendAsMsgOptionsV6 body, Guid? restoreSessionId, string oneDriveId, Guid? folderId, int? versionId);

        /// <summary>
        /// Sends OneDrive folder version as attachment
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <param name="folderId">OneDrive folder ID</param>
        /// <param name="versionId">Version ID</param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<Object> OneDriveFolderSendFolderActionByVersionIdWithHttpInfo (RESTSendAsMsgOptionsV6 body, Guid? restoreSessionId, string oneDriveId, Guid? folderId, int? versionId);
        /// <summary>
        /// Sends OneDrive folders as attachments
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <returns></returns>
        void OneDriveFolderSendFoldersAction (RESTSendFoldersAsMsgOptions body, Guid? restoreSessionId, string oneDriveId);

        /// <summary>
        /// Sends OneDrive folders as attachments
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<Object> OneDriveFolderSendFoldersActionWithHttpInfo (RESTSendFoldersAsMsgOptions body, Guid? restoreSessionId, string oneDriveId);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <summary>
        /// Copies OneDrive folder to another folder
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <param name="folderId">OneDrive folder ID</param>
        /// <returns>Task of RESTItemRestoreStatistics</returns>
        System.Threading.Tasks.Task<RESTItemRestoreStatistics> OneDriveFolderCopyToFolderActionAsync (RESTCopyToFolder body, Guid? restoreSessionId, string oneDriveId, Guid? folderId);

        /// <summary>
        /// Copies OneDrive folder to another folder
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <param name="folderId">OneDrive folder ID</param>
        /// <returns>Task of ApiResponse (RESTItemRestoreStatistics)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTItemRestoreStatistics>> OneDriveFolderCopyToFolderActionAsyncWithHttpInfo (RESTCopyToFolder body, Guid? restoreSessionId, string oneDriveId, Guid? folderId);
        /// <summary>
        /// Copies OneDrive folder version to another folder
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <param name="folderId">OneDrive folder ID</param>
        /// <param name="versionId">Version ID</param>
        /// <returns>Task of RESTItemRestoreStatistics</returns>
        System.Threading.Tasks.Task<RESTItemRestoreStatistics> OneDriveFolderCopyToFolderActionByVersionIdAsync (RESTCopyToFolder body, Guid? restoreSessionId, string oneDriveId, Guid? folderId, int? versionId);

        /// <summary>
        /// Copies OneDrive folder version to another folder
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <param name="folderId">OneDrive folder ID</param>
        /// <param name="versionId">Version ID</param>
        /// <returns>Task of ApiResponse (RESTItemRestoreStatistics)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTItemRestoreStatistics>> OneDriveFolderCopyToFolderActionByVersionIdAsyncWithHttpInfo (RESTCopyToFolder body, Guid? restoreSessionId, string oneDriveId, Guid? folderId, int? versionId);
        /// <summary>
        /// Copies OneDrive folders to another folder
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <returns>Task of RESTItemRestoreStatistics</returns>
        System.Threading.Tasks.Task<RESTItemRestoreStatistics> OneDriveFolderCopyToFoldersActionAsync (RESTCopyToFolders body, Guid? restoreSessionId, string oneDriveId);

        /// <summary>
        /// Copies OneDrive folders to another folder
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <returns>Task of ApiResponse (RESTItemRestoreStatistics)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTItemRestoreStatistics>> OneDriveFolderCopyToFoldersActionAsyncWithHttpInfo (RESTCopyToFolders body, Guid? restoreSessionId, string oneDriveId);
        /// <summary>
        /// Gets OneDrive folders
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <param name="parentId">Parent folder ID (optional)</param>
        /// <param name="offset">Number of items to skip (optional)</param>
        /// <param name="limit">Maximum number of items to return (optional)</param>
        /// <returns>Task of PageOfRESTOneDriveFolder</returns>
        System.Threading.Tasks.Task<PageOfRESTOneDriveFolder> OneDriveFolderGetAsync (Guid? restoreSessionId, string oneDriveId, string parentId = null, int? offset = null, int? limit = null);

        /// <summary>
        /// Gets OneDrive folders
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <param name="parentId">Parent folder ID (optional)</param>
        /// <param name="offset">Number of items to skip (optional)</param>
        /// <param name="limit">Maximum number of items to return (optional)</param>
        /// <returns>Task of ApiResponse (PageOfRESTOneDriveFolder)</returns>
        System.Threading.Tasks.Task<ApiResponse<PageOfRESTOneDriveFolder>> OneDriveFolderGetAsyncWithHttpInfo (Guid? restoreSessionId, string oneDriveId, string parentId = null, int? offset = null, int? limit = null);
        /// <summary>
        /// Gets OneDrive folder by ID
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <param name="folderId">OneDrive folder ID</param>
        /// <param name="versionId">Version ID (optional)</param>
        /// <returns>Task of RESTOneDriveFolder</returns>
        System.Threading.Tasks.Task<RESTOneDriveFolder> OneDriveFolderGetByIdAsync (Guid? restoreSessionId, string oneDriveId, Guid? folderId, int? versionId = null);

        /// <summary>
        /// Gets OneDrive folder by ID
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <param name="folderId">OneDrive folder ID</param>
        /// <param name="versionId">Version ID (optional)</param>
        /// <returns>Task of ApiResponse (RESTOneDriveFolder)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTOneDriveFolder>> OneDriveFolderGetByIdAsyncWithHttpInfo (Guid? restoreSessionId, string oneDriveId, Guid? folderId, int? versionId = null);
        /// <summary>
        /// Gets OneDrive folder version by ID
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <param name="folderId">OneDrive folder ID</param>
        /// <param name="versionId">Version ID</param>
        /// <returns>Task of RESTOneDriveFolder</returns>
        System.Threading.Tasks.Task<RESTOneDriveFolder> OneDriveFolderGetByIdByVersionIdAsync (Guid? restoreSessionId, string oneDriveId, Guid? folderId, int? versionId);

        /// <summary>
        /// Gets OneDrive folder version by ID
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <param name="folderId">OneDrive folder ID</param>
        /// <param name="versionId">Version ID</param>
        /// <returns>Task of ApiResponse (RESTOneDriveFolder)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTOneDriveFolder>> OneDriveFolderGetByIdByVersionIdAsyncWithHttpInfo (Guid? restoreSessionId, string oneDriveId, Guid? folderId, int? versionId);
        /// <summary>
        /// Gets versions of OneDrive folder
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <param name="folderId">OneDrive folder ID</param>
        /// <param name="offset">Number of items to skip (optional)</param>
        /// <param name="limit">Maximum number of items to return (optional)</param>
        /// <returns>Task of PageOfRESTOneDriveFolder</returns>
        System.Threading.Tasks.Task<PageOfRESTOneDriveFolder> OneDriveFolderGetVersionsAsync (Guid? restoreSessionId, string oneDriveId, Guid? folderId, int? offset = null, int? limit = null);

        /// <summary>
        /// Gets versions of OneDrive folder
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <param name="folderId">OneDrive folder ID</param>
        /// <param name="offset">Number of items to skip (optional)</param>
        /// <param name="limit">Maximum number of items to return (optional)</param>
        /// <returns>Task of ApiResponse (PageOfRESTOneDriveFolder)</returns>
        System.Threading.Tasks.Task<ApiResponse<PageOfRESTOneDriveFolder>> OneDriveFolderGetVersionsAsyncWithHttpInfo (Guid? restoreSessionId, string oneDriveId, Guid? folderId, int? offset = null, int? limit = null);
        /// <summary>
        /// Restores OneDrive folder to location of the original OneDrive user Restores OneDrive folder with specified identifier to the location of the original OneDrive user&#39;s OneDrive.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <param name="folderId">OneDrive folder ID</param>
        /// <returns>Task of RESTItemRestoreStatistics</returns>
        System.Threading.Tasks.Task<RESTItemRestoreStatistics> OneDriveFolderRestoreFolderActionAsync (RESTRestoreToOriginal body, Guid? restoreSessionId, string oneDriveId, Guid? folderId);

        /// <summary>
        /// Restores OneDrive folder to location of the original OneDrive user Restores OneDrive folder with specified identifier to the location of the original OneDrive user&#39;s OneDrive.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <param name="folderId">OneDrive folder ID</param>
        /// <returns>Task of ApiResponse (RESTItemRestoreStatistics)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTItemRestoreStatistics>> OneDriveFolderRestoreFolderActionAsyncWithHttpInfo (RESTRestoreToOriginal body, Guid? restoreSessionId, string oneDriveId, Guid? folderId);
        /// <summary>
        /// Restores OneDrive folder version to location of the original OneDrive user Restores OneDrive folder version with specified version identifier to the location of the original OneDrive user&#39;s OneDrive.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <param name="folderId">OneDrive folder ID</param>
        /// <param name="versionId">Version ID</param>
        /// <returns>Task of RESTItemRestoreStatistics</returns>
        System.Threading.Tasks.Task<RESTItemRestoreStatistics> OneDriveFolderRestoreFolderActionByVersionIdAsync (RESTRestoreToOriginal body, Guid? restoreSessionId, string oneDriveId, Guid? folderId, int? versionId);

        /// <summary>
        /// Restores OneDrive folder version to location of the original OneDrive user Restores OneDrive folder version with specified version identifier to the location of the original OneDrive user&#39;s OneDrive.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <param name="folderId">OneDrive folder ID</param>
        /// <param name="versionId">Version ID</param>
        /// <returns>Task of ApiResponse (RESTItemRestoreStatistics)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTItemRestoreStatistics>> OneDriveFolderRestoreFolderActionByVersionIdAsyncWithHttpInfo (RESTRestoreToOriginal body, Guid? restoreSessionId, string oneDriveId, Guid? folderId, int? versionId);
        /// <summary>
        /// Restores OneDrive folders to location of the original user Restores OneDrive folders to the location of its original user&#39;s OneDrive.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <returns>Task of RESTItemRestoreStatistics</returns>
        System.Threading.Tasks.Task<RESTItemRestoreStatistics> OneDriveFolderRestoreFoldersActionAsync (RESTRestoreToOriginalFolders body, Guid? restoreSessionId, string oneDriveId);

        /// <summary>
        /// Restores OneDrive folders to location of the original user Restores OneDrive folders to the location of its original user&#39;s OneDrive.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <returns>Task of ApiResponse (RESTItemRestoreStatistics)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTItemRestoreStatistics>> OneDriveFolderRestoreFoldersActionAsyncWithHttpInfo (RESTRestoreToOriginalFolders body, Guid? restoreSessionId, string oneDriveId);
        /// <summary>
        /// Saves OneDrive folder
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <param name="folderId">OneDrive folder ID</param>
        /// <returns>Task of Object</returns>
        System.Threading.Tasks.Task<Object> OneDriveFolderSaveFolderActionAsync (Guid? restoreSessionId, string oneDriveId, Guid? folderId);

        /// <summary>
        /// Saves OneDrive folder
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <param name="folderId">OneDrive folder ID</param>
        /// <returns>Task of ApiResponse (Object)</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> OneDriveFolderSaveFolderActionAsyncWithHttpInfo (Guid? restoreSessionId, string oneDriveId, Guid? folderId);
        /// <summary>
        /// Saves OneDrive folder version
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <param name="folderId">OneDrive folder ID</param>
        /// <param name="versionId">Version ID</param>
        /// <returns>Task of Object</returns>
        System.Threading.Tasks.Task<Object> OneDriveFolderSaveFolderActionByVersionIdAsync (Guid? restoreSessionId, string oneDriveId, Guid? folderId, int? versionId);

        /// <summary>
        /// Saves OneDrive folder version
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <param name="folderId">OneDrive folder ID</param>
        /// <param name="versionId">Version ID</param>
        /// <returns>Task of ApiResponse (Object)</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> OneDriveFolderSaveFolderActionByVersionIdAsyncWithHttpInfo (Guid? restoreSessionId, string oneDriveId, Guid? folderId, int? versionId);
        /// <summary>
        /// Saves OneDrive folders
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <returns>Task of Object</returns>
        System.Threading.Tasks.Task<Object> OneDriveFolderSaveFoldersActionAsync (RESTSaveOneDriveFoldersOptions body, Guid? restoreSessionId, string oneDriveId);

        /// <summary>
        /// Saves OneDrive folders
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <returns>Task of ApiResponse (Object)</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> OneDriveFolderSaveFoldersActionAsyncWithHttpInfo (RESTSaveOneDriveFoldersOptions body, Guid? restoreSessionId, string oneDriveId);
        /// <summary>
        /// Searches for items in OneDrive folder
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <param name="folderId">OneDrive folder ID</param>
        /// <param name="offset">Number of items to skip (optional)</param>
        /// <param name="limit">Maximum number of items to return (optional)</param>
        /// <param name="setId">Set ID (optional)</param>
        /// <param name="itemType">Item type (optional)</param>
        /// <returns>Task of PageOfRESTItemComposed</returns>
        System.Threading.Tasks.Task<PageOfRESTItemComposed> OneDriveFolderSearchOneDriveFolderByOptionsAsync (RESTVESPSearchOptions body, Guid? restoreSessionId, string oneDriveId, Guid? folderId, int? offset = null, int? limit = null, Guid? setId = null, string itemType = null);

        /// <summary>
        /// Searches for items in OneDrive folder
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <param name="folderId">OneDrive folder ID</param>
        /// <param name="offset">Number of items to skip (optional)</param>
        /// <param name="limit">Maximum number of items to return (optional)</param>
        /// <param name="setId">Set ID (optional)</param>
        /// <param name="itemType">Item type (optional)</param>
        /// <returns>Task of ApiResponse (PageOfRESTItemComposed)</returns>
        System.Threading.Tasks.Task<ApiResponse<PageOfRESTItemComposed>> OneDriveFolderSearchOneDriveFolderByOptionsAsyncWithHttpInfo (RESTVESPSearchOptions body, Guid? restoreSessionId, string oneDriveId, Guid? folderId, int? offset = null, int? limit = null, Guid? setId = null, string itemType = null);
        /// <summary>
        /// Sends OneDrive folder as attachment
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <param name="folderId">OneDrive folder ID</param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task OneDriveFolderSendFolderActionAsync (RESTSendAsMsgOptionsV6 body, Guid? restoreSessionId, string oneDriveId, Guid? folderId);

        /// <summary>
        /// Sends OneDrive folder as attachment
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <param name="folderId">OneDrive folder ID</param>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> OneDriveFolderSendFolderActionAsyncWithHttpInfo (RESTSendAsMsgOptionsV6 body, Guid? restoreSessionId, string oneDriveId, Guid? folderId);
        /// <summary>
        /// Sends OneDrive folder version as attachment
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <param name="folderId">OneDrive folder ID</param>
        /// <param name="versionId">Version ID</param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task OneDriveFolderSendFolderActionByVersionIdAsync (RESTSendAsMsgOptionsV6 body, Guid? restoreSessionId, string oneDriveId, Guid? folderId, int? versionId);

        /// <summary>
        /// Sends OneDrive folder version as attachment
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <param name="folderId">OneDrive folder ID</param>
        /// <param name="versionId">Version ID</param>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> OneDriveFolderSendFolderActionByVersionIdAsyncWithHttpInfo (RESTSendAsMsgOptionsV6 body, Guid? restoreSessionId, string oneDriveId, Guid? folderId, int? versionId);
        /// <summary>
        /// Sends OneDrive folders as attachments
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task OneDriveFolderSendFoldersActionAsync (RESTSendFoldersAsMsgOptions body, Guid? restoreSessionId, string oneDriveId);

        /// <summary>
        /// Sends OneDrive folders as attachments
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">ID of the restore session to be used for working with backups</param>
        /// <param name="oneDriveId">OneDrive ID</param>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> OneDriveFolderSendFoldersActionAsyncWithHttpInfo (RESTSendFoldersAsMsgOptions body, Guid? restoreSessionId, string oneDriveId);
        #endregion Asynchronous Operations
    }
}
