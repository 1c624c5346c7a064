using System;
using RestSharp;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface IAuditEmailSettingsApi : IApiAccessor
    {
        #region Synchronous Operations
        /// <summary>
        /// End OAuth Sign-In process
        /// </summary>
        /// <returns>RESTCompleteOAuthSignInResponse</returns>
        RESTCompleteOAuthSignInResponse AuditEmailSettingsCompleteOAuthSignIn(RESTCompleteOAuthSignInRequest body);

        /// <summary>
        /// End OAuth Sign-In process
        /// </summary>
        /// <returns>ApiResponse of RESTCompleteOAuthSignInResponse</returns>
        ApiResponse<RESTCompleteOAuthSignInResponse> AuditEmailSettingsCompleteOAuthSignInWithHttpInfo(RESTCompleteOAuthSignInRequest body);
        /// <summary>
        /// Get email notification settings
        /// </summary>
        /// <returns>RESTAuditEmailSettingsResponse</returns>
        RESTAuditEmailSettingsResponse AuditEmailSettingsGet();

        /// <summary>
        /// Get email notification settings
        /// </summary>
        /// <returns>ApiResponse of RESTAuditEmailSettingsResponse</returns>
        ApiResponse<RESTAuditEmailSettingsResponse> AuditEmailSettingsGetWithHttpInfo();
        /// <summary>
        /// Start building URL to third-party app
        /// </summary>
        /// <returns>RESTPrepareOAuthSignInResponse</returns>
        RESTPrepareOAuthSignInResponse AuditEmailSettingsPrepareOAuthSignIn(RESTPrepareOAuthSignInRequest body);

        /// <summary>
        /// Start building URL to third-party app
        /// </summary>
        /// <returns>ApiResponse of RESTPrepareOAuthSignInResponse</returns>
        ApiResponse<RESTPrepareOAuthSignInResponse> AuditEmailSettingsPrepareOAuthSignInWithHttpInfo(RESTPrepareOAuthSignInRequest body);
        /// <summary>
        /// Send test message
        /// </summary>
        void AuditEmailSettingsSendTest();

        /// <summary>
        /// Send test message
        /// </summary>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<Object> AuditEmailSettingsSendTestWithHttpInfo();
        /// <summary>
        /// Update email notification settings
        /// </summary>
        void AuditEmailSettingsUpdate(RESTAuditEmailSettingsRequest body);

        /// <summary>
        /// Update email notification settings
        /// </summary>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<Object> AuditEmailSettingsUpdateWithHttpInfo(RESTAuditEmailSettingsRequest body);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <summary>
        /// End OAuth Sign-In process
        /// </summary>
        /// <returns>Task of RESTCompleteOAuthSignInResponse</returns>
        System.Threading.Tasks.Task<RESTCompleteOAuthSignInResponse> AuditEmailSettingsCompleteOAuthSignInAsync(RESTCompleteOAuthSignInRequest body);

        /// <summary>
        /// End OAuth Sign-In process
        /// </summary>
        /// <returns>Task of ApiResponse (RESTCompleteOAuthSignInResponse)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTCompleteOAuthSignInResponse>> AuditEmailSettingsCompleteOAuthSignInAsyncWithHttpInfo(RESTCompleteOAuthSignInRequest body);
        /// <summary>
        /// Get email notification settings
        /// </summary>
        /// <returns>Task of RESTAuditEmailSettingsResponse</returns>
        System.Threading.Tasks.Task<RESTAuditEmailSettingsResponse> AuditEmailSettingsGetAsync();

        /// <summary>
        /// Get email notification settings
        /// </summary>
        /// <returns>Task of ApiResponse (RESTAuditEmailSettingsResponse)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTAuditEmailSettingsResponse>> AuditEmailSettingsGetAsyncWithHttpInfo();
        /// <summary>
        /// Start building URL to third-party app
        /// </summary>
        /// <returns>Task of RESTPrepareOAuthSignInResponse</returns>
        System.Threading.Tasks.Task<RESTPrepareOAuthSignInResponse> AuditEmailSettingsPrepareOAuthSignInAsync(RESTPrepareOAuthSignInRequest body);

        /// <summary>
        /// Start building URL to third-party app
        /// </summary>
        /// <returns>Task of ApiResponse (RESTPrepareOAuthSignInResponse)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTPrepareOAuthSignInResponse>> AuditEmailSettingsPrepareOAuthSignInAsyncWithHttpInfo(RESTPrepareOAuthSignInRequest body);
        /// <summary>
        /// Send test message
        /// </summary>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task AuditEmailSettingsSendTestAsync();

        /// <summary>
        /// Send test message
        /// </summary>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> AuditEmailSettingsSendTestAsyncWithHttpInfo();
        /// <summary>
        /// Update email notification settings
        /// </summary>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task AuditEmailSettingsUpdateAsync(RESTAuditEmailSettingsRequest body);

        /// <summary>
        /// Update email notification settings
        /// </summary>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> AuditEmailSettingsUpdateAsyncWithHttpInfo(RESTAuditEmailSettingsRequest body);
        #endregion Asynchronous Operations
    }
}
