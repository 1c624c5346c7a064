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
    public interface IJobApi : IApiAccessor
    {
        #region Synchronous Operations
        /// <summary>
        /// Add job
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Job settings</param>
        /// <param name="organizationId">Organization identifier</param>
        /// <returns>RESTJob</returns>
        RESTJob JobAdd (RESTJob body, Guid? organizationId);

        /// <summary>
        /// Add job
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Job settings</param>
        /// <param name="organizationId">Organization identifier</param>
        /// <returns>ApiResponse of RESTJob</returns>
        ApiResponse<RESTJob> JobAddWithHttpInfo (RESTJob body, Guid? organizationId);
        /// <summary>
        /// Add excluded objects
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Objects to exclude</param>
        /// <param name="jobId">Job identifier</param>
        void JobAddExcludedItems (List<RESTJobItemComposed> body, Guid? jobId);

        /// <summary>
        /// Add excluded objects
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Objects to exclude</param>
        /// <param name="jobId">Job identifier</param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<Object> JobAddExcludedItemsWithHttpInfo (List<RESTJobItemComposed> body, Guid? jobId);
        /// <summary>
        /// Add objects to job content
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Objects to add</param>
        /// <param name="jobId">Job identifier</param>
        void JobAddSelectedItems (List<RESTJobItemComposed> body, Guid? jobId);

        /// <summary>
        /// Add objects to job content
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Objects to add</param>
        /// <param name="jobId">Job identifier</param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<Object> JobAddSelectedItemsWithHttpInfo (List<RESTJobItemComposed> body, Guid? jobId);
        /// <summary>
        /// Disable job scheduled run
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobId">Job identifier</param>
        void JobDisableAction (Guid? jobId);

        /// <summary>
        /// Disable job scheduled run
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobId">Job identifier</param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<Object> JobDisableActionWithHttpInfo (Guid? jobId);
        /// <summary>
        /// Enable job scheduled run
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobId">Job identifier</param>
        void JobEnableAction (Guid? jobId);

        /// <summary>
        /// Enable job scheduled run
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobId">Job identifier</param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<Object> JobEnableActionWithHttpInfo (Guid? jobId);
        /// <summary>
        /// Start item-level restore session
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Restore session settings.</param>
        /// <param name="jobId">Job session identifier</param>
        /// <returns>RESTRestoreSession</returns>
        RESTRestoreSession JobExploreAction (RESTExploreOptions body, Guid? jobId);

        /// <summary>
        /// Start item-level restore session
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Restore session settings.</param>
        /// <param name="jobId">Job session identifier</param>
        /// <returns>ApiResponse of RESTRestoreSession</returns>
        ApiResponse<RESTRestoreSession> JobExploreActionWithHttpInfo (RESTExploreOptions body, Guid? jobId);
        /// <summary>
        /// Get existing jobs on backup server
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>List&lt;RESTJob&gt;</returns>
        List<RESTJob> JobGet ();

        /// <summary>
        /// Get existing jobs on backup server
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of List&lt;RESTJob&gt;</returns>
        ApiResponse<List<RESTJob>> JobGetWithHttpInfo ();
        /// <summary>
        /// Get job
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobId">Job identifier</param>
        /// <returns>RESTJob</returns>
        RESTJob JobGetById (Guid? jobId);

        /// <summary>
        /// Get job
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobId">Job identifier</param>
        /// <returns>ApiResponse of RESTJob</returns>
        ApiResponse<RESTJob> JobGetByIdWithHttpInfo (Guid? jobId);
        /// <summary>
        /// Get existing jobs
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="organizationId">Organization identifier</param>
        /// <returns>List&lt;RESTJob&gt;</returns>
        List<RESTJob> JobGetByOrganizationId (Guid? organizationId);

        /// <summary>
        /// Get existing jobs
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="organizationId">Organization identifier</param>
        /// <returns>ApiResponse of List&lt;RESTJob&gt;</returns>
        ApiResponse<List<RESTJob>> JobGetByOrganizationIdWithHttpInfo (Guid? organizationId);
        /// <summary>
        /// Get backup copy job
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobId">Job identifier</param>
        /// <returns>RESTCopyJob</returns>
        RESTCopyJob JobGetCopyJobByBackupJob (Guid? jobId);

        /// <summary>
        /// Get backup copy job
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobId">Job identifier</param>
        /// <returns>ApiResponse of RESTCopyJob</returns>
        ApiResponse<RESTCopyJob> JobGetCopyJobByBackupJobWithHttpInfo (Guid? jobId);
        /// <summary>
        /// Get excluded object information
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobId">Job identifier</param>
        /// <param name="itemId">Object identifier</param>
        /// <returns>RESTJobItemComposed</returns>
        RESTJobItemComposed JobGetExcludedItem (Guid? jobId, string itemId);

        /// <summary>
        /// Get excluded object information
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobId">Job identifier</param>
        /// <param name="itemId">Object identifier</param>
        /// <returns>ApiResponse of RESTJobItemComposed</returns>
        ApiResponse<RESTJobItemComposed> JobGetExcludedItemWithHttpInfo (Guid? jobId, string itemId);
        /// <summary>
        /// Get excluded objects
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobId">Job identifier</param>
        /// <returns>List&lt;RESTJobItemComposed&gt;</returns>
        List<RESTJobItemComposed> JobGetExcludedItems (Guid? jobId);

        /// <summary>
        /// Get excluded objects
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobId">Job identifier</param>
        /// <returns>ApiResponse of List&lt;RESTJobItemComposed&gt;</returns>
        ApiResponse<List<RESTJobItemComposed>> JobGetExcludedItemsWithHttpInfo (Guid? jobId);
        /// <summary>
        /// Get selected object information
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobId">Job identifier</param>
        /// <param name="itemId">Object identifier</param>
        /// <returns>RESTJobItemComposed</returns>
        RESTJobItemComposed JobGetSelectedItem (Guid? jobId, string itemId);

        /// <summary>
        /// Get selected object information
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobId">Job identifier</param>
        /// <param name="itemId">Object identifier</param>
        /// <returns>ApiResponse of RESTJobItemComposed</returns>
        ApiResponse<RESTJobItemComposed> JobGetSelectedItemWithHttpInfo (Guid? jobId, string itemId);
        /// <summary>
        /// Get selected objects
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobId">Job identifier</param>
        /// <returns>List&lt;RESTJobItemComposed&gt;</returns>
        List<RESTJobItemComposed> JobGetSelectedItems (Guid? jobId);

        /// <summary>
        /// Get selected objects
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobId">Job identifier</param>
        /// <returns>ApiResponse of List&lt;RESTJobItemComposed&gt;</returns>
        ApiResponse<List<RESTJobItemComposed>> JobGetSelectedItemsWithHttpInfo (Guid? jobId);
        /// <summary>
        /// Delete job
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobId">Job identifier</param>
        void JobRemove (Guid? jobId);

        /// <summary>
        /// Delete job
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobId">Job identifier</param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<Object> JobRemoveWithHttpInfo (Guid? jobId);
        /// <summary>
        /// Delete excluded objects
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobId">Job identifier</param>
        /// <param name="ids">Collection of identifiers separated by comma (,)</param>
        void JobRemoveExcludedItems (Guid? jobId, string ids);

        /// <summary>
        /// Delete excluded objects
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobId">Job identifier</param>
        /// <param name="ids">Collection of identifiers separated by comma (,)</param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<Object> JobRemoveExcludedItemsWithHttpInfo (Guid? jobId, string ids);
        /// <summary>
        /// Delete selected objects
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobId">Job identifier</param>
        /// <param name="ids">Collection of identifiers separated by comma (,)</param>
        void JobRemoveSelectedItems (Guid? jobId, string ids);

        /// <summary>
        /// Delete selected objects
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobId">Job identifier</param>
        /// <param name="ids">Collection of identifiers separated by comma (,)</param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<Object> JobRemoveSelectedItemsWithHttpInfo (Guid? jobId, string ids);
        /// <summary>
        /// Start job
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Run options.</param>
        /// <param name="jobId">Job identifier</param>
        void JobStartAction (RESTStartJobOptions body, Guid? jobId);

        /// <summary>
        /// Start job
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Run options.</param>
        /// <param name="jobId">Job identifier</param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<Object> JobStartActionWithHttpInfo (RESTStartJobOptions body, Guid? jobId);
        /// <summary>
        /// Stop job
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobId">Job identifier</param>
        void JobStopAction (Guid? jobId);

        /// <summary>
        /// Stop job
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobId">Job identifier</param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<Object> JobStopActionWithHttpInfo (Guid? jobId);
        /// <summary>
        /// Edit job
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Job settings</param>
        /// <param name="jobId">Job identifier</param>
        void JobUpdate (RESTJob body, Guid? jobId);

        /// <summary>
        /// Edit job
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Job settings</param>
        /// <param name="jobId">Job identifier</param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<Object> JobUpdateWithHttpInfo (RESTJob body, Guid? jobId);
        /// <summary>
        /// Edit excluded objects
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Excluded objects</param>
        /// <param name="jobId">Job identifier</param>
        /// <param name="itemId">Excluded object identifier</param>
        void JobUpdateExcludedItems (RESTJobItemComposed body, Guid? jobId, string itemId);

        /// <summary>
        /// Edit excluded objects
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Excluded objects</param>
        /// <param name="jobId">Job identifier</param>
        /// <param name="itemId">Excluded object identifier</param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<Object> JobUpdateExcludedItemsWithHttpInfo (RESTJobItemComposed body, Guid? jobId, string itemId);
        /// <summary>
        /// Edit selected objects
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Selected objects</param>
        /// <param name="jobId">Job identifier</param>
        /// <param name="itemId">Selected object identifier</param>
        void JobUpdateSelectedItems (RESTJobItemComposed body, Guid? jobId, string itemId);

        /// <summary>
        /// Edit selected objects
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Selected objects</param>
        /// <param name="jobId">Job identifier</param>
        /// <param name="itemId">Selected object identifier</param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<Object> JobUpdateSelectedItemsWithHttpInfo (RESTJobItemComposed body, Guid? jobId, string itemId);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <summary>
        /// Add job
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Job settings</param>
        /// <param name="organizationId">Organization identifier</param>
        /// <returns>Task of RESTJob</returns>
        System.Threading.Tasks.Task<RESTJob> JobAddAsync (RESTJob body, Guid? organizationId);

        /// <summary>
        /// Add job
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Job settings</param>
        /// <param name="organizationId">Organization identifier</param>
        /// <returns>Task of ApiResponse (RESTJob)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTJob>> JobAddAsyncWithHttpInfo (RESTJob body, Guid? organizationId);
        /// <summary>
        /// Add excluded objects
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Objects to exclude</param>
        /// <param name="jobId">Job identifier</param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task JobAddExcludedItemsAsync (List<RESTJobItemComposed> body, Guid? jobId);

        /// <summary>
        /// Add excluded objects
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Objects to exclude</param>
        /// <param name="jobId">Job identifier</param>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> JobAddExcludedItemsAsyncWithHttpInfo (List<RESTJobItemComposed> body, Guid? jobId);
        /// <summary>
        /// Add objects to job content
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Objects to add</param>
        /// <param name="jobId">Job identifier</param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task JobAddSelectedItemsAsync (List<RESTJobItemComposed> body, Guid? jobId);

        /// <summary>
        /// Add objects to job content
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Objects to add</param>
        /// <param name="jobId">Job identifier</param>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> JobAddSelectedItemsAsyncWithHttpInfo (List<RESTJobItemComposed> body, Guid? jobId);
        /// <summary>
        /// Disable job scheduled run
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobId">Job identifier</param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task JobDisableActionAsync (Guid? jobId);

        /// <summary>
        /// Disable job scheduled run
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobId">Job identifier</param>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> JobDisableActionAsyncWithHttpInfo (Guid? jobId);
        /// <summary>
        /// Enable job scheduled run
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobId">Job identifier</param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task JobEnableActionAsync (Guid? jobId);

        /// <summary>
        /// Enable job scheduled run
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobId">Job identifier</param>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> JobEnableActionAsyncWithHttpInfo (Guid? jobId);
        /// <summary>
        /// Start item-level restore session
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Restore session settings.</param>
        /// <param name="jobId">Job session identifier</param>
        /// <returns>Task of RESTRestoreSession</returns>
        System.Threading.Tasks.Task<RESTRestoreSession> JobExploreActionAsync (RESTExploreOptions body, Guid? jobId);

        /// <summary>
        /// Start item-level restore session
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Restore session settings.</param>
        /// <param name="jobId">Job session identifier</param>
        /// <returns>Task of ApiResponse (RESTRestoreSession)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTRestoreSession>> JobExploreActionAsyncWithHttpInfo (RESTExploreOptions body, Guid? jobId);
        /// <summary>
        /// Get existing jobs on backup server
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of List&lt;RESTJob&gt;</returns>
        System.Threading.Tasks.Task<List<RESTJob>> JobGetAsync ();

        /// <summary>
        /// Get existing jobs on backup server
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (List&lt;RESTJob&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<List<RESTJob>>> JobGetAsyncWithHttpInfo ();
        /// <summary>
        /// Get job
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobId">Job identifier</param>
        /// <returns>Task of RESTJob</returns>
        System.Threading.Tasks.Task<RESTJob> JobGetByIdAsync (Guid? jobId);

        /// <summary>
        /// Get job
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobId">Job identifier</param>
        /// <returns>Task of ApiResponse (RESTJob)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTJob>> JobGetByIdAsyncWithHttpInfo (Guid? jobId);
        /// <summary>
        /// Get existing jobs
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="organizationId">Organization identifier</param>
        /// <returns>Task of List&lt;RESTJob&gt;</returns>
        System.Threading.Tasks.Task<List<RESTJob>> JobGetByOrganizationIdAsync (Guid? organizationId);

        /// <summary>
        /// Get existing jobs
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="organizationId">Organization identifier</param>
        /// <returns>Task of ApiResponse (List&lt;RESTJob&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<List<RESTJob>>> JobGetByOrganizationIdAsyncWithHttpInfo (Guid? organizationId);
        /// <summary>
        /// Get backup copy job
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobId">Job identifier</param>
        /// <returns>Task of RESTCopyJob</returns>
        System.Threading.Tasks.Task<RESTCopyJob> JobGetCopyJobByBackupJobAsync (Guid? jobId);

        /// <summary>
        /// Get backup copy job
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobId">Job identifier</param>
        /// <returns>Task of ApiResponse (RESTCopyJob)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTCopyJob>> JobGetCopyJobByBackupJobAsyncWithHttpInfo (Guid? jobId);
        /// <summary>
        /// Get excluded object information
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobId">Job identifier</param>
        /// <param name="itemId">Object identifier</param>
        /// <returns>Task of RESTJobItemComposed</returns>
        System.Threading.Tasks.Task<RESTJobItemComposed> JobGetExcludedItemAsync (Guid? jobId, string itemId);

        /// <summary>
        /// Get excluded object information
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobId">Job identifier</param>
        /// <param name="itemId">Object identifier</param>
        /// <returns>Task of ApiResponse (RESTJobItemComposed)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTJobItemComposed>> JobGetExcludedItemAsyncWithHttpInfo (Guid? jobId, string itemId);
        /// <summary>
        /// Get excluded objects
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobId">Job identifier</param>
        /// <returns>Task of List&lt;RESTJobItemComposed&gt;</returns>
        System.Threading.Tasks.Task<List<RESTJobItemComposed>> JobGetExcludedItemsAsync (Guid? jobId);

        /// <summary>
        /// Get excluded objects
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobId">Job identifier</param>
        /// <returns>Task of ApiResponse (List&lt;RESTJobItemComposed&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<List<RESTJobItemComposed>>> JobGetExcludedItemsAsyncWithHttpInfo (Guid? jobId);
        /// <summary>
        /// Get selected object information
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobId">Job identifier</param>
        /// <param name="itemId">Object identifier</param>
        /// <returns>Task of RESTJobItemComposed</returns>
        System.Threading.Tasks.Task<RESTJobItemComposed> JobGetSelectedItemAsync (Guid? jobId, string itemId);

        /// <summary>
        /// Get selected object information
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobId">Job identifier</param>
        /// <param name="itemId">Object identifier</param>
        /// <returns>Task of ApiResponse (RESTJobItemComposed)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTJobItemComposed>> JobGetSelectedItemAsyncWithHttpInfo (Guid? jobId, string itemId);
        /// <summary>
        /// Get selected objects
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobId">Job identifier</param>
        /// <returns>Task of List&lt;RESTJobItemComposed&gt;</returns>
        System.Threading.Tasks.Task<List<RESTJobItemComposed>> JobGetSelectedItemsAsync (Guid? jobId);

        /// <summary>
        /// Get selected objects
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobId">Job identifier</param>
        /// <returns>Task of ApiResponse (List&lt;RESTJobItemComposed&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<List<RESTJobItemComposed>>> JobGetSelectedItemsAsyncWithHttpInfo (Guid? jobId);
        /// <summary>
        /// Delete job
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobId">Job identifier</param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task JobRemoveAsync (Guid? jobId);

        /// <summary>
        /// Delete job
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobId">Job identifier</param>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> JobRemoveAsyncWithHttpInfo (Guid? jobId);
        /// <summary>
        /// Delete excluded objects
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobId">Job identifier</param>
        /// <param name="ids">Collection of identifiers separated by comma (,)</param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task JobRemoveExcludedItemsAsync (Guid? jobId, string ids);

        /// <summary>
        /// Delete excluded objects
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobId">Job identifier</param>
        /// <param name="ids">Collection of identifiers separated by comma (,)</param>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> JobRemoveExcludedItemsAsyncWithHttpInfo (Guid? jobId, string ids);
        /// <summary>
        /// Delete selected objects
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobId">Job identifier</param>
        /// <param name="ids">Collection of identifiers separated by comma (,)</param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task JobRemoveSelectedItemsAsync (Guid? jobId, string ids);

        /// <summary>
        /// Delete selected objects
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobId">Job identifier</param>
        /// <param name="ids">Collection of identifiers separated by comma (,)</param>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> JobRemoveSelectedItemsAsyncWithHttpInfo (Guid? jobId, string ids);
        /// <summary>
        /// Start job
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Run options.</param>
        /// <param name="jobId">Job identifier</param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task JobStartActionAsync (RESTStartJobOptions body, Guid? jobId);

        /// <summary>
        /// Start job
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Run options.</param>
        /// <param name="jobId">Job identifier</param>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> JobStartActionAsyncWithHttpInfo (RESTStartJobOptions body, Guid? jobId);
        /// <summary>
        /// Stop job
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobId">Job identifier</param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task JobStopActionAsync (Guid? jobId);

        /// <summary>
        /// Stop job
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="jobId">Job identifier</param>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> JobStopActionAsyncWithHttpInfo (Guid? jobId);
        /// <summary>
        /// Edit job
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Job settings</param>
        /// <param name="jobId">Job identifier</param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task JobUpdateAsync (RESTJob body, Guid? jobId);

        /// <summary>
        /// Edit job
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Job settings</param>
        /// <param name="jobId">Job identifier</param>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> JobUpdateAsyncWithHttpInfo (RESTJob body, Guid? jobId);
        /// <summary>
        /// Edit excluded objects
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Excluded objects</param>
        /// <param name="jobId">Job identifier</param>
        /// <param name="itemId">Excluded object identifier</param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task JobUpdateExcludedItemsAsync (RESTJobItemComposed body, Guid? jobId, string itemId);

        /// <summary>
        /// Edit excluded objects
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Excluded objects</param>
        /// <param name="jobId">Job identifier</param>
        /// <param name="itemId">Excluded object identifier</param>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> JobUpdateExcludedItemsAsyncWithHttpInfo (RESTJobItemComposed body, Guid? jobId, string itemId);
        /// <summary>
        /// Edit selected objects
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Selected objects</param>
        /// <param name="jobId">Job identifier</param>
        /// <param name="itemId">Selected object identifier</param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task JobUpdateSelectedItemsAsync (RESTJobItemComposed body, Guid? jobId, string itemId);

        /// <summary>
        /// Edit selected objects
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Selected objects</param>
        /// <param name="jobId">Job identifier</param>
        /// <param name="itemId">Selected object identifier</param>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> JobUpdateSelectedItemsAsyncWithHttpInfo (RESTJobItemComposed body, Guid? jobId, string itemId);
        #endregion Asynchronous Operations
    }
}
