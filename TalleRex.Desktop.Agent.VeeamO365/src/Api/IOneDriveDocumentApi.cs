using System;
using RestSharp;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface IOneDriveDocumentApi : IApiAccessor
    {
        #region Synchronous Operations
        /// <summary>
        /// Save documents
        /// </summary>
        /// <remarks>
        /// Restore and save OneDrive documents into a packed archive (ZIP or PST).
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <returns>object</returns>
        object OneDriveDocumentSaveDocumentsAction (RESTSaveDocumentsOptions body, Guid? restoreSessionId, string oneDriveId);

        /// <summary>
        /// Save documents
        /// </summary>
        /// <remarks>
        /// Restore and save OneDrive documents into a packed archive (ZIP or PST).
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <returns>ApiResponse of object</returns>
        ApiResponse<object> OneDriveDocumentSaveDocumentsActionWithHttpInfo (RESTSaveDocumentsOptions body, Guid? restoreSessionId, string oneDriveId);
        /// <summary>
        /// Send documents
        /// </summary>
        /// <remarks>
        /// Restore OneDrive documents and send them to a recipient as a Microsoft Outlook message(s).
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <returns></returns>
        void OneDriveDocumentSendDocumentsAction (RESTSendDocumentsAsMsgOptions body, Guid? restoreSessionId, string oneDriveId);

        /// <summary>
        /// Send documents
        /// </summary>
        /// <remarks>
        /// Restore OneDrive documents and send them to a recipient as a Microsoft Outlook message(s).
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<object> OneDriveDocumentSendDocumentsActionWithHttpInfo (RESTSendDocumentsAsMsgOptions body, Guid? restoreSessionId, string oneDriveId);
        /// <summary>
        /// Copy document
        /// </summary>
        /// <remarks>
        /// Restore and copy a OneDrive document.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <param name="documentId">OneDrive document UID.</param>
        /// <returns>RESTItemRestoreStatistics</returns>
        RESTItemRestoreStatistics OneDriveDocumentCopyToDocumentAction (RESTCopyToDocument body, Guid? restoreSessionId, string oneDriveId, Guid? documentId);

        /// <summary>
        /// Copy document
        /// </summary>
        /// <remarks>
        /// Restore and copy a OneDrive document.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <param name="documentId">OneDrive document UID.</param>
        /// <returns>ApiResponse of RESTItemRestoreStatistics</returns>
        ApiResponse<RESTItemRestoreStatistics> OneDriveDocumentCopyToDocumentActionWithHttpInfo (RESTCopyToDocument body, Guid? restoreSessionId, string oneDriveId, Guid? documentId);
        /// <summary>
        /// Copy document version
        /// </summary>
        /// <remarks>
        /// Restore and copy a OneDrive document version.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <param name="documentId">OneDrive document UID.</param>
        /// <param name="versionId">OneDrive document version.</param>
        /// <returns>RESTItemRestoreStatistics</returns>
        RESTItemRestoreStatistics OneDriveDocumentCopyToDocumentActionByVersionId (RESTCopyToDocument body, Guid? restoreSessionId, string oneDriveId, Guid? documentId, int? versionId);

        /// <summary>
        /// Copy document version
        /// </summary>
        /// <remarks>
        /// Restore and copy a OneDrive document version.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <param name="documentId">OneDrive document UID.</param>
        /// <param name="versionId">OneDrive document version.</param>
        /// <returns>ApiResponse of RESTItemRestoreStatistics</returns>
        ApiResponse<RESTItemRestoreStatistics> OneDriveDocumentCopyToDocumentActionByVersionIdWithHttpInfo (RESTCopyToDocument body, Guid? restoreSessionId, string oneDriveId, Guid? documentId, int? versionId);
        /// <summary>
        /// Copy documents
        /// </summary>
        /// <remarks>
        /// Restore and copy OneDrive documents.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <returns>RESTItemRestoreStatistics</returns>
        RESTItemRestoreStatistics OneDriveDocumentCopyToDocumentsAction (RestCopyToDocuments body, Guid? restoreSessionId, string oneDriveId);

        /// <summary>
        /// Copy documents
        /// </summary>
        /// <remarks>
        /// Restore and copy OneDrive documents.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <returns>ApiResponse of RESTItemRestoreStatistics</returns>
        ApiResponse<RESTItemRestoreStatistics> OneDriveDocumentCopyToDocumentsActionWithHttpInfo (RestCopyToDocuments body, Guid? restoreSessionId, string oneDriveId);
        /// <summary>
        /// Restore document
        /// </summary>
        /// <remarks>
        /// Restore a OneDrive document.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <param name="documentId">OneDrive document UID.</param>
        /// <returns>RESTItemRestoreStatistics</returns>
        RESTItemRestoreStatistics OneDriveDocumentRestoreDocumentAction (RESTRestoreToOriginal body, Guid? restoreSessionId, string oneDriveId, Guid? documentId);

        /// <summary>
        /// Restore document
        /// </summary>
        /// <remarks>
        /// Restore a OneDrive document.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <param name="documentId">OneDrive document UID.</param>
        /// <returns>ApiResponse of RESTItemRestoreStatistics</returns>
        ApiResponse<RESTItemRestoreStatistics> OneDriveDocumentRestoreDocumentActionWithHttpInfo (RESTRestoreToOriginal body, Guid? restoreSessionId, string oneDriveId, Guid? documentId);
        /// <summary>
        /// Restore document version
        /// </summary>
        /// <remarks>
        /// Restore a OneDrive document version.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <param name="documentId">OneDrive document UID.</param>
        /// <param name="versionId">OneDrive document version.</param>
        /// <returns>RESTItemRestoreStatistics</returns>
        RESTItemRestoreStatistics OneDriveDocumentRestoreDocumentActionByVersionId (RESTRestoreToOriginal body, Guid? restoreSessionId, string oneDriveId, Guid? documentId, int? versionId);

        /// <summary>
        /// Restore document version
        /// </summary>
        /// <remarks>
        /// Restore a OneDrive document version.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <param name="documentId">OneDrive document UID.</param>
        /// <param name="versionId">OneDrive document version.</param>
        /// <returns>ApiResponse of RESTItemRestoreStatistics</returns>
        ApiResponse<RESTItemRestoreStatistics> OneDriveDocumentRestoreDocumentActionByVersionIdWithHttpInfo (RESTRestoreToOriginal body, Guid? restoreSessionId, string oneDriveId, Guid? documentId, int? versionId);
        /// <summary>
        /// Restore documents
        /// </summary>
        /// <remarks>
        /// Restore OneDrive documents.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <returns>RESTItemRestoreStatistics</returns>
        RESTItemRestoreStatistics OneDriveDocumentRestoreDocumentsAction (RESTRestoreToOriginalDocuments body, Guid? restoreSessionId, string oneDriveId);

        /// <summary>
        /// Restore documents
        /// </summary>
        /// <remarks>
        /// Restore OneDrive documents.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <returns>ApiResponse of RESTItemRestoreStatistics</returns>
        ApiResponse<RESTItemRestoreStatistics> OneDriveDocumentRestoreDocumentsActionWithHttpInfo (RESTRestoreToOriginalDocuments body, Guid? restoreSessionId, string oneDriveId);
        /// <summary>
        /// Save document
        /// </summary>
        /// <remarks>
        /// Restore and save OneDrive document into a packed archive (ZIP or PST).
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <param name="documentId">OneDrive document UID.</param>
        /// <returns>object</returns>
        object OneDriveDocumentSaveDocumentAction (RESTSaveOneDriveDocumentOptions body, Guid? restoreSessionId, string oneDriveId, Guid? documentId);

        /// <summary>
        /// Save document
        /// </summary>
        /// <remarks>
        /// Restore and save OneDrive document into a packed archive (ZIP or PST).
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <param name="documentId">OneDrive document UID.</param>
        /// <returns>ApiResponse of object</returns>
        ApiResponse<object> OneDriveDocumentSaveDocumentActionWithHttpInfo (RESTSaveOneDriveDocumentOptions body, Guid? restoreSessionId, string oneDriveId, Guid? documentId);
        /// <summary>
        /// Save document version
        /// </summary>
        /// <remarks>
        /// Restore and save OneDrive document version into a packed archive (ZIP or PST).
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <param name="documentId">OneDrive document UID.</param>
        /// <param name="versionId">OneDrive document version.</param>
        /// <returns>object</returns>
        object OneDriveDocumentSaveDocumentActionByVersionId (RESTSaveOneDriveDocumentOptions body, Guid? restoreSessionId, string oneDriveId, Guid? documentId, int? versionId);

        /// <summary>
        /// Save document version
        /// </summary>
        /// <remarks>
        /// Restore and save OneDrive document version into a packed archive (ZIP or PST).
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <param name="documentId">OneDrive document UID.</param>
        /// <param name="versionId">OneDrive document version.</param>
        /// <returns>ApiResponse of object</returns>
        ApiResponse<object> OneDriveDocumentSaveDocumentActionByVersionIdWithHttpInfo (RESTSaveOneDriveDocumentOptions body, Guid? restoreSessionId, string oneDriveId, Guid? documentId, int? versionId);
        /// <summary>
        /// Send document
        /// </summary>
        /// <remarks>
        /// Restore a OneDrive document and send it to a recipient as a Microsoft Outlook message.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <param name="documentId">OneDrive document UID.</param>
        /// <returns></returns>
        void OneDriveDocumentSendDocumentAction (RESTSendAsMsgOptionsV6 body, Guid? restoreSessionId, string oneDriveId, Guid? documentId);

        /// <summary>
        /// Send document
        /// </summary>
        /// <remarks>
        /// Restore a OneDrive document and send it to a recipient as a Microsoft Outlook message.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <param name="documentId">OneDrive document UID.</param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<object> OneDriveDocumentSendDocumentActionWithHttpInfo (RESTSendAsMsgOptionsV6 body, Guid? restoreSessionId, string oneDriveId, Guid? documentId);
        /// <summary>
        /// Send document version
        /// </summary>
        /// <remarks>
        /// Restore a OneDrive document version and send it to a recipient as a Microsoft Outlook message.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <param name="documentId">OneDrive document UID.</param>
        /// <param name="versionId">OneDrive document version.</param>
        /// <returns></returns>
        void OneDriveDocumentSendDocumentActionByVersionId (RESTSendAsMsgOptionsV6 body, Guid? restoreSessionId, string oneDriveId, Guid? documentId, int? versionId);

        /// <summary>
        /// Send document version
        /// </summary>
        /// <remarks>
        /// Restore a OneDrive document version and send it to a recipient as a Microsoft Outlook message.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <param name="documentId">OneDrive document UID.</param>
        /// <param name="versionId">OneDrive document version.</param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<object> OneDriveDocumentSendDocumentActionByVersionIdWithHttpInfo (RESTSendAsMsgOptionsV6 body, Guid? restoreSessionId, string oneDriveId, Guid? documentId, int? versionId);
        /// <summary>
        /// Get OneDrive documents
        /// </summary>
        /// <remarks>
        /// Get the list of OneDrive documents/folders.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <param name="offset">Number of records to exclude from the response (optional, default to 0)</param>
        /// <param name="limit">Maximum number of records to return (optional, default to 50)</param>
        /// <param name="parentId">Parent OneDrive document item UID (optional)</param>
        /// <param name="includeFolders">When **true**, the response will contain both OneDrive documents and folders. (optional, default to false)</param>
        /// <returns>PageOfRESTItemComposed</returns>
        PageOfRESTItemComposed OneDriveDocumentGet (Guid? restoreSessionId, string oneDriveId, int? offset = null, int? limit = null, string parentId = null, bool? includeFolders = null);

        /// <summary>
        /// Get OneDrive documents
        /// </summary>
        /// <remarks>
        /// Get the list of OneDrive documents/folders.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <param name="offset">Number of records to exclude from the response (optional, default to 0)</param>
        /// <param name="limit">Maximum number of records to return (optional, default to 50)</param>
        /// <param name="parentId">Parent OneDrive document item UID (optional)</param>
        /// <param name="includeFolders">When **true**, the response will contain both OneDrive documents and folders. (optional, default to false)</param>
        /// <returns>ApiResponse of PageOfRESTItemComposed</returns>
        ApiResponse<PageOfRESTItemComposed> OneDriveDocumentGetWithHttpInfo (Guid? restoreSessionId, string oneDriveId, int? offset = null, int? limit = null, string parentId = null, bool? includeFolders = null);
        /// <summary>
        /// Get OneDrive document
        /// </summary>
        /// <remarks>
        /// Get OneDrive document information.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <param name="documentId">OneDrive document UID.</param>
        /// <returns>RESTOneDriveDocument</returns>
        RESTOneDriveDocument OneDriveDocumentGetById (Guid? restoreSessionId, string oneDriveId, Guid? documentId);

        /// <summary>
        /// Get OneDrive document
        /// </summary>
        /// <remarks>
        /// Get OneDrive document information.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <param name="documentId">OneDrive document UID.</param>
        /// <returns>ApiResponse of RESTOneDriveDocument</returns>
        ApiResponse<RESTOneDriveDocument> OneDriveDocumentGetByIdWithHttpInfo (Guid? restoreSessionId, string oneDriveId, Guid? documentId);
        /// <summary>
        /// Get OneDrive document version
        /// </summary>
        /// <remarks>
        /// Get OneDrive document version information.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <param name="documentId">OneDrive document UID.</param>
        /// <param name="versionId">OneDrive document version.</param>
        /// <returns>RESTOneDriveDocument</returns>
        RESTOneDriveDocument OneDriveDocumentGetByIdByVersionId (Guid? restoreSessionId, string oneDriveId, Guid? documentId, int? versionId);

        /// <summary>
        /// Get OneDrive document version
        /// </summary>
        /// <remarks>
        /// Get OneDrive document version information.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <param name="documentId">OneDrive document UID.</param>
        /// <param name="versionId">OneDrive document version.</param>
        /// <returns>ApiResponse of RESTOneDriveDocument</returns>
        ApiResponse<RESTOneDriveDocument> OneDriveDocumentGetByIdByVersionIdWithHttpInfo (Guid? restoreSessionId, string oneDriveId, Guid? documentId, int? versionId);
        /// <summary>
        /// Get OneDrive document versions
        /// </summary>
        /// <remarks>
        /// Get the list of OneDrive document versions.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <param name="documentId">OneDrive document UID.</param>
        /// <param name="offset">Number of records to exclude from the response (optional, default to 0)</param>
        /// <param name="limit">Maximum number of records to return (optional, default to 50)</param>
        /// <returns>PageOfRESTOneDriveDocument</returns>
        PageOfRESTOneDriveDocument OneDriveDocumentGetVersions (Guid? restoreSessionId, string oneDriveId, Guid? documentId, int? offset = null, int? limit = null);

        /// <summary>
        /// Get OneDrive document versions
        /// </summary>
        /// <remarks>
        /// Get the list of OneDrive document versions.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <param name="documentId">OneDrive document UID.</param>
        /// <param name="offset">Number of records to exclude from the response (optional, default to 0)</param>
        /// <param name="limit">Maximum number of records to return (optional, default to 50)</param>
        /// <returns>ApiResponse of PageOfRESTOneDriveDocument</returns>
        ApiResponse<PageOfRESTOneDriveDocument> OneDriveDocumentGetVersionsWithHttpInfo (Guid? restoreSessionId, string oneDriveId, Guid? documentId, int? offset = null, int? limit = null);
        /// <summary>
        /// Restore OneDrive documents to their original location
        /// </summary>
        /// <remarks>
        /// Restores OneDrive documents to their original location using Operator Restore mode.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <returns>RESTOperatorRestoreSessionResponse</returns>
        RESTOperatorRestoreSessionResponse OneDriveDocumentOperatorRestore (RESTOperatorRestoreToOriginalOneDriveDocuments body, Guid? restoreSessionId, string oneDriveId);

        /// <summary>
        /// Restore OneDrive documents to their original location
        /// </summary>
        /// <remarks>
        /// Restores OneDrive documents to their original location using Operator Restore mode.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <returns>ApiResponse of RESTOperatorRestoreSessionResponse</returns>
        ApiResponse<RESTOperatorRestoreSessionResponse> OneDriveDocumentOperatorRestoreWithHttpInfo (RESTOperatorRestoreToOriginalOneDriveDocuments body, Guid? restoreSessionId, string oneDriveId);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <summary>
        /// Save documents
        /// </summary>
        /// <remarks>
        /// Restore and save OneDrive documents into a packed archive (ZIP or PST).
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <returns>Task of object</returns>
        System.Threading.Tasks.Task<object> OneDriveDocumentSaveDocumentsActionAsync (RESTSaveDocumentsOptions body, Guid? restoreSessionId, string oneDriveId);

        /// <summary>
        /// Save documents
        /// </summary>
        /// <remarks>
        /// Restore and save OneDrive documents into a packed archive (ZIP or PST).
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <returns>Task of ApiResponse (object)</returns>
        System.Threading.Tasks.Task<ApiResponse<object>> OneDriveDocumentSaveDocumentsActionAsyncWithHttpInfo (RESTSaveDocumentsOptions body, Guid? restoreSessionId, string oneDriveId);
        /// <summary>
        /// Send documents
        /// </summary>
        /// <remarks>
        /// Restore OneDrive documents and send them to a recipient as a Microsoft Outlook message(s).
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task OneDriveDocumentSendDocumentsActionAsync (RESTSendDocumentsAsMsgOptions body, Guid? restoreSessionId, string oneDriveId);

        /// <summary>
        /// Send documents
        /// </summary>
        /// <remarks>
        /// Restore OneDrive documents and send them to a recipient as a Microsoft Outlook message(s).
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<object>> OneDriveDocumentSendDocumentsActionAsyncWithHttpInfo (RESTSendDocumentsAsMsgOptions body, Guid? restoreSessionId, string oneDriveId);
        /// <summary>
        /// Copy document
        /// </summary>
        /// <remarks>
        /// Restore and copy a OneDrive document.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <param name="documentId">OneDrive document UID.</param>
        /// <returns>Task of RESTItemRestoreStatistics</returns>
        System.Threading.Tasks.Task<RESTItemRestoreStatistics> OneDriveDocumentCopyToDocumentActionAsync (RESTCopyToDocument body, Guid? restoreSessionId, string oneDriveId, Guid? documentId);

        /// <summary>
        /// Copy document
        /// </summary>
        /// <remarks>
        /// Restore and copy a OneDrive document.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <param name="documentId">OneDrive document UID.</param>
        /// <returns>Task of ApiResponse (RESTItemRestoreStatistics)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTItemRestoreStatistics>> OneDriveDocumentCopyToDocumentActionAsyncWithHttpInfo (RESTCopyToDocument body, Guid? restoreSessionId, string oneDriveId, Guid? documentId);
        /// <summary>
        /// Copy document version
        /// </summary>
        /// <remarks>
        /// Restore and copy a OneDrive document version.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <param name="documentId">OneDrive document UID.</param>
        /// <param name="versionId">OneDrive document version.</param>
        /// <returns>Task of RESTItemRestoreStatistics</returns>
        System.Threading.Tasks.Task<RESTItemRestoreStatistics> OneDriveDocumentCopyToDocumentActionByVersionIdAsync (RESTCopyToDocument body, Guid? restoreSessionId, string oneDriveId, Guid? documentId, int? versionId);

        /// <summary>
        /// Copy document version
        /// </summary>
        /// <remarks>
        /// Restore and copy a OneDrive document version.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <param name="documentId">OneDrive document UID.</param>
        /// <param name="versionId">OneDrive document version.</param>
        /// <returns>Task of ApiResponse (RESTItemRestoreStatistics)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTItemRestoreStatistics>> OneDriveDocumentCopyToDocumentActionByVersionIdAsyncWithHttpInfo (RESTCopyToDocument body, Guid? restoreSessionId, string oneDriveId, Guid? documentId, int? versionId);
        /// <summary>
        /// Copy documents
        /// </summary>
        /// <remarks>
        /// Restore and copy OneDrive documents.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <returns>Task of RESTItemRestoreStatistics</returns>
        System.Threading.Tasks.Task<RESTItemRestoreStatistics> OneDriveDocumentCopyToDocumentsActionAsync (RestCopyToDocuments body, Guid? restoreSessionId, string oneDriveId);

        /// <summary>
        /// Copy documents
        /// </summary>
        /// <remarks>
        /// Restore and copy OneDrive documents.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <returns>Task of ApiResponse (RESTItemRestoreStatistics)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTItemRestoreStatistics>> OneDriveDocumentCopyToDocumentsActionAsyncWithHttpInfo (RestCopyToDocuments body, Guid? restoreSessionId, string oneDriveId);
        /// <summary>
        /// Restore document
        /// </summary>
        /// <remarks>
        /// Restore a OneDrive document.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <param name="documentId">OneDrive document UID.</param>
        /// <returns>Task of RESTItemRestoreStatistics</returns>
        System.Threading.Tasks.Task<RESTItemRestoreStatistics> OneDriveDocumentRestoreDocumentActionAsync (RESTRestoreToOriginal body, Guid? restoreSessionId, string oneDriveId, Guid? documentId);

        /// <summary>
        /// Restore document
        /// </summary>
        /// <remarks>
        /// Restore a OneDrive document.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <param name="documentId">OneDrive document UID.</param>
        /// <returns>Task of ApiResponse (RESTItemRestoreStatistics)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTItemRestoreStatistics>> OneDriveDocumentRestoreDocumentActionAsyncWithHttpInfo (RESTRestoreToOriginal body, Guid? restoreSessionId, string oneDriveId, Guid? documentId);
        /// <summary>
        /// Restore document version
        /// </summary>
        /// <remarks>
        /// Restore a OneDrive document version.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <param name="documentId">OneDrive document UID.</param>
        /// <param name="versionId">OneDrive document version.</param>
        /// <returns>Task of RESTItemRestoreStatistics</returns>
        System.Threading.Tasks.Task<RESTItemRestoreStatistics> OneDriveDocumentRestoreDocumentActionByVersionIdAsync (RESTRestoreToOriginal body, Guid? restoreSessionId, string oneDriveId, Guid? documentId, int? versionId);

        /// <summary>
        /// Restore document version
        /// </summary>
        /// <remarks>
        /// Restore a OneDrive document version.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <param name="documentId">OneDrive document UID.</param>
        /// <param name="versionId">OneDrive document version.</param>
        /// <returns>Task of ApiResponse (RESTItemRestoreStatistics)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTItemRestoreStatistics>> OneDriveDocumentRestoreDocumentActionByVersionIdAsyncWithHttpInfo (RESTRestoreToOriginal body, Guid? restoreSessionId, string oneDriveId, Guid? documentId, int? versionId);
        /// <summary>
        /// Restore documents
        /// </summary>
        /// <remarks>
        /// Restore OneDrive documents.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <returns>Task of RESTItemRestoreStatistics</returns>
        System.Threading.Tasks.Task<RESTItemRestoreStatistics> OneDriveDocumentRestoreDocumentsActionAsync (RESTRestoreToOriginalDocuments body, Guid? restoreSessionId, string oneDriveId);

        /// <summary>
        /// Restore documents
        /// </summary>
        /// <remarks>
        /// Restore OneDrive documents.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <returns>Task of ApiResponse (RESTItemRestoreStatistics)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTItemRestoreStatistics>> OneDriveDocumentRestoreDocumentsActionAsyncWithHttpInfo (RESTRestoreToOriginalDocuments body, Guid? restoreSessionId, string oneDriveId);
        /// <summary>
        /// Save document
        /// </summary>
        /// <remarks>
        /// Restore and save OneDrive document into a packed archive (ZIP or PST).
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <param name="documentId">OneDrive document UID.</param>
        /// <returns>Task of object</returns>
        System.Threading.Tasks.Task<object> OneDriveDocumentSaveDocumentActionAsync (RESTSaveOneDriveDocumentOptions body, Guid? restoreSessionId, string oneDriveId, Guid? documentId);

        /// <summary>
        /// Save document
        /// </summary>
        /// <remarks>
        /// Restore and save OneDrive document into a packed archive (ZIP or PST).
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <param name="documentId">OneDrive document UID.</param>
        /// <returns>Task of ApiResponse (object)</returns>
        System.Threading.Tasks.Task<ApiResponse<object>> OneDriveDocumentSaveDocumentActionAsyncWithHttpInfo (RESTSaveOneDriveDocumentOptions body, Guid? restoreSessionId, string oneDriveId, Guid? documentId);
        /// <summary>
        /// Save document version
        /// </summary>
        /// <remarks>
        /// Restore and save OneDrive document version into a packed archive (ZIP or PST).
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <param name="documentId">OneDrive document UID.</param>
        /// <param name="versionId">OneDrive document version.</param>
        /// <returns>Task of object</returns>
        System.Threading.Tasks.Task<object> OneDriveDocumentSaveDocumentActionByVersionIdAsync (RESTSaveOneDriveDocumentOptions body, Guid? restoreSessionId, string oneDriveId, Guid? documentId, int? versionId);

        /// <summary>
        /// Save document version
        /// </summary>
        /// <remarks>
        /// Restore and save OneDrive document version into a packed archive (ZIP or PST).
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <param name="documentId">OneDrive document UID.</param>
        /// <param name="versionId">OneDrive document version.</param>
        /// <returns>Task of ApiResponse (object)</returns>
        System.Threading.Tasks.Task<ApiResponse<object>> OneDriveDocumentSaveDocumentActionByVersionIdAsyncWithHttpInfo (RESTSaveOneDriveDocumentOptions body, Guid? restoreSessionId, string oneDriveId, Guid? documentId, int? versionId);
        /// <summary>
        /// Send document
        /// </summary>
        /// <remarks>
        /// Restore a OneDrive document and send it to a recipient as a Microsoft Outlook message.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <param name="documentId">OneDrive document UID.</param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task OneDriveDocumentSendDocumentActionAsync (RESTSendAsMsgOptionsV6 body, Guid? restoreSessionId, string oneDriveId, Guid? documentId);

        /// <summary>
        /// Send document
        /// </summary>
        /// <remarks>
        /// Restore a OneDrive document and send it to a recipient as a Microsoft Outlook message.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <param name="documentId">OneDrive document UID.</param>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<object>> OneDriveDocumentSendDocumentActionAsyncWithHttpInfo (RESTSendAsMsgOptionsV6 body, Guid? restoreSessionId, string oneDriveId, Guid? documentId);
        /// <summary>
        /// Send document version
        /// </summary>
        /// <remarks>
        /// Restore a OneDrive document version and send it to a recipient as a Microsoft Outlook message.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <param name="documentId">OneDrive document UID.</param>
        /// <param name="versionId">OneDrive document version.</param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task OneDriveDocumentSendDocumentActionByVersionIdAsync (RESTSendAsMsgOptionsV6 body, Guid? restoreSessionId, string oneDriveId, Guid? documentId, int? versionId);

        /// <summary>
        /// Send document version
        /// </summary>
        /// <remarks>
        /// Restore a OneDrive document version and send it to a recipient as a Microsoft Outlook message.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <param name="documentId">OneDrive document UID.</param>
        /// <param name="versionId">OneDrive document version.</param>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<object>> OneDriveDocumentSendDocumentActionByVersionIdAsyncWithHttpInfo (RESTSendAsMsgOptionsV6 body, Guid? restoreSessionId, string oneDriveId, Guid? documentId, int? versionId);
        /// <summary>
        /// Get OneDrive documents
        /// </summary>
        /// <remarks>
        /// Get the list of OneDrive documents/folders.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <param name="offset">Number of records to exclude from the response (optional, default to 0)</param>
        /// <param name="limit">Maximum number of records to return (optional, default to 50)</param>
        /// <param name="parentId">Parent OneDrive document item UID (optional)</param>
        /// <param name="includeFolders">When **true**, the response will contain both OneDrive documents and folders. (optional, default to false)</param>
        /// <returns>Task of PageOfRESTItemComposed</returns>
        System.Threading.Tasks.Task<PageOfRESTItemComposed> OneDriveDocumentGetAsync (Guid? restoreSessionId, string oneDriveId, int? offset = null, int? limit = null, string parentId = null, bool? includeFolders = null);

        /// <summary>
        /// Get OneDrive documents
        /// </summary>
        /// <remarks>
        /// Get the list of OneDrive documents/folders.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <param name="offset">Number of records to exclude from the response (optional, default to 0)</param>
        /// <param name="limit">Maximum number of records to return (optional, default to 50)</param>
        /// <param name="parentId">Parent OneDrive document item UID (optional)</param>
        /// <param name="includeFolders">When **true**, the response will contain both OneDrive documents and folders. (optional, default to false)</param>
        /// <returns>Task of ApiResponse (PageOfRESTItemComposed)</returns>
        System.Threading.Tasks.Task<ApiResponse<PageOfRESTItemComposed>> OneDriveDocumentGetAsyncWithHttpInfo (Guid? restoreSessionId, string oneDriveId, int? offset = null, int? limit = null, string parentId = null, bool? includeFolders = null);
        /// <summary>
        /// Get OneDrive document
        /// </summary>
        /// <remarks>
        /// Get OneDrive document information.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <param name="documentId">OneDrive document UID.</param>
        /// <returns>Task of RESTOneDriveDocument</returns>
        System.Threading.Tasks.Task<RESTOneDriveDocument> OneDriveDocumentGetByIdAsync (Guid? restoreSessionId, string oneDriveId, Guid? documentId);

        /// <summary>
        /// Get OneDrive document
        /// </summary>
        /// <remarks>
        /// Get OneDrive document information.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <param name="documentId">OneDrive document UID.</param>
        /// <returns>Task of ApiResponse (RESTOneDriveDocument)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTOneDriveDocument>> OneDriveDocumentGetByIdAsyncWithHttpInfo (Guid? restoreSessionId, string oneDriveId, Guid? documentId);
        /// <summary>
        /// Get OneDrive document version
        /// </summary>
        /// <remarks>
        /// Get OneDrive document version information.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <param name="documentId">OneDrive document UID.</param>
        /// <param name="versionId">OneDrive document version.</param>
        /// <returns>Task of RESTOneDriveDocument</returns>
        System.Threading.Tasks.Task<RESTOneDriveDocument> OneDriveDocumentGetByIdByVersionIdAsync (Guid? restoreSessionId, string oneDriveId, Guid? documentId, int? versionId);

        /// <summary>
        /// Get OneDrive document version
        /// </summary>
        /// <remarks>
        /// Get OneDrive document version information.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <param name="documentId">OneDrive document UID.</param>
        /// <param name="versionId">OneDrive document version.</param>
        /// <returns>Task of ApiResponse (RESTOneDriveDocument)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTOneDriveDocument>> OneDriveDocumentGetByIdByVersionIdAsyncWithHttpInfo (Guid? restoreSessionId, string oneDriveId, Guid? documentId, int? versionId);
        /// <summary>
        /// Get OneDrive document versions
        /// </summary>
        /// <remarks>
        /// Get the list of OneDrive document versions.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <param name="documentId">OneDrive document UID.</param>
        /// <param name="offset">Number of records to exclude from the response (optional, default to 0)</param>
        /// <param name="limit">Maximum number of records to return (optional, default to 50)</param>
        /// <returns>Task of PageOfRESTOneDriveDocument</returns>
        System.Threading.Tasks.Task<PageOfRESTOneDriveDocument> OneDriveDocumentGetVersionsAsync (Guid? restoreSessionId, string oneDriveId, Guid? documentId, int? offset = null, int? limit = null);

        /// <summary>
        /// Get OneDrive document versions
        /// </summary>
        /// <remarks>
        /// Get the list of OneDrive document versions.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <param name="documentId">OneDrive document UID.</param>
        /// <param name="offset">Number of records to exclude from the response (optional, default to 0)</param>
        /// <param name="limit">Maximum number of records to return (optional, default to 50)</param>
        /// <returns>Task of ApiResponse (PageOfRESTOneDriveDocument)</returns>
        System.Threading.Tasks.Task<ApiResponse<PageOfRESTOneDriveDocument>> OneDriveDocumentGetVersionsAsyncWithHttpInfo (Guid? restoreSessionId, string oneDriveId, Guid? documentId, int? offset = null, int? limit = null);
        /// <summary>
        /// Restore OneDrive documents to their original location
        /// </summary>
        /// <remarks>
        /// Restores OneDrive documents to their original location using Operator Restore mode.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <returns>Task of RESTOperatorRestoreSessionResponse</returns>
        System.Threading.Tasks.Task<RESTOperatorRestoreSessionResponse> OneDriveDocumentOperatorRestoreAsync (RESTOperatorRestoreToOriginalOneDriveDocuments body, Guid? restoreSessionId, string oneDriveId);

        /// <summary>
        /// Restore OneDrive documents to their original location
        /// </summary>
        /// <remarks>
        /// Restores OneDrive documents to their original location using Operator Restore mode.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"></param>
        /// <param name="restoreSessionId">Restore session UID.</param>
        /// <param name="oneDriveId">OneDrive site UID.</param>
        /// <returns>Task of ApiResponse (RESTOperatorRestoreSessionResponse)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTOperatorRestoreSessionResponse>> OneDriveDocumentOperatorRestoreAsyncWithHttpInfo (RESTOperatorRestoreToOriginalOneDriveDocuments body, Guid? restoreSessionId, string oneDriveId);
        #endregion Asynchronous Operations
    }
}
