using System;
using RestSharp;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface ISharePointDocumentApi : IApiAccessor
    {
        #region Synchronous Operations
        /// <summary>
        /// Returns a list of SharePoint documents or folders
        /// </summary>
        /// <remarks>
        /// Returns a list of SharePoint documents or folders.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <param name="offset">Set the response offset relative to the start of the collection. (optional)</param>
        /// <param name="limit">Limit the number of records in the response. (optional)</param>
        /// <param name="parentId">A folder ID (optional)</param>
        /// <param name="includeFolders">If &#x3D;false the response will contain only documents. (optional, default to true)</param>
        /// <returns>PageOfRESTItemComposed</returns>
        PageOfRESTItemComposed SharePointDocumentGet (Guid? restoreSessionId, string siteId, int? offset = null, int? limit = null, string parentId = null, bool? includeFolders = null);

        /// <summary>
        /// Returns a list of SharePoint documents or folders
        /// </summary>
        /// <remarks>
        /// Returns a list of SharePoint documents or folders.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <param name="offset">Set the response offset relative to the start of the collection. (optional)</param>
        /// <param name="limit">Limit the number of records in the response. (optional)</param>
        /// <param name="parentId">A folder ID (optional)</param>
        /// <param name="includeFolders">If &#x3D;false the response will contain only documents. (optional, default to true)</param>
        /// <returns>ApiResponse of PageOfRESTItemComposed</returns>
        ApiResponse<PageOfRESTItemComposed> SharePointDocumentGetWithHttpInfo (Guid? restoreSessionId, string siteId, int? offset = null, int? limit = null, string parentId = null, bool? includeFolders = null);
        /// <summary>
        /// Returns an information about a specified SharePoint document.
        /// </summary>
        /// <remarks>
        /// Returns an information about a specified SharePoint document.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <param name="documentId">A document ID</param>
        /// <returns>RESTSharePointDocument</returns>
        RESTSharePointDocument SharePointDocumentGetById (Guid? restoreSessionId, string siteId, string documentId);

        /// <summary>
        /// Returns an information about a specified SharePoint document.
        /// </summary>
        /// <remarks>
        /// Returns an information about a specified SharePoint document.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <param name="documentId">A document ID</param>
        /// <returns>ApiResponse of RESTSharePointDocument</returns>
        ApiResponse<RESTSharePointDocument> SharePointDocumentGetByIdWithHttpInfo (Guid? restoreSessionId, string siteId, string documentId);
        /// <summary>
        /// Returns information about a specified SharePoint document version. 
        /// </summary>
        /// <remarks>
        /// Returns information about a specified SharePoint document version. 
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <param name="documentId">A document ID</param>
        /// <param name="versionId">A SharePoint document version ID</param>
        /// <returns>RESTSharePointDocument</returns>
        RESTSharePointDocument SharePointDocumentGetByIdByVersionId (Guid? restoreSessionId, string siteId, string documentId, int? versionId);

        /// <summary>
        /// Returns information about a specified SharePoint document version. 
        /// </summary>
        /// <remarks>
        /// Returns information about a specified SharePoint document version. 
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <param name="documentId">A document ID</param>
        /// <param name="versionId">A SharePoint document version ID</param>
        /// <returns>ApiResponse of RESTSharePointDocument</returns>
        ApiResponse<RESTSharePointDocument> SharePointDocumentGetByIdByVersionIdWithHttpInfo (Guid? restoreSessionId, string siteId, string documentId, int? versionId);
        /// <summary>
        /// Returns a list of document or folder versions
        /// </summary>
        /// <remarks>
        /// Returns a list of document or folder versions
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <param name="documentId">A document ID</param>
        /// <param name="offset">Set the response offset relative to the start of the collection. (optional)</param>
        /// <param name="limit">Limit the number of records in the response. (optional)</param>
        /// <returns>PageOfRESTSharePointDocument</returns>
        PageOfRESTSharePointDocument SharePointDocumentGetVersions (Guid? restoreSessionId, string siteId, string documentId, int? offset = null, int? limit = null);

        /// <summary>
        /// Returns a list of document or folder versions
        /// </summary>
        /// <remarks>
        /// Returns a list of document or folder versions
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <param name="documentId">A document ID</param>
        /// <param name="offset">Set the response offset relative to the start of the collection. (optional)</param>
        /// <param name="limit">Limit the number of records in the response. (optional)</param>
        /// <returns>ApiResponse of PageOfRESTSharePointDocument</returns>
        ApiResponse<PageOfRESTSharePointDocument> SharePointDocumentGetVersionsWithHttpInfo (Guid? restoreSessionId, string siteId, string documentId, int? offset = null, int? limit = null);
        /// <summary>
        /// Adds SharePoint documents to a Veeam Explorer restore session.
        /// </summary>
        /// <remarks>
        /// Adds SharePoint documents to a Veeam Explorer restore session.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Operator restore settings.</param>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <returns>RESTOperatorRestoreSessionResponse</returns>
        RESTOperatorRestoreSessionResponse SharePointDocumentOperatorRestore (RESTOperatorRestoreSharePointDocumentsConfig body, Guid? restoreSessionId, string siteId);

        /// <summary>
        /// Adds SharePoint documents to a Veeam Explorer restore session.
        /// </summary>
        /// <remarks>
        /// Adds SharePoint documents to a Veeam Explorer restore session.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Operator restore settings.</param>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <returns>ApiResponse of RESTOperatorRestoreSessionResponse</returns>
        ApiResponse<RESTOperatorRestoreSessionResponse> SharePointDocumentOperatorRestoreWithHttpInfo (RESTOperatorRestoreSharePointDocumentsConfig body, Guid? restoreSessionId, string siteId);
        /// <summary>
        /// Restores a SharePoint document or folder to the original location.
        /// </summary>
        /// <remarks>
        /// Restores a SharePoint document or folder to the original location.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Restoring settings.</param>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <param name="documentId">A document ID</param>
        /// <returns>RESTItemRestoreStatistics</returns>
        RESTItemRestoreStatistics SharePointDocumentRestoreDocumentAction (RESTRestoreItemConfig body, Guid? restoreSessionId, string siteId, string documentId);

        /// <summary>
        /// Restores a SharePoint document or folder to the original location.
        /// </summary>
        /// <remarks>
        /// Restores a SharePoint document or folder to the original location.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Restoring settings.</param>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <param name="documentId">A document ID</param>
        /// <returns>ApiResponse of RESTItemRestoreStatistics</returns>
        ApiResponse<RESTItemRestoreStatistics> SharePointDocumentRestoreDocumentActionWithHttpInfo (RESTRestoreItemConfig body, Guid? restoreSessionId, string siteId, string documentId);
        /// <summary>
        /// Restores a SharePoint document version to the original location. 
        /// </summary>
        /// <remarks>
        /// Restores a SharePoint document version to the original location. 
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Restoring settings.</param>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <param name="documentId">A document ID</param>
        /// <param name="versionId">A SharePoint document version ID</param>
        /// <returns>RESTItemRestoreStatistics</returns>
        RESTItemRestoreStatistics SharePointDocumentRestoreDocumentActionByVersionId (RESTRestoreItemConfig body, Guid? restoreSessionId, string siteId, string documentId, int? versionId);

        /// <summary>
        /// Restores a SharePoint document version to the original location. 
        /// </summary>
        /// <remarks>
        /// Restores a SharePoint document version to the original location. 
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Restoring settings.</param>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <param name="documentId">A document ID</param>
        /// <param name="versionId">A SharePoint document version ID</param>
        /// <returns>ApiResponse of RESTItemRestoreStatistics</returns>
        ApiResponse<RESTItemRestoreStatistics> SharePointDocumentRestoreDocumentActionByVersionIdWithHttpInfo (RESTRestoreItemConfig body, Guid? restoreSessionId, string siteId, string documentId, int? versionId);
        /// <summary>
        /// Restores a SharePoint document version to the specified location. 
        /// </summary>
        /// <remarks>
        /// Restores a SharePoint document version to the specified location. 
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Restoring settings.</param>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <param name="documentId">A document ID</param>
        /// <param name="versionId">A SharePoint document version ID</param>
        /// <returns>RESTItemRestoreStatistics</returns>
        RESTItemRestoreStatistics SharePointDocumentRestoreDocumentActionByVersionIdTo (RESTRestoreToItemConfig body, Guid? restoreSessionId, string siteId, string documentId, int? versionId);

        /// <summary>
        /// Restores a SharePoint document version to the specified location. 
        /// </summary>
        /// <remarks>
        /// Restores a SharePoint document version to the specified location. 
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Restoring settings.</param>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <param name="documentId">A document ID</param>
        /// <param name="versionId">A SharePoint document version ID</param>
        /// <returns>ApiResponse of RESTItemRestoreStatistics</returns>
        ApiResponse<RESTItemRestoreStatistics> SharePointDocumentRestoreDocumentActionByVersionIdToWithHttpInfo (RESTRestoreToItemConfig body, Guid? restoreSessionId, string siteId, string documentId, int? versionId);
        /// <summary>
        /// Restores a SharePoint document or folder to the specified location.
        /// </summary>
        /// <remarks>
        /// Restores a SharePoint document or folder to the specified location.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Restoring settings.</param>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <param name="documentId">A document ID</param>
        /// <returns>RESTItemRestoreStatistics</returns>
        RESTItemRestoreStatistics SharePointDocumentRestoreDocumentActionTo (RESTRestoreToItemConfig body, Guid? restoreSessionId, string siteId, string documentId);

        /// <summary>
        /// Restores a SharePoint document or folder to the specified location.
        /// </summary>
        /// <remarks>
        /// Restores a SharePoint document or folder to the specified location.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Restoring settings.</param>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <param name="documentId">A document ID</param>
        /// <returns>ApiResponse of RESTItemRestoreStatistics</returns>
        ApiResponse<RESTItemRestoreStatistics> SharePointDocumentRestoreDocumentActionToWithHttpInfo (RESTRestoreToItemConfig body, Guid? restoreSessionId, string siteId, string documentId);
        /// <summary>
        /// Restores multiple SharePoint documents or folders to the original location.
        /// </summary>
        /// <remarks>
        /// Restores multiple SharePoint documents or folders to the original location.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Restoring settings.</param>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <returns>RESTItemRestoreStatistics</returns>
        RESTItemRestoreStatistics SharePointDocumentRestoreDocumentsAction (RESTRestoreDocumentsConfig body, Guid? restoreSessionId, string siteId);

        /// <summary>
        /// Restores multiple SharePoint documents or folders to the original location.
        /// </summary>
        /// <remarks>
        /// Restores multiple SharePoint documents or folders to the original location.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Restoring settings.</param>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <returns>ApiResponse of RESTItemRestoreStatistics</returns>
        ApiResponse<RESTItemRestoreStatistics> SharePointDocumentRestoreDocumentsActionWithHttpInfo (RESTRestoreDocumentsConfig body, Guid? restoreSessionId, string siteId);
        /// <summary>
        /// Restores multiple SharePoint documents or folders to the specified location.
        /// </summary>
        /// <remarks>
        /// Restores multiple SharePoint documents or folders to the specified location.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Restoring settings.</param>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <returns>RESTItemRestoreStatistics</returns>
        RESTItemRestoreStatistics SharePointDocumentRestoreDocumentsActionTo (RESTRestoreToDocumentsConfig body, Guid? restoreSessionId, string siteId);

        /// <summary>
        /// Restores multiple SharePoint documents or folders to the specified location.
        /// </summary>
        /// <remarks>
        /// Restores multiple SharePoint documents or folders to the specified location.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Restoring settings.</param>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <returns>ApiResponse of RESTItemRestoreStatistics</returns>
        ApiResponse<RESTItemRestoreStatistics> SharePointDocumentRestoreDocumentsActionToWithHttpInfo (RESTRestoreToDocumentsConfig body, Guid? restoreSessionId, string siteId);
        /// <summary>
        /// Saves the specified SharePoint document to a ZIP file. 
        /// </summary>
        /// <remarks>
        /// Saves the specified SharePoint document to a ZIP file.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Export settings.</param>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <param name="documentId">A document ID</param>
        /// <returns>Object</returns>
        Object SharePointDocumentSaveDocumentAction (RESTSaveSharePointDocumentOptions body, Guid? restoreSessionId, string siteId, string documentId);

        /// <summary>
        /// Saves the specified SharePoint document to a ZIP file. 
        /// </summary>
        /// <remarks>
        /// Saves the specified SharePoint document to a ZIP file.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Export settings.</param>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <param name="documentId">A document ID</param>
        /// <returns>ApiResponse of Object</returns>
        ApiResponse<Object> SharePointDocumentSaveDocumentActionWithHttpInfo (RESTSaveSharePointDocumentOptions body, Guid? restoreSessionId, string siteId, string documentId);
        /// <summary>
        /// Saves the specified SharePoint document version to a ZIP file.
        /// </summary>
        /// <remarks>
        /// Saves the specified SharePoint document version to a ZIP file.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Export settings.</param>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <param name="documentId">A document ID</param>
        /// <param name="versionId">A SharePoint document version ID</param>
        /// <returns>Object</returns>
        Object SharePointDocumentSaveDocumentActionByVersionId (RESTSaveSharePointDocumentOptions body, Guid? restoreSessionId, string siteId, string documentId, int? versionId);

        /// <summary>
        /// Saves the specified SharePoint document version to a ZIP file.
        /// </summary>
        /// <remarks>
        /// Saves the specified SharePoint document version to a ZIP file.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Export settings.</param>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <param name="documentId">A document ID</param>
        /// <param name="versionId">A SharePoint document version ID</param>
        /// <returns>ApiResponse of Object</returns>
        ApiResponse<Object> SharePointDocumentSaveDocumentActionByVersionIdWithHttpInfo (RESTSaveSharePointDocumentOptions body, Guid? restoreSessionId, string siteId, string documentId, int? versionId);
        /// <summary>
        /// Saves SharePoint documents or folders to a ZIP file.
        /// </summary>
        /// <remarks>
        /// Saves SharePoint documents or folders to a ZIP file.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Export settings.</param>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <returns>Object</returns>
        Object SharePointDocumentSaveDocumentsAction (RESTSharePointSaveDocumentsOptions body, Guid? restoreSessionId, string siteId);

        /// <summary>
        /// Saves SharePoint documents or folders to a ZIP file.
        /// </summary>
        /// <remarks>
        /// Saves SharePoint documents or folders to a ZIP file.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Export settings.</param>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <returns>ApiResponse of Object</returns>
        ApiResponse<Object> SharePointDocumentSaveDocumentsActionWithHttpInfo (RESTSharePointSaveDocumentsOptions body, Guid? restoreSessionId, string siteId);
        /// <summary>
        /// Sends the specified SharePoint document as an email message of the .msg format.
        /// </summary>
        /// <remarks>
        /// Sends the specified SharePoint document as an email message of the .msg format.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Sending settings.</param>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <param name="documentId">A document ID</param>
        /// <returns></returns>
        void SharePointDocumentSendDocumentAction (RESTSendAsMsgOptionsV6 body, Guid? restoreSessionId, string siteId, string documentId);

        /// <summary>
        /// Sends the specified SharePoint document as an email message of the .msg format.
        /// </summary>
        /// <remarks>
        /// Sends the specified SharePoint document as an email message of the .msg format.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Sending settings.</param>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <param name="documentId">A document ID</param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<Object> SharePointDocumentSendDocumentActionWithHttpInfo (RESTSendAsMsgOptionsV6 body, Guid? restoreSessionId, string siteId, string documentId);
        /// <summary>
        /// Sends the specified SharePoint document version as an email message of the .msg format.
        /// </summary>
        /// <remarks>
        /// Sends the specified SharePoint document version as an email message of the .msg format. 
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Sending settings.</param>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <param name="documentId">A document ID</param>
        /// <param name="versionId">A SharePoint document version ID</param>
        /// <returns></returns>
        void SharePointDocumentSendDocumentActionByVersionId (RESTSendAsMsgOptionsV6 body, Guid? restoreSessionId, string siteId, string documentId, int? versionId);

        /// <summary>
        /// Sends the specified SharePoint document version as an email message of the .msg format.
        /// </summary>
        /// <remarks>
        /// Sends the specified SharePoint document version as an email message of the .msg format. 
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Sending settings.</param>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <param name="documentId">A document ID</param>
        /// <param name="versionId">A SharePoint document version ID</param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<Object> SharePointDocumentSendDocumentActionByVersionIdWithHttpInfo (RESTSendAsMsgOptionsV6 body, Guid? restoreSessionId, string siteId, string documentId, int? versionId);
        /// <summary>
        /// Sends the specified SharePoint documents or folders as an email message of the .msg format.
        /// </summary>
        /// <remarks>
        /// Sends the specified SharePoint documents or folders as an email message of the .msg format. 
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Sending settings.</param>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <returns></returns>
        void SharePointDocumentSendDocumentsAction (RESTSharePointSendDocumentsAsMsgOptions body, Guid? restoreSessionId, string siteId);

        /// <summary>
        /// Sends the specified SharePoint documents or folders as an email message of the .msg format.
        /// </summary>
        /// <remarks>
        /// Sends the specified SharePoint documents or folders as an email message of the .msg format. 
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Sending settings.</param>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<Object> SharePointDocumentSendDocumentsActionWithHttpInfo (RESTSharePointSendDocumentsAsMsgOptions body, Guid? restoreSessionId, string siteId);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <summary>
        /// Returns a list of SharePoint documents or folders
        /// </summary>
        /// <remarks>
        /// Returns a list of SharePoint documents or folders.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <param name="offset">Set the response offset relative to the start of the collection. (optional)</param>
        /// <param name="limit">Limit the number of records in the response. (optional)</param>
        /// <param name="parentId">A folder ID (optional)</param>
        /// <param name="includeFolders">If &#x3D;false the response will contain only documents. (optional, default to true)</param>
        /// <returns>Task of PageOfRESTItemComposed</returns>
        System.Threading.Tasks.Task<PageOfRESTItemComposed> SharePointDocumentGetAsync (Guid? restoreSessionId, string siteId, int? offset = null, int? limit = null, string parentId = null, bool? includeFolders = null);

        /// <summary>
        /// Returns a list of SharePoint documents or folders
        /// </summary>
        /// <remarks>
        /// Returns a list of SharePoint documents or folders.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <param name="offset">Set the response offset relative to the start of the collection. (optional)</param>
        /// <param name="limit">Limit the number of records in the response. (optional)</param>
        /// <param name="parentId">A folder ID (optional)</param>
        /// <param name="includeFolders">If &#x3D;false the response will contain only documents. (optional, default to true)</param>
        /// <returns>Task of ApiResponse (PageOfRESTItemComposed)</returns>
        System.Threading.Tasks.Task<ApiResponse<PageOfRESTItemComposed>> SharePointDocumentGetAsyncWithHttpInfo (Guid? restoreSessionId, string siteId, int? offset = null, int? limit = null, string parentId = null, bool? includeFolders = null);
        /// <summary>
        /// Returns an information about a specified SharePoint document.
        /// </summary>
        /// <remarks>
        /// Returns an information about a specified SharePoint document.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <param name="documentId">A document ID</param>
        /// <returns>Task of RESTSharePointDocument</returns>
        System.Threading.Tasks.Task<RESTSharePointDocument> SharePointDocumentGetByIdAsync (Guid? restoreSessionId, string siteId, string documentId);

        /// <summary>
        /// Returns an information about a specified SharePoint document.
        /// </summary>
        /// <remarks>
        /// Returns an information about a specified SharePoint document.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <param name="documentId">A document ID</param>
        /// <returns>Task of ApiResponse (RESTSharePointDocument)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTSharePointDocument>> SharePointDocumentGetByIdAsyncWithHttpInfo (Guid? restoreSessionId, string siteId, string documentId);
        /// <summary>
        /// Returns information about a specified SharePoint document version. 
        /// </summary>
        /// <remarks>
        /// Returns information about a specified SharePoint document version. 
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <param name="documentId">A document ID</param>
        /// <param name="versionId">A SharePoint document version ID</param>
        /// <returns>Task of RESTSharePointDocument</returns>
        System.Threading.Tasks.Task<RESTSharePointDocument> SharePointDocumentGetByIdByVersionIdAsync (Guid? restoreSessionId, string siteId, string documentId, int? versionId);

        /// <summary>
        /// Returns information about a specified SharePoint document version. 
        /// </summary>
        /// <remarks>
        /// Returns information about a specified SharePoint document version. 
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <param name="documentId">A document ID</param>
        /// <param name="versionId">A SharePoint document version ID</param>
        /// <returns>Task of ApiResponse (RESTSharePointDocument)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTSharePointDocument>> SharePointDocumentGetByIdByVersionIdAsyncWithHttpInfo (Guid? restoreSessionId, string siteId, string documentId, int? versionId);
        /// <summary>
        /// Returns a list of document or folder versions
        /// </summary>
        /// <remarks>
        /// Returns a list of document or folder versions
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <param name="documentId">A document ID</param>
        /// <param name="offset">Set the response offset relative to the start of the collection. (optional)</param>
        /// <param name="limit">Limit the number of records in the response. (optional)</param>
        /// <returns>Task of PageOfRESTSharePointDocument</returns>
        System.Threading.Tasks.Task<PageOfRESTSharePointDocument> SharePointDocumentGetVersionsAsync (Guid? restoreSessionId, string siteId, string documentId, int? offset = null, int? limit = null);

        /// <summary>
        /// Returns a list of document or folder versions
        /// </summary>
        /// <remarks>
        /// Returns a list of document or folder versions
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <param name="documentId">A document ID</param>
        /// <param name="offset">Set the response offset relative to the start of the collection. (optional)</param>
        /// <param name="limit">Limit the number of records in the response. (optional)</param>
        /// <returns>Task of ApiResponse (PageOfRESTSharePointDocument)</returns>
        System.Threading.Tasks.Task<ApiResponse<PageOfRESTSharePointDocument>> SharePointDocumentGetVersionsAsyncWithHttpInfo (Guid? restoreSessionId, string siteId, string documentId, int? offset = null, int? limit = null);
        /// <summary>
        /// Adds SharePoint documents to a Veeam Explorer restore session.
        /// </summary>
        /// <remarks>
        /// Adds SharePoint documents to a Veeam Explorer restore session.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Operator restore settings.</param>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <returns>Task of RESTOperatorRestoreSessionResponse</returns>
        System.Threading.Tasks.Task<RESTOperatorRestoreSessionResponse> SharePointDocumentOperatorRestoreAsync (RESTOperatorRestoreSharePointDocumentsConfig body, Guid? restoreSessionId, string siteId);

        /// <summary>
        /// Adds SharePoint documents to a Veeam Explorer restore session.
        /// </summary>
        /// <remarks>
        /// Adds SharePoint documents to a Veeam Explorer restore session.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Operator restore settings.</param>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <returns>Task of ApiResponse (RESTOperatorRestoreSessionResponse)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTOperatorRestoreSessionResponse>> SharePointDocumentOperatorRestoreAsyncWithHttpInfo (RESTOperatorRestoreSharePointDocumentsConfig body, Guid? restoreSessionId, string siteId);
        /// <summary>
        /// Restores a SharePoint document or folder to the original location.
        /// </summary>
        /// <remarks>
        /// Restores a SharePoint document or folder to the original location.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Restoring settings.</param>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <param name="documentId">A document ID</param>
        /// <returns>Task of RESTItemRestoreStatistics</returns>
        System.Threading.Tasks.Task<RESTItemRestoreStatistics> SharePointDocumentRestoreDocumentActionAsync (RESTRestoreItemConfig body, Guid? restoreSessionId, string siteId, string documentId);

        /// <summary>
        /// Restores a SharePoint document or folder to the original location.
        /// </summary>
        /// <remarks>
        /// Restores a SharePoint document or folder to the original location.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Restoring settings.</param>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <param name="documentId">A document ID</param>
        /// <returns>Task of ApiResponse (RESTItemRestoreStatistics)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTItemRestoreStatistics>> SharePointDocumentRestoreDocumentActionAsyncWithHttpInfo (RESTRestoreItemConfig body, Guid? restoreSessionId, string siteId, string documentId);
        /// <summary>
        /// Restores a SharePoint document version to the original location. 
        /// </summary>
        /// <remarks>
        /// Restores a SharePoint document version to the original location. 
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Restoring settings.</param>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <param name="documentId">A document ID</param>
        /// <param name="versionId">A SharePoint document version ID</param>
        /// <returns>Task of RESTItemRestoreStatistics</returns>
        System.Threading.Tasks.Task<RESTItemRestoreStatistics> SharePointDocumentRestoreDocumentActionByVersionIdAsync (RESTRestoreItemConfig body, Guid? restoreSessionId, string siteId, string documentId, int? versionId);

        /// <summary>
        /// Restores a SharePoint document version to the original location. 
        /// </summary>
        /// <remarks>
        /// Restores a SharePoint document version to the original location. 
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Restoring settings.</param>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <param name="documentId">A document ID</param>
        /// <param name="versionId">A SharePoint document version ID</param>
        /// <returns>Task of ApiResponse (RESTItemRestoreStatistics)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTItemRestoreStatistics>> SharePointDocumentRestoreDocumentActionByVersionIdAsyncWithHttpInfo (RESTRestoreItemConfig body, Guid? restoreSessionId, string siteId, string documentId, int? versionId);
        /// <summary>
        /// Restores a SharePoint document version to the specified location. 
        /// </summary>
        /// <remarks>
        /// Restores a SharePoint document version to the specified location. 
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Restoring settings.</param>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <param name="documentId">A document ID</param>
        /// <param name="versionId">A SharePoint document version ID</param>
        /// <returns>Task of RESTItemRestoreStatistics</returns>
        System.Threading.Tasks.Task<RESTItemRestoreStatistics> SharePointDocumentRestoreDocumentActionByVersionIdToAsync (RESTRestoreToItemConfig body, Guid? restoreSessionId, string siteId, string documentId, int? versionId);

        /// <summary>
        /// Restores a SharePoint document version to the specified location. 
        /// </summary>
        /// <remarks>
        /// Restores a SharePoint document version to the specified location. 
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Restoring settings.</param>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <param name="documentId">A document ID</param>
        /// <param name="versionId">A SharePoint document version ID</param>
        /// <returns>Task of ApiResponse (RESTItemRestoreStatistics)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTItemRestoreStatistics>> SharePointDocumentRestoreDocumentActionByVersionIdToAsyncWithHttpInfo (RESTRestoreToItemConfig body, Guid? restoreSessionId, string siteId, string documentId, int? versionId);
        /// <summary>
        /// Restores a SharePoint document or folder to the specified location.
        /// </summary>
        /// <remarks>
        /// Restores a SharePoint document or folder to the specified location.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Restoring settings.</param>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <param name="documentId">A document ID</param>
        /// <returns>Task of RESTItemRestoreStatistics</returns>
        System.Threading.Tasks.Task<RESTItemRestoreStatistics> SharePointDocumentRestoreDocumentActionToAsync (RESTRestoreToItemConfig body, Guid? restoreSessionId, string siteId, string documentId);

        /// <summary>
        /// Restores a SharePoint document or folder to the specified location.
        /// </summary>
        /// <remarks>
        /// Restores a SharePoint document or folder to the specified location.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Restoring settings.</param>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <param name="documentId">A document ID</param>
        /// <returns>Task of ApiResponse (RESTItemRestoreStatistics)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTItemRestoreStatistics>> SharePointDocumentRestoreDocumentActionToAsyncWithHttpInfo (RESTRestoreToItemConfig body, Guid? restoreSessionId, string siteId, string documentId);
        /// <summary>
        /// Restores multiple SharePoint documents or folders to the original location.
        /// </summary>
        /// <remarks>
        /// Restores multiple SharePoint documents or folders to the original location.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Restoring settings.</param>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <returns>Task of RESTItemRestoreStatistics</returns>
        System.Threading.Tasks.Task<RESTItemRestoreStatistics> SharePointDocumentRestoreDocumentsActionAsync (RESTRestoreDocumentsConfig body, Guid? restoreSessionId, string siteId);

        /// <summary>
        /// Restores multiple SharePoint documents or folders to the original location.
        /// </summary>
        /// <remarks>
        /// Restores multiple SharePoint documents or folders to the original location.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Restoring settings.</param>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <returns>Task of ApiResponse (RESTItemRestoreStatistics)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTItemRestoreStatistics>> SharePointDocumentRestoreDocumentsActionAsyncWithHttpInfo (RESTRestoreDocumentsConfig body, Guid? restoreSessionId, string siteId);
        /// <summary>
        /// Restores multiple SharePoint documents or folders to the specified location.
        /// </summary>
        /// <remarks>
        /// Restores multiple SharePoint documents or folders to the specified location.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Restoring settings.</param>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <returns>Task of RESTItemRestoreStatistics</returns>
        System.Threading.Tasks.Task<RESTItemRestoreStatistics> SharePointDocumentRestoreDocumentsActionToAsync (RESTRestoreToDocumentsConfig body, Guid? restoreSessionId, string siteId);

        /// <summary>
        /// Restores multiple SharePoint documents or folders to the specified location.
        /// </summary>
        /// <remarks>
        /// Restores multiple SharePoint documents or folders to the specified location.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Restoring settings.</param>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <returns>Task of ApiResponse (RESTItemRestoreStatistics)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTItemRestoreStatistics>> SharePointDocumentRestoreDocumentsActionToAsyncWithHttpInfo (RESTRestoreToDocumentsConfig body, Guid? restoreSessionId, string siteId);
        /// <summary>
        /// Saves the specified SharePoint document to a ZIP file. 
        /// </summary>
        /// <remarks>
        /// Saves the specified SharePoint document to a ZIP file.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Export settings.</param>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <param name="documentId">A document ID</param>
        /// <returns>Task of Object</returns>
        System.Threading.Tasks.Task<Object> SharePointDocumentSaveDocumentActionAsync (RESTSaveSharePointDocumentOptions body, Guid? restoreSessionId, string siteId, string documentId);

        /// <summary>
        /// Saves the specified SharePoint document to a ZIP file. 
        /// </summary>
        /// <remarks>
        /// Saves the specified SharePoint document to a ZIP file.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Export settings.</param>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <param name="documentId">A document ID</param>
        /// <returns>Task of ApiResponse (Object)</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> SharePointDocumentSaveDocumentActionAsyncWithHttpInfo (RESTSaveSharePointDocumentOptions body, Guid? restoreSessionId, string siteId, string documentId);
        /// <summary>
        /// Saves the specified SharePoint document version to a ZIP file.
        /// </summary>
        /// <remarks>
        /// Saves the specified SharePoint document version to a ZIP file.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Export settings.</param>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <param name="documentId">A document ID</param>
        /// <param name="versionId">A SharePoint document version ID</param>
        /// <returns>Task of Object</returns>
        System.Threading.Tasks.Task<Object> SharePointDocumentSaveDocumentActionByVersionIdAsync (RESTSaveSharePointDocumentOptions body, Guid? restoreSessionId, string siteId, string documentId, int? versionId);

        /// <summary>
        /// Saves the specified SharePoint document version to a ZIP file.
        /// </summary>
        /// <remarks>
        /// Saves the specified SharePoint document version to a ZIP file.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Export settings.</param>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <param name="documentId">A document ID</param>
        /// <param name="versionId">A SharePoint document version ID</param>
        /// <returns>Task of ApiResponse (Object)</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> SharePointDocumentSaveDocumentActionByVersionIdAsyncWithHttpInfo (RESTSaveSharePointDocumentOptions body, Guid? restoreSessionId, string siteId, string documentId, int? versionId);
        /// <summary>
        /// Saves SharePoint documents or folders to a ZIP file.
        /// </summary>
        /// <remarks>
        /// Saves SharePoint documents or folders to a ZIP file.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Export settings.</param>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <returns>Task of Object</returns>
        System.Threading.Tasks.Task<Object> SharePointDocumentSaveDocumentsActionAsync (RESTSharePointSaveDocumentsOptions body, Guid? restoreSessionId, string siteId);

        /// <summary>
        /// Saves SharePoint documents or folders to a ZIP file.
        /// </summary>
        /// <remarks>
        /// Saves SharePoint documents or folders to a ZIP file.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Export settings.</param>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <returns>Task of ApiResponse (Object)</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> SharePointDocumentSaveDocumentsActionAsyncWithHttpInfo (RESTSharePointSaveDocumentsOptions body, Guid? restoreSessionId, string siteId);
        /// <summary>
        /// Sends the specified SharePoint document as an email message of the .msg format.
        /// </summary>
        /// <remarks>
        /// Sends the specified SharePoint document as an email message of the .msg format.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Sending settings.</param>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <param name="documentId">A document ID</param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task SharePointDocumentSendDocumentActionAsync (RESTSendAsMsgOptionsV6 body, Guid? restoreSessionId, string siteId, string documentId);

        /// <summary>
        /// Sends the specified SharePoint document as an email message of the .msg format.
        /// </summary>
        /// <remarks>
        /// Sends the specified SharePoint document as an email message of the .msg format.
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Sending settings.</param>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <param name="documentId">A document ID</param>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> SharePointDocumentSendDocumentActionAsyncWithHttpInfo (RESTSendAsMsgOptionsV6 body, Guid? restoreSessionId, string siteId, string documentId);
        /// <summary>
        /// Sends the specified SharePoint document version as an email message of the .msg format.
        /// </summary>
        /// <remarks>
        /// Sends the specified SharePoint document version as an email message of the .msg format. 
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Sending settings.</param>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <param name="documentId">A document ID</param>
        /// <param name="versionId">A SharePoint document version ID</param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task SharePointDocumentSendDocumentActionByVersionIdAsync (RESTSendAsMsgOptionsV6 body, Guid? restoreSessionId, string siteId, string documentId, int? versionId);

        /// <summary>
        /// Sends the specified SharePoint document version as an email message of the .msg format.
        /// </summary>
        /// <remarks>
        /// Sends the specified SharePoint document version as an email message of the .msg format. 
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Sending settings.</param>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <param name="documentId">A document ID</param>
        /// <param name="versionId">A SharePoint document version ID</param>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> SharePointDocumentSendDocumentActionByVersionIdAsyncWithHttpInfo (RESTSendAsMsgOptionsV6 body, Guid? restoreSessionId, string siteId, string documentId, int? versionId);
        /// <summary>
        /// Sends the specified SharePoint documents or folders as an email message of the .msg format.
        /// </summary>
        /// <remarks>
        /// Sends the specified SharePoint documents or folders as an email message of the .msg format. 
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Sending settings.</param>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task SharePointDocumentSendDocumentsActionAsync (RESTSharePointSendDocumentsAsMsgOptions body, Guid? restoreSessionId, string siteId);

        /// <summary>
        /// Sends the specified SharePoint documents or folders as an email message of the .msg format.
        /// </summary>
        /// <remarks>
        /// Sends the specified SharePoint documents or folders as an email message of the .msg format. 
        /// </remarks>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Sending settings.</param>
        /// <param name="restoreSessionId">Restore session ID.</param>
        /// <param name="siteId">SharePoint site ID.</param>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> SharePointDocumentSendDocumentsActionAsyncWithHttpInfo (RESTSharePointSendDocumentsAsMsgOptions body, Guid? restoreSessionId, string siteId);
        #endregion Asynchronous Operations
    }
}
