/*
 * Client-side calls that post Intune device-template and settings-catalog requests to the
 * enterprise server's esWindowsAgent endpoints and hand back the typed results. Each operation
 * posts to a relative path named after itself, resolved through EnviromentHelper.GetUri. A failed
 * ApiResponse is turned into an exception by GetException; otherwise the Data payload is returned.
 * Most operations come in pairs: the Async form awaits SendPostRequestAsync directly, and the
 * blocking form runs the same call through AsyncHelpers.RunSync. The methods keep no fields of
 * their own here, so they can be called in any order.
 */
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esWindowsAgent : ServiceProxy
    {
        /// <summary>
        /// Uses the non-generic SendPostRequestAsync overload because nothing is read back from the
        /// reply, so the only outcomes are completion or an exception.
        /// </summary>
        public async Task SetDeviceNotificationGroupsAsync(int deviceId, int[] notificationGroupIds)
        {
            // The anonymous object takes its property names from the parameter names, so renaming
            // deviceId or notificationGroupIds renames the fields the server receives.
            var response = await SendPostRequestAsync(
                EnviromentHelper.GetUri("esWindowsAgent/SetDeviceNotificationGroups"), data: new { deviceId, notificationGroupIds });
            // A failed reply is never returned to the caller; GetException supplies the exception
            // thrown here, and the method completes only on success.
            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// Blocking form of GetIntuneSettingsAsync: it posts the same eight fields to the same path
        /// and returns one page of settings.
        /// </summary>
        public PagedData<IntuneSetting> GetIntuneSettings(int templateId, string filterColumn, string filterValue,
            string orderBy, int pageSize, int pageIndex, IntuneSettingsPlatformType platform, string category)
        {
            // RunSync blocks the calling thread until the posted request finishes. The first type
            // argument matches the payload type of the ApiResponse declared on the left, and
            // object lets the anonymous body be passed.
            ApiResponse<PagedData<IntuneSetting>> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<PagedData<IntuneSetting>, object>(
                EnviromentHelper.GetUri("esWindowsAgent/GetIntuneSettings"), data: new
                {
                    templateId,
                    filterColumn,
                    filterValue,
                    orderBy,
                    pageSize,
                    pageIndex,
                    platform,
                    category
                }));
            // This is the same success check as in every method here, and it must run before Data
            // is read, because Data on a failed reply is not what callers expect.
            if (!response.IsSuccess)
                throw response.GetException();

            // The page is returned as the server built it; pageSize and pageIndex are only
            // forwarded, and the client neither checks nor slices them.
            return response.Data;
        }

        public async Task<PagedData<IntuneSetting>> GetIntuneSettingsAsync(int templateId, string filterColumn, string filterValue,
            string orderBy, int pageSize, int pageIndex, IntuneSettingsPlatformType platform, string category)
        {
            // The body is built field for field the same as in the blocking form, so a field added
            // to one must be added to the other or the two forms will send different requests.
            var response = await SendPostRequestAsync<PagedData<IntuneSetting>, object>(
                EnviromentHelper.GetUri("esWindowsAgent/GetIntuneSettings"), data: new
                {
                    templateId,
                    filterColumn,
                    filterValue,
                    orderBy,
                    pageSize,
                    pageIndex,
                    platform,
                    category
                });
            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Takes the same parameters and builds the same body as GetIntuneSettings; only the
        /// endpoint path differs, so the choice of method alone decides which server operation
        /// runs.
        /// </summary>
        public PagedData<IntuneSetting> GetIntuneSettingsForTemplate(int templateId, string filterColumn, string filterValue,
            string orderBy, int pageSize, int pageIndex, IntuneSettingsPlatformType platform, string category)
        {
            ApiResponse<PagedData<IntuneSetting>> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<PagedData<IntuneSetting>, object>(
                EnviromentHelper.GetUri("esWindowsAgent/GetIntuneSettingsForTemplate"), data: new
                {
                    templateId,
                    filterColumn,
                    filterValue,
                    orderBy,
                    pageSize,
                    pageIndex,
                    platform,
                    category
                }));
            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        public async Task<PagedData<IntuneSetting>> GetIntuneSettingsForTemplateAsync(int templateId, string filterColumn, string filterValue,
            string orderBy, int pageSize, int pageIndex, IntuneSettingsPlatformType platform, string category)
        {
            // The anonymous body mirrors the blocking GetIntuneSettingsForTemplate exactly, with
            // templateId first among eight fields.
            var response = await SendPostRequestAsync<PagedData<IntuneSetting>, object>(
                EnviromentHelper.GetUri("esWindowsAgent/GetIntuneSettingsForTemplate"), data: new
                {
                    templateId,
                    filterColumn,
                    filterValue,
                    orderBy,
                    pageSize,
                    pageIndex,
                    platform,
                    category
                });
            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        public void UpdateIntuneDeviceTemplate(IntuneDeviceTemplate template)
        {
            // The single-type-argument overload is used with the template itself as the body, not
            // wrapped in a named field, and no result payload is read.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<IntuneDeviceTemplate>(
                EnviromentHelper.GetUri("esWindowsAgent/UpdateIntuneDeviceTemplate"), data: template));
            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// Async form of UpdateIntuneDeviceTemplate; it is awaited, so a failed reply surfaces as
        /// an exception from the returned Task.
        /// </summary>
        public async Task UpdateIntuneDeviceTemplateAsync(IntuneDeviceTemplate template)
        {
            var response = await SendPostRequestAsync<IntuneDeviceTemplate>(
                EnviromentHelper.GetUri("esWindowsAgent/UpdateIntuneDeviceTemplate"), data: template);
            if (!response.IsSuccess)
                throw response.GetException();
        }

        public int CreateIntuneDeviceTemplate(IntuneDeviceTemplate template)
        {
            // The template is posted unwrapped, and the int the server puts in Data is returned as
            // is, with no check on its value.
            ApiResponse<int> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(
                EnviromentHelper.GetUri("esWindowsAgent/CreateIntuneDeviceTemplate"), data: template));
            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        public async Task<int> CreateIntuneDeviceTemplateAsync(IntuneDeviceTemplate template)
        {
            // The same unwrapped body and int result as the blocking CreateIntuneDeviceTemplate.
            var response = await SendPostRequestAsync<int, object>(
                EnviromentHelper.GetUri("esWindowsAgent/CreateIntuneDeviceTemplate"), data: template);
            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        public IntuneSetting[] LoadTemplateIntuneCatalogSettings(DeviceIntuneSettings templateIntuneSettings, IntuneSettingsPlatformType platform)
        {
            // The template's DeviceIntuneSettings and the platform travel together in one body.
            // The result is a plain array, not a PagedData page, so every matching setting comes
            // back in one reply.
            ApiResponse<IntuneSetting[]> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<IntuneSetting[], object>(
                EnviromentHelper.GetUri("esWindowsAgent/LoadTemplateIntuneCatalogSettings"), data: new
                {
                    templateIntuneSettings,
                    platform
                }));
            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        public async Task<IntuneSetting[]> LoadTemplateIntuneCatalogSettingsAsync(DeviceIntuneSettings templateIntuneSettings, IntuneSettingsPlatformType platform)
        {
            // The property names templateIntuneSettings and platform come from the parameters, so
            // they must stay in step with the server's field names.
            var response = await SendPostRequestAsync<IntuneSetting[], object>(
                EnviromentHelper.GetUri("esWindowsAgent/LoadTemplateIntuneCatalogSettings"), data: new
                {
                    templateIntuneSettings,
                    platform
                });
            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        public IntuneSetting[] LoadDependentIntuneCatalogSettings(string[] setingsIds)
        {
            // The string array is posted bare rather than inside a named field, so the parameter
            // name setingsIds never reaches the server and can be renamed freely.
            ApiResponse<IntuneSetting[]> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<IntuneSetting[], object>(
                EnviromentHelper.GetUri("esWindowsAgent/LoadDependentIntuneCatalogSettings"), data: setingsIds));
            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        public async Task<IntuneSetting[]> LoadDependentIntuneCatalogSettingsAsync(string[] setingsIds)
        {
            // The body is the same bare array as in the blocking form; an empty array is posted
            // unchanged, and its handling is left to the server.
            var response = await SendPostRequestAsync<IntuneSetting[], object>(
                EnviromentHelper.GetUri("esWindowsAgent/LoadDependentIntuneCatalogSettings"), data: setingsIds);
            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        public ImportedIntuneSettings LoadIntuneCatalogSettingsFromFile(byte[] fileContent, IntuneSettingsPlatformType platform)
        {
            // The whole file is held in memory as a byte array and posted in a single request next
            // to platform. Its size therefore bounds the request size.
            ApiResponse<ImportedIntuneSettings> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ImportedIntuneSettings, object>(
                EnviromentHelper.GetUri("esWindowsAgent/LoadIntuneCatalogSettingsFromFile"),
                    data: new { fileContent, platform }));
            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        public async Task<ImportedIntuneSettings> LoadIntuneCatalogSettingsFromFileAsync(byte[] fileContent, IntuneSettingsPlatformType platform)
        {
            // The body pairs fileContent with platform as in the blocking form, and the result
            // type ImportedIntuneSettings is shared with the template-based imports below.
            var response = await SendPostRequestAsync<ImportedIntuneSettings, object>(
                EnviromentHelper.GetUri("esWindowsAgent/LoadIntuneCatalogSettingsFromFile"),
                    data: new { fileContent, platform });
            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        public IntuneSetting[] GetChildIntuneCatalogSettings(string settingId)
        {
            // The body is the bare settingId string, with no wrapping object.
            ApiResponse<IntuneSetting[]> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<IntuneSetting[], object>(
                EnviromentHelper.GetUri("esWindowsAgent/GetChildIntuneCatalogSettings"), data: settingId));
            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        public async Task<IntuneSetting[]> GetChildIntuneCatalogSettingsAsync(string settingId)
        {
            // The same bare-string body as the blocking form.
            var response = await SendPostRequestAsync<IntuneSetting[], object>(
                EnviromentHelper.GetUri("esWindowsAgent/GetChildIntuneCatalogSettings"), data: settingId);
            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        public ImportedIntuneSettings LoadIntuneCatalogSettingsFromTemplates(int[] templateIds, IntuneSettingsPlatformType platform)
        {
            // Several template ids go in one request together with platform, and the reply is a
            // single ImportedIntuneSettings rather than one result per template.
            ApiResponse<ImportedIntuneSettings> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ImportedIntuneSettings, object>(
                EnviromentHelper.GetUri("esWindowsAgent/LoadIntuneCatalogSettingsFromTemplates"), data: new
                {
                    templateIds,
                    platform
                }));
            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        public async Task<ImportedIntuneSettings> LoadIntuneCatalogSettingsFromTemplatesAsync(int[] templateIds, IntuneSettingsPlatformType platform)
        {
            // The templateIds and platform field names come from the parameters, as in the
            // blocking form.
            var response = await SendPostRequestAsync<ImportedIntuneSettings, object>(
                EnviromentHelper.GetUri("esWindowsAgent/LoadIntuneCatalogSettingsFromTemplates"), data: new
                {
                    templateIds,
                    platform
                });
            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        public ImportedIntuneSettings LoadIntuneCatalogSettingsFromBaselineTemplates(IntuneSettingsPlatformType platform)
        {
            // Only the platform enum value is posted as the body; no template ids are sent.
            ApiResponse<ImportedIntuneSettings> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ImportedIntuneSettings, object>(
                EnviromentHelper.GetUri("esWindowsAgent/LoadIntuneCatalogSettingsFromBaselineTemplates"), data: platform));
            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        public async Task<ImportedIntuneSettings> LoadIntuneCatalogSettingsFromBaselineTemplatesAsync(IntuneSettingsPlatformType platform)
        {
            // The same single-value body as the blocking form.
            var response = await SendPostRequestAsync<ImportedIntuneSettings, object>(
                EnviromentHelper.GetUri("esWindowsAgent/LoadIntuneCatalogSettingsFromBaselineTemplates"), data: platform);
            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        public PagedData<IntuneDeviceTemplate> GetIntuneDeviceTemplates(string filterValue, string orderBy, int pageSize,
            int pageIndex, IntuneSettingsPlatformType[] platforms)
        {
            // platforms is an array, so one call can filter on several platforms at once. No
            // templateId is sent, since this lists templates rather than one template's settings.
            ApiResponse<PagedData<IntuneDeviceTemplate>> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<PagedData<IntuneDeviceTemplate>, object>(
                EnviromentHelper.GetUri("esWindowsAgent/GetIntuneDeviceTemplates"), data: new
                {
                    filterValue,
                    orderBy,
                    pageSize,
                    pageIndex,
                    platforms
                }));
            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        public async Task<PagedData<IntuneDeviceTemplate>> GetIntuneDeviceTemplatesAsync(string filterValue, string orderBy, int pageSize,
            int pageIndex, IntuneSettingsPlatformType[] platforms)
        {
            // The body is the same five fields as in the blocking GetIntuneDeviceTemplates.
            var response = await SendPostRequestAsync<PagedData<IntuneDeviceTemplate>, object>(
                EnviromentHelper.GetUri("esWindowsAgent/GetIntuneDeviceTemplates"), data: new
                {
                    filterValue,
                    orderBy,
                    pageSize,
                    pageIndex,
                    platforms
                });
            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        public string[] GetIntuneSettingsCategories()
        {
            // The endpoint takes no input, but the POST helper is given an empty anonymous object
            // so that a body is still supplied.
            ApiResponse<string[]> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string[], object>(
                EnviromentHelper.GetUri("esWindowsAgent/GetIntuneSettingsCategories"), data: new { }));
            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        public async Task<string[]> GetIntuneSettingsCategoriesAsync()
        {
            // The same empty body as the blocking form.
            var response = await SendPostRequestAsync<string[], object>(
                EnviromentHelper.GetUri("esWindowsAgent/GetIntuneSettingsCategories"), data: new { });
            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        public IntuneDeviceTemplate GetIntuneDeviceTemplate(int templateId)
        {
            // templateId is posted as a bare int, not wrapped in a field, and the single template
            // in Data is returned as delivered.
            ApiResponse<IntuneDeviceTemplate> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<IntuneDeviceTemplate, object>(
                EnviromentHelper.GetUri("esWindowsAgent/GetIntuneDeviceTemplate"), data: templateId));
            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }
    }
}
