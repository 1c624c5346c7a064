using System;
using RestSharp;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface IApplicationApi : IApiAccessor
    {
        #region Synchronous Operations
        /// <summary>
        /// Store properties of a custom AWS IAM role
        /// </summary>
        /// <param name="organizationId">Organization ID</param>
        /// <returns>PageOfRESTApplication</returns>
        PageOfRESTApplication ApplicationCreateApplication(RESTApplicationFromClient body, Guid? organizationId);

        /// <summary>
        /// Store properties of a custom AWS IAM role
        /// </summary>
        /// <param name="organizationId">Organization ID</param>
        /// <returns>ApiResponse of PageOfRESTApplication</returns>
        ApiResponse<PageOfRESTApplication> ApplicationCreateApplicationWithHttpInfo(RESTApplicationFromClient body, Guid? organizationId);
        /// <summary>
        /// Get a list of custom AWS IAM roles
        /// </summary>
        /// <param name="organizationId">Organization ID.</param>
        /// <param name="displayName">Role name. (optional)</param>
        /// <param name="tag">Tag identifier. (optional)</param>
        /// <param name="limit">Limits response&#39;s **data** to specified number of objects. (optional)</param>
        /// <param name="offset">Indicates position of the first record to be returned.If **offset** is *not specified*, objects in the collection are returned starting with the first available object.   (optional)</param>
        /// <returns>PageOfRESTApplication</returns>
        PageOfRESTApplication ApplicationGetApplications(Guid? organizationId, string displayName = null, string tag = null, int? limit = null, int? offset = null);

        /// <summary>
        /// Get a list of custom AWS IAM roles
        /// </summary>
        /// <param name="organizationId">Organization ID.</param>
        /// <param name="displayName">Role name. (optional)</param>
        /// <param name="tag">Tag identifier. (optional)</param>
        /// <param name="limit">Limits response&#39;s **data** to specified number of objects. (optional)</param>
        /// <param name="offset">Indicates position of the first record to be returned.If **offset** is *not specified*, objects in the collection are returned starting with the first available object.   (optional)</param>
        /// <returns>ApiResponse of PageOfRESTApplication</returns>
        ApiResponse<PageOfRESTApplication> ApplicationGetApplicationsWithHttpInfo(Guid? organizationId, string displayName = null, string tag = null, int? limit = null, int? offset = null);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <summary>
        /// Store properties of a custom AWS IAM role
        /// </summary>
        /// <param name="organizationId">Organization ID</param>
        /// <returns>Task of PageOfRESTApplication</returns>
        System.Threading.Tasks.Task<PageOfRESTApplication> ApplicationCreateApplicationAsync(RESTApplicationFromClient body, Guid? organizationId);

        /// <summary>
        /// Store properties of a custom AWS IAM role
        /// </summary>
        /// <param name="organizationId">Organization ID</param>
        /// <returns>Task of ApiResponse (PageOfRESTApplication)</returns>
        System.Threading.Tasks.Task<ApiResponse<PageOfRESTApplication>> ApplicationCreateApplicationAsyncWithHttpInfo(RESTApplicationFromClient body, Guid? organizationId);
        /// <summary>
        /// Get a list of custom AWS IAM roles
        /// </summary>
        /// <param name="organizationId">Organization ID.</param>
        /// <param name="displayName">Role name. (optional)</param>
        /// <param name="tag">Tag identifier. (optional)</param>
        /// <param name="limit">Limits response&#39;s **data** to specified number of objects. (optional)</param>
        /// <param name="offset">Indicates position of the first record to be returned.If **offset** is *not specified*, objects in the collection are returned starting with the first available object.   (optional)</param>
        /// <returns>Task of PageOfRESTApplication</returns>
        System.Threading.Tasks.Task<PageOfRESTApplication> ApplicationGetApplicationsAsync(Guid? organizationId, string displayName = null, string tag = null, int? limit = null, int? offset = null);

        /// <summary>
        /// Get a list of custom AWS IAM roles
        /// </summary>
        /// <param name="organizationId">Organization ID.</param>
        /// <param name="displayName">Role name. (optional)</param>
        /// <param name="tag">Tag identifier. (optional)</param>
        /// <param name="limit">Limits response&#39;s **data** to specified number of objects. (optional)</param>
        /// <param name="offset">Indicates position of the first record to be returned.If **offset** is *not specified*, objects in the collection are returned starting with the first available object.   (optional)</param>
        /// <returns>Task of ApiResponse (PageOfRESTApplication)</returns>
        System.Threading.Tasks.Task<ApiResponse<PageOfRESTApplication>> ApplicationGetApplicationsAsyncWithHttpInfo(Guid? organizationId, string displayName = null, string tag = null, int? limit = null, int? offset = null);
        #endregion Asynchronous Operations
    }
}
