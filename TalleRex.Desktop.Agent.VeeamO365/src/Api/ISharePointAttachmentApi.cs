using System;
using System.Threading.Tasks;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface ISharePointAttachmentApi : IApiAccessor
    {
        /// <summary>
        /// Get attachments
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="siteId">Site identifier</param>
        /// <param name="itemId">Message identifier</param>
        /// <param name="offset">Number of records to skip (optional)</param>
        /// <param name="limit">Number of records to return (optional)</param>
        /// <returns>PageOfRESTSharePointAttachment</returns>
        PageOfRESTSharePointAttachment SharePointAttachmentGet (Guid? restoreSessionId, string siteId, string itemId, int? offset = null, int? limit = null);

        /// <summary>
        /// Get attachments
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="siteId">Site identifier</param>
        /// <param name="itemId">Message identifier</param>
        /// <param name="offset">Number of records to skip (optional)</param>
        /// <param name="limit">Number of records to return (optional)</param>
        /// <returns>ApiResponse of PageOfRESTSharePointAttachment</returns>
        ApiResponse<PageOfRESTSharePointAttachment> SharePointAttachmentGetWithHttpInfo (Guid? restoreSessionId, string siteId, string itemId, int? offset = null, int? limit = null);
        /// <summary>
        /// Get attachment
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="siteId">Site identifier</param>
        /// <param name="itemId">Message identifier</param>
        /// <param name="attachmentId">Attachment identifier</param>
        /// <returns>RESTSharePointAttachment</returns>
        RESTSharePointAttachment SharePointAttachmentGetById (Guid? restoreSessionId, string siteId, string itemId, string attachmentId);

        /// <summary>
        /// Get attachment
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="siteId">Site identifier</param>
        /// <param name="itemId">Message identifier</param>
        /// <param name="attachmentId">Attachment identifier</param>
        /// <returns>ApiResponse of RESTSharePointAttachment</returns>
        ApiResponse<RESTSharePointAttachment> SharePointAttachmentGetByIdWithHttpInfo (Guid? restoreSessionId, string siteId, string itemId, string attachmentId);
        /// <summary>
        /// Save attachment
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="siteId">Site identifier</param>
        /// <param name="itemId">Message identifier</param>
        /// <param name="attachmentId">Attachment identifier</param>
        /// <returns>Object</returns>
        Object SharePointAttachmentSaveAttachmentAction (Guid? restoreSessionId, string siteId, string itemId, string attachmentId);

        /// <summary>
        /// Save attachment
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="siteId">Site identifier</param>
        /// <param name="itemId">Message identifier</param>
        /// <param name="attachmentId">Attachment identifier</param>
        /// <returns>ApiResponse of Object</returns>
        ApiResponse<Object> SharePointAttachmentSaveAttachmentActionWithHttpInfo (Guid? restoreSessionId, string siteId, string itemId, string attachmentId);
        /// <summary>
        /// Save attachments
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="siteId">Site identifier</param>
        /// <param name="itemId">Message identifier</param>
        /// <returns>Object</returns>
        Object SharePointAttachmentSaveAttachmentsAction (RESTSaveAttachmentsOptions body, Guid? restoreSessionId, string siteId, string itemId);

        /// <summary>
        /// Save attachments
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="siteId">Site identifier</param>
        /// <param name="itemId">Message identifier</param>
        /// <returns>ApiResponse of Object</returns>
        ApiResponse<Object> SharePointAttachmentSaveAttachmentsActionWithHttpInfo (RESTSaveAttachmentsOptions body, Guid? restoreSessionId, string siteId, string itemId);
        /// <summary>
        /// Send attachment
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="siteId">Site identifier</param>
        /// <param name="itemId">Message identifier</param>
        /// <param name="attachmentId">Attachment identifier</param>
        void SharePointAttachmentSendAttachmentAction (RESTSendAsMsgOptions body, Guid? restoreSessionId, string siteId, string itemId, string attachmentId);

        /// <summary>
        /// Send attachment
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="siteId">Site identifier</param>
        /// <param name="itemId">Message identifier</param>
        /// <param name="attachmentId">Attachment identifier</param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<Object> SharePointAttachmentSendAttachmentActionWithHttpInfo (RESTSendAsMsgOptions body, Guid? restoreSessionId, string siteId, string itemId, string attachmentId);
        /// <summary>
        /// Send attachments
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="siteId">Site identifier</param>
        /// <param name="itemId">Message identifier</param>
        void SharePointAttachmentSendAttachmentsAction (RESTSendAttachmentsAsMsgOptions body, Guid? restoreSessionId, string siteId, string itemId);

        /// <summary>
        /// Send attachments
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="siteId">Site identifier</param>
        /// <param name="itemId">Message identifier</param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<Object> SharePointAttachmentSendAttachmentsActionWithHttpInfo (RESTSendAttachmentsAsMsgOptions body, Guid? restoreSessionId, string siteId, string itemId);
        /// <summary>
        /// Get attachments
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="siteId">Site identifier</param>
        /// <param name="itemId">Message identifier</param>
        /// <param name="offset">Number of records to skip (optional)</param>
        /// <param name="limit">Number of records to return (optional)</param>
        /// <returns>Task of PageOfRESTSharePointAttachment</returns>
        System.Threading.Tasks.Task<PageOfRESTSharePointAttachment> SharePointAttachmentGetAsync (Guid? restoreSessionId, string siteId, string itemId, int? offset = null, int? limit = null);

        /// <summary>
        /// Get attachments
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="siteId">Site identifier</param>
        /// <param name="itemId">Message identifier</param>
        /// <param name="offset">Number of records to skip (optional)</param>
        /// <param name="limit">Number of records to return (optional)</param>
        /// <returns>Task of ApiResponse (PageOfRESTSharePointAttachment)</returns>
        System.Threading.Tasks.Task<ApiResponse<PageOfRESTSharePointAttachment>> SharePointAttachmentGetAsyncWithHttpInfo (Guid? restoreSessionId, string siteId, string itemId, int? offset = null, int? limit = null);
        /// <summary>
        /// Get attachment
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="siteId">Site identifier</param>
        /// <param name="itemId">Message identifier</param>
        /// <param name="attachmentId">Attachment identifier</param>
        /// <returns>Task of RESTSharePointAttachment</returns>
        System.Threading.Tasks.Task<RESTSharePointAttachment> SharePointAttachmentGetByIdAsync (Guid? restoreSessionId, string siteId, string itemId, string attachmentId);

        /// <summary>
        /// Get attachment
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="siteId">Site identifier</param>
        /// <param name="itemId">Message identifier</param>
        /// <param name="attachmentId">Attachment identifier</param>
        /// <returns>Task of ApiResponse (RESTSharePointAttachment)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTSharePointAttachment>> SharePointAttachmentGetByIdAsyncWithHttpInfo (Guid? restoreSessionId, string siteId, string itemId, string attachmentId);
        /// <summary>
        /// Save attachment
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="siteId">Site identifier</param>
        /// <param name="itemId">Message identifier</param>
        /// <param name="attachmentId">Attachment identifier</param>
        /// <returns>Task of Object</returns>
        System.Threading.Tasks.Task<Object> SharePointAttachmentSaveAttachmentActionAsync (Guid? restoreSessionId, string siteId, string itemId, string attachmentId);

        /// <summary>
        /// Save attachment
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="siteId">Site identifier</param>
        /// <param name="itemId">Message identifier</param>
        /// <param name="attachmentId">Attachment identifier</param>
        /// <returns>Task of ApiResponse (Object)</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> SharePointAttachmentSaveAttachmentActionAsyncWithHttpInfo (Guid? restoreSessionId, string siteId, string itemId, string attachmentId);
        /// <summary>
        /// Save attachments
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="siteId">Site identifier</param>
        /// <param name="itemId">Message identifier</param>
        /// <returns>Task of Object</returns>
        System.Threading.Tasks.Task<Object> SharePointAttachmentSaveAttachmentsActionAsync (RESTSaveAttachmentsOptions body, Guid? restoreSessionId, string siteId, string itemId);

        /// <summary>
        /// Save attachments
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="siteId">Site identifier</param>
        /// <param name="itemId">Message identifier</param>
        /// <returns>Task of ApiResponse (Object)</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> SharePointAttachmentSaveAttachmentsActionAsyncWithHttpInfo (RESTSaveAttachmentsOptions body, Guid? restoreSessionId, string siteId, string itemId);
        /// <summary>
        /// Send attachment
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="siteId">Site identifier</param>
        /// <param name="itemId">Message identifier</param>
        /// <param name="attachmentId">Attachment identifier</param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task SharePointAttachmentSendAttachmentActionAsync (RESTSendAsMsgOptions body, Guid? restoreSessionId, string siteId, string itemId, string attachmentId);

        /// <summary>
        /// Send attachment
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="siteId">Site identifier</param>
        /// <param name="itemId">Message identifier</param>
        /// <param name="attachmentId">Attachment identifier</param>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> SharePointAttachmentSendAttachmentActionAsyncWithHttpInfo (RESTSendAsMsgOptions body, Guid? restoreSessionId, string siteId, string itemId, string attachmentId);
        /// <summary>
        /// Send attachments
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="siteId">Site identifier</param>
        /// <param name="itemId">Message identifier</param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task SharePointAttachmentSendAttachmentsActionAsync (RESTSendAttachmentsAsMsgOptions body, Guid? restoreSessionId, string siteId, string itemId);

        /// <summary>
        /// Send attachments
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="restoreSessionId">Restore session identifier</param>
        /// <param name="siteId">Site identifier</param>
        /// <param name="itemId">Message identifier</param>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> SharePointAttachmentSendAttachmentsActionAsyncWithHttpInfo (RESTSendAttachmentsAsMsgOptions body, Guid? restoreSessionId, string siteId, string itemId);
    }
}
