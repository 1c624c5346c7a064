/*
 * Exposes server endpoints for creating and editing Intune compliance profiles, both
 * template-based and agentless, as typed HTTP POST calls. Each method packs its arguments into an
 * anonymous object, resolves a relative path under esWindowsAgent through EnviromentHelper.GetUri,
 * and posts it with SendPostRequestAsync. A failed ApiResponse is turned into a thrown exception
 * from GetException, and a successful one yields its Data. Each blocking method runs the same
 * request as its async twin through AsyncHelpers.RunSync. Every call passes a default
 * CancellationToken, so callers cannot cancel a request once it is sent.
 */
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esWindowsAgent : TalleRex.Base.BaseProxy.Base.ServiceProxy
    {
        /// <summary>
        /// The anonymous object's property names come from the parameter names, so renaming
        /// templateId, changes or name changes the keys the server receives. Leaving name out still
        /// sends a name member, set to null.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.WindowsAgent.ProfileSettingsEditResult> UpdateIntuneComplianceProfileSettingValuesAsync(int templateId, TalleRex.EnterpriseServer.Base.WindowsAgent.IntuneSettingValueChange[] changes, string name = null) { ApiResponse<TalleRex.EnterpriseServer.Base.WindowsAgent.ProfileSettingsEditResult> response = await this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.WindowsAgent.ProfileSettingsEditResult, object>(this.EnviromentHelper.GetUri("esWindowsAgent/UpdateIntuneComplianceProfileSettingValues"), new { templateId, changes, name }, true, default(System.Threading.CancellationToken)); if ( !response.IsSuccess) { throw response.GetException(); } return response.Data;}
        /// <summary>
        /// Blocks the calling thread until the POST finishes. The int returned is whatever the
        /// server puts in Data; an unsuccessful response throws instead of returning 0.
        /// </summary>
        public int CreateIntuneComplianceProfileWithSettings(string name, TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.IntuneComplianceProfilePlatform platform, TalleRex.EnterpriseServer.Base.WindowsAgent.IntuneSettingValueChange[] settings) { var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<ApiResponse<int>>(() => this.SendPostRequestAsync<int, object>(this.EnviromentHelper.GetUri("esWindowsAgent/CreateIntuneComplianceProfileWithSettings"), new { name, platform, settings }, true, default(System.Threading.CancellationToken))); if ( !response.IsSuccess) { throw response.GetException(); } return response.Data;}
        /// <summary>
        /// Shares its path and payload with the blocking version above, so any change to one has to
        /// be made to the other to keep the pair in step.
        /// </summary>
        public async System.Threading.Tasks.Task<int> CreateIntuneComplianceProfileWithSettingsAsync(string name, TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.IntuneComplianceProfilePlatform platform, TalleRex.EnterpriseServer.Base.WindowsAgent.IntuneSettingValueChange[] settings) { ApiResponse<int> response = await this.SendPostRequestAsync<int, object>(this.EnviromentHelper.GetUri("esWindowsAgent/CreateIntuneComplianceProfileWithSettings"), new { name, platform, settings }, true, default(System.Threading.CancellationToken)); if ( !response.IsSuccess) { throw response.GetException(); } return response.Data;}
        /// <summary>
        /// Agentless profiles are addressed by profileId rather than the templateId used for
        /// template-based profiles. The result comes back as the same ProfileSettingsEditResult
        /// type.
        /// </summary>
        public TalleRex.EnterpriseServer.Base.WindowsAgent.ProfileSettingsEditResult UpdateIntuneComplianceAgentlessProfileSettingValues(int profileId, TalleRex.EnterpriseServer.Base.WindowsAgent.IntuneSettingValueChange[] changes) { var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<ApiResponse<TalleRex.EnterpriseServer.Base.WindowsAgent.ProfileSettingsEditResult>>(() => this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.WindowsAgent.ProfileSettingsEditResult, object>(this.EnviromentHelper.GetUri("esWindowsAgent/UpdateIntuneComplianceAgentlessProfileSettingValues"), new { profileId, changes }, true, default(System.Threading.CancellationToken))); if ( !response.IsSuccess) { throw response.GetException(); } return response.Data;}
        /// <summary>
        /// The payload carries exactly two members, profileId and changes; this method sends no
        /// name member.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.WindowsAgent.ProfileSettingsEditResult> UpdateIntuneComplianceAgentlessProfileSettingValuesAsync(int profileId, TalleRex.EnterpriseServer.Base.WindowsAgent.IntuneSettingValueChange[] changes) { ApiResponse<TalleRex.EnterpriseServer.Base.WindowsAgent.ProfileSettingsEditResult> response = await this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.WindowsAgent.ProfileSettingsEditResult, object>(this.EnviromentHelper.GetUri("esWindowsAgent/UpdateIntuneComplianceAgentlessProfileSettingValues"), new { profileId, changes }, true, default(System.Threading.CancellationToken)); if ( !response.IsSuccess) { throw response.GetException(); } return response.Data;}
        /// <summary>
        /// The payload holds orgItemId, platform, ownership and settings, taken from the parameter
        /// names. The ownership value is sent along with the platform and the initial settings in
        /// the same request.
        /// </summary>
        public int CreateIntuneComplianceAgentlessProfileWithSettings(int orgItemId, TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.IntuneComplianceProfilePlatform platform, TalleRex.EnterpriseServer.Base.WindowsAgent.IntuneDeviceOwnershipType ownership, TalleRex.EnterpriseServer.Base.WindowsAgent.IntuneSettingValueChange[] settings) { var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<ApiResponse<int>>(() => this.SendPostRequestAsync<int, object>(this.EnviromentHelper.GetUri("esWindowsAgent/CreateIntuneComplianceAgentlessProfileWithSettings"), new { orgItemId, platform, ownership, settings }, true, default(System.Threading.CancellationToken))); if ( !response.IsSuccess) { throw response.GetException(); } return response.Data;}
        /// <summary>
        /// Its result and error handling match the blocking call: a failed response throws, and the
        /// returned int is the server's Data.
        /// </summary>
        public async System.Threading.Tasks.Task<int> CreateIntuneComplianceAgentlessProfileWithSettingsAsync(int orgItemId, TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.IntuneComplianceProfilePlatform platform, TalleRex.EnterpriseServer.Base.WindowsAgent.IntuneDeviceOwnershipType ownership, TalleRex.EnterpriseServer.Base.WindowsAgent.IntuneSettingValueChange[] settings) { ApiResponse<int> response = await this.SendPostRequestAsync<int, object>(this.EnviromentHelper.GetUri("esWindowsAgent/CreateIntuneComplianceAgentlessProfileWithSettings"), new { orgItemId, platform, ownership, settings }, true, default(System.Threading.CancellationToken)); if ( !response.IsSuccess) { throw response.GetException(); } return response.Data;}
    }
}
