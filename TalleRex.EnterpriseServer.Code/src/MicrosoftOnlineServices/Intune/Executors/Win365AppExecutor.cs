/*
 * Intune executor for a Microsoft 365 app whose config is an IntuneMicrosoft365AppConfig. There is
 * no version tracking here, so UpdateAppVersionAndUrl always reports no change. Create and update
 * pass the deserialized config to the matching Microsoft 365 calls on orgContext.Mos. No extra
 * update is needed.
 */
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Helpers;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Intune.Executors;
using TalleRex.Providers.Base.Intune.Configs;
using TalleRex.Providers.Base.Intune;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Intune.Executors;

public class Win365AppExecutor : IIntuneAppExecutor
{
    private readonly IntuneAppsEntity _intuneApp;
    private readonly IntuneAppInfo _appInfo;

    public Win365AppExecutor(IntuneAppsEntity intuneApp, IntuneAppInfo appInfo)
    {
        _intuneApp = intuneApp;
        _appInfo = appInfo;
    }

    public IntuneAppInfo AppInfo => _appInfo;

    public IIntuneAppConfig DbConfig => JsonConvert.DeserializeObject<IntuneMicrosoft365AppConfig>(_intuneApp.Config)!;

    public Task<bool> UpdateAppVersionAndUrl(OrgContext orgContext)
    {
        // Completes synchronously with false, so callers never see a version change for this app.
        return Task.FromResult(false);
    }

    public async Task<Guid> CreateAppInAzure(OrgContext orgContext)
    {
        return await orgContext.Mos.CreateIntuneMicrosoft365AppAsync(orgContext.O365Settings, AppInfo, _intuneApp.Config.ToMicrosoft365AppConfig());
    }

    public async Task<string> UpdateAppInAzure(OrgContext orgContext)
    {
        // Throws InvalidOperationException if the stored config cannot be deserialized.
        var config = _intuneApp.Config.ToMicrosoft365AppConfig();
        await orgContext.Mos.UpdateIntuneMicrosoft365AppAsync(orgContext.O365Settings, AppInfo, config);

        // The Mos update result is not used. A fixed message naming the app and its id is returned
        // instead.
        return $"Updated Microsoft 365 app '{AppInfo.Name}' ({AppInfo.AppId}) metadata in Intune.";
    }

    public bool RequireExtraUpdate(OrgContext orgContext) => false;
}
