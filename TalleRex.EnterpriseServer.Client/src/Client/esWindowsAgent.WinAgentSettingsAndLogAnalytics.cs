/*
 * Client-side calls for Windows agent settings, organization device settings and Azure Log
 * Analytics workspaces, each of which posts one payload to an esWindowsAgent route built by
 * EnviromentHelper.GetUri and unwraps the reply. Every operation comes as a blocking method and an
 * awaitable Async twin that send the same route and the same body, so a change to one must be
 * copied to the other. Both shapes follow one flow: send through ServiceProxy's
 * SendPostRequestAsync, test IsSuccess, throw the exception from GetException on failure, and
 * otherwise return Data or nothing. No member of this part keeps state between calls.
 */
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using System;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esWindowsAgent : ServiceProxy
    {
        // WinAgentSettings
        public int CreateOrUpdateWinAgentSettings(WinAgentSettings winAgentSettings)
        {
            // AsyncHelpers.RunSync wraps the async post so this method can hand back a plain int
            // rather than a Task. The first type argument, int, fixes the type of response.Data,
            // and the second, object, lets any body be sent; here the whole WinAgentSettings
            // instance is the body.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esWindowsAgent/CreateOrUpdateWinAgentSettings"), winAgentSettings));
            // The success test comes before Data is read, so the Data of a failed response is
            // never returned; callers see an exception instead.
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            // The int comes back exactly as the server sent it, with no check on this side.
            return response.Data;
        }

        /// <summary>
        /// Awaitable twin of CreateOrUpdateWinAgentSettings, with the same route and body; it
        /// awaits the post instead of blocking on it.
        /// </summary>
        public async System.Threading.Tasks.Task<int> CreateOrUpdateWinAgentSettingsAsync(WinAgentSettings winAgentSettings)
        {
            var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esWindowsAgent/CreateOrUpdateWinAgentSettings"), winAgentSettings);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public void DeleteWinAgentSettings(int id)
        {
            // The non-generic SendPostRequestAsync overload serves operations with no result, so
            // only IsSuccess and GetException are read. The id is posted as a bare value, not
            // wrapped in an object.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/DeleteWinAgentSettings"), id));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Awaitable twin of DeleteWinAgentSettings with the same route and bare id body.
        /// </summary>
        public async System.Threading.Tasks.Task DeleteWinAgentSettingsAsync(int id)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/DeleteWinAgentSettings"), id);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        public void ResetWinAgentSettings(int itemId, int settingId)
        {
            // The anonymous object takes its property names from the parameter names, so itemId 5
            // and settingId 7 produce { itemId = 5, settingId = 7 }. Renaming either parameter
            // therefore renames the property in the request body.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/ResetWinAgentSettings"), new { itemId, settingId }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Awaitable twin of ResetWinAgentSettings; the body must keep the same two property names
        /// as the blocking version.
        /// </summary>
        public async System.Threading.Tasks.Task ResetWinAgentSettingsAsync(int itemId, int settingId)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/ResetWinAgentSettings"), new { itemId, settingId });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        public void SetDeviceWinAgentSettings(int deviceId, int? settingId)
        {
            // settingId is nullable and goes into the body unchanged, including null; this method
            // does not check it.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/SetDeviceWinAgentSettings"), new { deviceId, settingId }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Awaitable twin of SetDeviceWinAgentSettings with the same deviceId and settingId body.
        /// </summary>
        public async System.Threading.Tasks.Task SetDeviceWinAgentSettingsAsync(int deviceId, int? settingId)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/SetDeviceWinAgentSettings"), new { deviceId, settingId });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        public AppEntity[] GetInstallersByDeviceGuid(Guid deviceGuid)
        {
            // The Guid is posted bare, and the AppEntity array in Data is returned as received,
            // without filtering or copying here.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<AppEntity[], object>(EnviromentHelper.GetUri("esWindowsAgent/GetInstallersByDeviceGuid"), deviceGuid));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Awaitable twin of GetInstallersByDeviceGuid, posting the same bare Guid.
        /// </summary>
        public async System.Threading.Tasks.Task<AppEntity[]> GetInstallersByDeviceGuidAsync(Guid deviceGuid)
        {
            var response = await SendPostRequestAsync<AppEntity[], object>(EnviromentHelper.GetUri("esWindowsAgent/GetInstallersByDeviceGuid"), deviceGuid);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public WinAgentSettings GetWinAgentSettingsByDeviceGuidType(Guid guid, DeviceType deviceType)
        {
            // guid and deviceType travel together in one anonymous object whose property names
            // come from the parameters.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<WinAgentSettings, object>(EnviromentHelper.GetUri("esWindowsAgent/GetWinAgentSettingsByDeviceGuidType"), new { guid, deviceType }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Awaitable twin of GetWinAgentSettingsByDeviceGuidType with the same two-property body.
        /// </summary>
        public async System.Threading.Tasks.Task<WinAgentSettings> GetWinAgentSettingsByDeviceGuidTypeAsync(Guid guid, DeviceType deviceType)
        {
            var response = await SendPostRequestAsync<WinAgentSettings, object>(EnviromentHelper.GetUri("esWindowsAgent/GetWinAgentSettingsByDeviceGuidType"), new { guid, deviceType });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public WinAgentSettings GetWinAgentSettingsByDeviceGuid(Guid guid, bool includePasswords)
        {
            // includePasswords is only forwarded in the body; this client does not remove or mask
            // anything in the returned settings.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<WinAgentSettings, object>(EnviromentHelper.GetUri("esWindowsAgent/GetWinAgentSettingsByDeviceGuid"), new { guid, includePasswords }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Awaitable twin of GetWinAgentSettingsByDeviceGuid; the includePasswords flag is passed
        /// through in the same way.
        /// </summary>
        public async System.Threading.Tasks.Task<WinAgentSettings> GetWinAgentSettingsByDeviceGuidAsync(Guid guid, bool includePasswords)
        {
            var response = await SendPostRequestAsync<WinAgentSettings, object>(EnviromentHelper.GetUri("esWindowsAgent/GetWinAgentSettingsByDeviceGuid"), new { guid, includePasswords });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public OrganizationDeviceSettings GetOrganizationDeviceSettingsByLogin(DeviceType deviceType, string login)
        {
            // The login string is sent as given, with no null or empty check before the request.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<OrganizationDeviceSettings, object>(EnviromentHelper.GetUri("esWindowsAgent/GetOrganizationDeviceSettingsByLogin"), new { deviceType, login }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Awaitable twin of GetOrganizationDeviceSettingsByLogin with the same deviceType and
        /// login body.
        /// </summary>
        public async System.Threading.Tasks.Task<OrganizationDeviceSettings> GetOrganizationDeviceSettingsByLoginAsync(DeviceType deviceType, string login)
        {
            var response = await SendPostRequestAsync<OrganizationDeviceSettings, object>(EnviromentHelper.GetUri("esWindowsAgent/GetOrganizationDeviceSettingsByLogin"), new { deviceType, login });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public OrganizationDeviceSettings GetOrganizationDeviceSettingsByDeviceGuid(Guid deviceGuid, int? orgItemId = null)
        {
            // Because orgItemId defaults to null, a call that leaves it out still builds an object
            // with an orgItemId property, set to null.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<OrganizationDeviceSettings, object>(EnviromentHelper.GetUri("esWindowsAgent/GetOrganizationDeviceSettingsByDeviceGuid"), new { deviceGuid, orgItemId }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Awaitable twin of GetOrganizationDeviceSettingsByDeviceGuid, with the same optional
        /// orgItemId defaulting to null.
        /// </summary>
        public async System.Threading.Tasks.Task<OrganizationDeviceSettings> GetOrganizationDeviceSettingsByDeviceGuidAsync(Guid deviceGuid, int? orgItemId = null)
        {
            var response = await SendPostRequestAsync<OrganizationDeviceSettings, object>(EnviromentHelper.GetUri("esWindowsAgent/GetOrganizationDeviceSettingsByDeviceGuid"), new { deviceGuid, orgItemId });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public OrganizationDeviceSettings GetOrganizationDeviceSettingsBySettingId(int itemId, int? settingId, DeviceType deviceType)
        {
            // Three values go in one body: itemId, the nullable settingId, which is passed through
            // even when null, and deviceType.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<OrganizationDeviceSettings, object>(EnviromentHelper.GetUri("esWindowsAgent/GetOrganizationDeviceSettingsBySettingId"), new { itemId, settingId, deviceType }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Awaitable twin of GetOrganizationDeviceSettingsBySettingId with the same three-property
        /// body.
        /// </summary>
        public async System.Threading.Tasks.Task<OrganizationDeviceSettings> GetOrganizationDeviceSettingsBySettingIdAsync(int itemId, int? settingId, DeviceType deviceType)
        {
            var response = await SendPostRequestAsync<OrganizationDeviceSettings, object>(EnviromentHelper.GetUri("esWindowsAgent/GetOrganizationDeviceSettingsBySettingId"), new { itemId, settingId, deviceType });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public WinAgentSettingsDataModel[] GetWinAgentSettingsDataList(int? itemId)
        {
            // itemId is nullable and posted bare, so null is a legal argument that reaches the
            // request unchanged.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<WinAgentSettingsDataModel[], object>(EnviromentHelper.GetUri("esWindowsAgent/GetWinAgentSettingsDataList"), itemId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Awaitable twin of GetWinAgentSettingsDataList, posting the same bare nullable itemId.
        /// </summary>
        public async System.Threading.Tasks.Task<WinAgentSettingsDataModel[]> GetWinAgentSettingsDataListAsync(int? itemId)
        {
            var response = await SendPostRequestAsync<WinAgentSettingsDataModel[], object>(EnviromentHelper.GetUri("esWindowsAgent/GetWinAgentSettingsDataList"), itemId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        // AzureLogAnalytics
        public AzureLogAnalyticsWorkspace[] GetAzureLogAnalyticsWorkspaces(int itemId)
        {
            // The workspace calls from here on use the same esWindowsAgent route prefix as the
            // agent settings calls. This one posts itemId bare and returns the workspace array as
            // received.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<AzureLogAnalyticsWorkspace[], object>(EnviromentHelper.GetUri("esWindowsAgent/GetAzureLogAnalyticsWorkspaces"), itemId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Awaitable twin of GetAzureLogAnalyticsWorkspaces with the same bare itemId body.
        /// </summary>
        public async System.Threading.Tasks.Task<AzureLogAnalyticsWorkspace[]> GetAzureLogAnalyticsWorkspacesAsync(int itemId)
        {
            var response = await SendPostRequestAsync<AzureLogAnalyticsWorkspace[], object>(EnviromentHelper.GetUri("esWindowsAgent/GetAzureLogAnalyticsWorkspaces"), itemId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public AzureLogAnalyticsWorkspace GetAzureLogAnalyticsWorkspace(int id)
        {
            // A single workspace is requested by posting its id bare.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<AzureLogAnalyticsWorkspace, object>(EnviromentHelper.GetUri("esWindowsAgent/GetAzureLogAnalyticsWorkspace"), id));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Awaitable twin of GetAzureLogAnalyticsWorkspace with the same bare id body.
        /// </summary>
        public async System.Threading.Tasks.Task<AzureLogAnalyticsWorkspace> GetAzureLogAnalyticsWorkspaceAsync(int id)
        {
            var response = await SendPostRequestAsync<AzureLogAnalyticsWorkspace, object>(EnviromentHelper.GetUri("esWindowsAgent/GetAzureLogAnalyticsWorkspace"), id);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public int CreateAzureLogAnalyticsWorkspace(AzureLogAnalyticsWorkspace workspace)
        {
            // The whole workspace object is the body, and the int in Data is returned to the
            // caller unchanged.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esWindowsAgent/CreateAzureLogAnalyticsWorkspace"), workspace));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Awaitable twin of CreateAzureLogAnalyticsWorkspace with the same route and workspace
        /// body.
        /// </summary>
        public async System.Threading.Tasks.Task<int> CreateAzureLogAnalyticsWorkspaceAsync(AzureLogAnalyticsWorkspace workspace)
        {
            var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esWindowsAgent/CreateAzureLogAnalyticsWorkspace"), workspace);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public void UpdateAzureLogAnalyticsWorkspace(AzureLogAnalyticsWorkspace workspace)
        {
            // An update returns nothing, so only success is checked and no Data is read.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/UpdateAzureLogAnalyticsWorkspace"), workspace));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Awaitable twin of UpdateAzureLogAnalyticsWorkspace, checking success in the same way.
        /// </summary>
        public async System.Threading.Tasks.Task UpdateAzureLogAnalyticsWorkspaceAsync(AzureLogAnalyticsWorkspace workspace)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/UpdateAzureLogAnalyticsWorkspace"), workspace);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        public void DeleteAzureLogAnalyticsWorkspace(int id)
        {
            // The delete posts the id bare and, like the other calls with no result, only throws
            // on failure.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/DeleteAzureLogAnalyticsWorkspace"), id));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Awaitable twin of DeleteAzureLogAnalyticsWorkspace with the same route and bare id body.
        /// </summary>
        public async System.Threading.Tasks.Task DeleteAzureLogAnalyticsWorkspaceAsync(int id)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/DeleteAzureLogAnalyticsWorkspace"), id);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }
    }
}
