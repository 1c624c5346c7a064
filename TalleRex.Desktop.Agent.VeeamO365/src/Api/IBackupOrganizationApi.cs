/*
 * Declares the calls that work on one restore session: fetch its organization, run an action whose
 * body describes a folder-to-PST export, and search its Exchange items or its Teams channel
 * entities. Every operation appears four times: a synchronous call that returns the bare model, a
 * WithHttpInfo call that returns the model wrapped in ApiResponse, and Task-returning async forms
 * of both. Every method takes restoreSessionId as a nullable Guid, so the parameter type alone
 * does not require a value.
 */
using System;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    public interface IBackupOrganizationApi : IApiAccessor
    {

        TalleRex.Desktop.Agent.VeeamO365.Model.RESTBackupOrganization BackupOrganizationGetByRestoreSessionId(Guid? restoreSessionId);

        ApiResponse<RESTBackupOrganization> BackupOrganizationGetByRestoreSessionIdWithHttpInfo(Guid? restoreSessionId);

        /// <summary>
        /// Unlike the other calls here, the action result is typed as plain object rather than a
        /// model class, so callers must cast or inspect it themselves; the WithHttpInfo form
        /// matches this with ApiResponse&lt;Object&gt;.
        /// </summary>
        object BackupOrganizationRestoreSessionsAction(TalleRex.Desktop.Agent.VeeamO365.Model.RESTExportFolderToPst body, Guid? restoreSessionId);

        ApiResponse<Object> BackupOrganizationRestoreSessionsActionWithHttpInfo(TalleRex.Desktop.Agent.VeeamO365.Model.RESTExportFolderToPst body, Guid? restoreSessionId);

        /// <summary>
        /// The body comes first and the session id second. limit and offset default to null, so a
        /// call written as BackupOrganizationRestoreSessionsSearchExchange(options, id) passes
        /// neither.
        /// </summary>
        TalleRex.Desktop.Agent.VeeamO365.Model.PageOfRESTExchangeItemsComposed BackupOrganizationRestoreSessionsSearchExchange(TalleRex.Desktop.Agent.VeeamO365.Model.RESTSearchOptions body, Guid? restoreSessionId, int? limit = null, int? offset = null);

        ApiResponse<PageOfRESTExchangeItemsComposed> BackupOrganizationRestoreSessionsSearchExchangeWithHttpInfo(TalleRex.Desktop.Agent.VeeamO365.Model.RESTSearchOptions body, Guid? restoreSessionId, int? limit = null, int? offset = null);

        /// <summary>
        /// This has the same shape as the Exchange search but uses Teams-specific option and page
        /// types, so the two searches cannot share a body object or a result type.
        /// </summary>
        TalleRex.Desktop.Agent.VeeamO365.Model.PageOfRESTChannelEntity BackupOrganizationRestoreSessionsSearchTeams(TalleRex.Desktop.Agent.VeeamO365.Model.RESTTeamsSearchOptions body, Guid? restoreSessionId, int? limit = null, int? offset = null);

        ApiResponse<PageOfRESTChannelEntity> BackupOrganizationRestoreSessionsSearchTeamsWithHttpInfo(TalleRex.Desktop.Agent.VeeamO365.Model.RESTTeamsSearchOptions body, Guid? restoreSessionId, int? limit = null, int? offset = null);

        /// <summary>
        /// The async block repeats the synchronous signatures one for one, with the same parameter
        /// order and the same defaults.
        /// </summary>
        System.Threading.Tasks.Task<TalleRex.Desktop.Agent.VeeamO365.Model.RESTBackupOrganization> BackupOrganizationGetByRestoreSessionIdAsync(Guid? restoreSessionId);

        System.Threading.Tasks.Task<ApiResponse<RESTBackupOrganization>> BackupOrganizationGetByRestoreSessionIdAsyncWithHttpInfo(Guid? restoreSessionId);

        System.Threading.Tasks.Task<object> BackupOrganizationRestoreSessionsActionAsync(TalleRex.Desktop.Agent.VeeamO365.Model.RESTExportFolderToPst body, Guid? restoreSessionId);

        System.Threading.Tasks.Task<ApiResponse<Object>> BackupOrganizationRestoreSessionsActionAsyncWithHttpInfo(TalleRex.Desktop.Agent.VeeamO365.Model.RESTExportFolderToPst body, Guid? restoreSessionId);

        System.Threading.Tasks.Task<TalleRex.Desktop.Agent.VeeamO365.Model.PageOfRESTExchangeItemsComposed> BackupOrganizationRestoreSessionsSearchExchangeAsync(TalleRex.Desktop.Agent.VeeamO365.Model.RESTSearchOptions body, Guid? restoreSessionId, int? limit = null, int? offset = null);

        System.Threading.Tasks.Task<ApiResponse<PageOfRESTExchangeItemsComposed>> BackupOrganizationRestoreSessionsSearchExchangeAsyncWithHttpInfo(TalleRex.Desktop.Agent.VeeamO365.Model.RESTSearchOptions body, Guid? restoreSessionId, int? limit = null, int? offset = null);

        System.Threading.Tasks.Task<TalleRex.Desktop.Agent.VeeamO365.Model.PageOfRESTChannelEntity> BackupOrganizationRestoreSessionsSearchTeamsAsync(TalleRex.Desktop.Agent.VeeamO365.Model.RESTTeamsSearchOptions body, Guid? restoreSessionId, int? limit = null, int? offset = null);

        System.Threading.Tasks.Task<ApiResponse<PageOfRESTChannelEntity>> BackupOrganizationRestoreSessionsSearchTeamsAsyncWithHttpInfo(TalleRex.Desktop.Agent.VeeamO365.Model.RESTTeamsSearchOptions body, Guid? restoreSessionId, int? limit = null, int? offset = null);

    }
}
